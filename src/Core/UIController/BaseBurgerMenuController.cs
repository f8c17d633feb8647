/*
 * Toggles the settings panel from the burger button and shows a leave-game button only in game
 * scenes. The panel is hidden once services are initialized. Each time the panel opens,
 * SetupForScene re-reads the current scene so the button matches the scene. Leaving hides the
 * panel before OnLeaveGame is invoked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The menu behind the burger button: the settings panel, and leaving the game where there is one.
/// </summary>
public class BaseBurgerMenuController : UIController
{
    public BaseSettingsController SettingsPanel;
    public GameObject LeaveGameButton;

    public UnityEvent OnLeaveGame = new UnityEvent();

    protected virtual IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        SettingsPanel.gameObject.SetActive(false);
    }

    public virtual void SetupForScene()
    {
        Scene scene = GlobalServiceLocator.ApplicationService.CurrentScene;

        // Only Game and BigGame show the leave button; every other scene hides it.
        LeaveGameButton.SetActive(scene == Scene.Game || scene == Scene.BigGame);
    }

    public void RequestToggleBurgerMenu()
    {
        PlaySound("Sound/Common/ClickSound");

        bool show = !SettingsPanel.gameObject.activeSelf;
        if (show)
        {
            SetupForScene();
        }
        SettingsPanel.gameObject.SetActive(show);
    }

    public void HandleClickLeaveGame()
    {
        SettingsPanel.gameObject.SetActive(false);
        OnLeaveGame.Invoke();
    }
}
