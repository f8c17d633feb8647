/*
 * Shows both timing labels only when the current scene is BigGame and hides them in every other
 * scene, after the base menu setup runs.
 */
using UnityEngine;

public class BigBurgerMenuController : BaseBurgerMenuController
{
    public GameObject TakeEffectImmediatelyLabelGO;
    public GameObject TakeEffectLaterLabelGO;

    public override void SetupForScene()
    {
        base.SetupForScene();

        bool inGame = GlobalServiceLocator.ApplicationService.CurrentScene == Scene.BigGame;

        TakeEffectLaterLabelGO.SetActive(inGame);
        TakeEffectImmediatelyLabelGO.SetActive(inGame);
    }
}
