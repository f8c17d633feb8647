using UnityEngine;

/// <summary>
/// Base controller for auxiliary ability menus.
/// </summary>
public class AuxAbilityMenuController : UIController
{
    public bool HasCustomChatFeedback = false;
    /// <summary>
    /// Each callback starts as an empty delegate so the Raise methods can invoke it without a null
    /// check.
    /// </summary>
    public System.Action<string, bool> OnChatFeedback = delegate (string a, bool b) { };
    public System.Action OnCanceled = delegate () { };
    public System.Action<Player> OnConfirmed = delegate (Player a) { };
    public GameState ActiveGameState;

    [Header("Optional Sizing Panel")]
    [Tooltip("This rect (usually the dialog) if set is scaled larger or smaller depending on whether mobile or big screen.")]
    public RectTransform RectToSize;

    /// <summary>
    /// If the player had an action, they are disabled.
    /// This is determined by the dialog.
    /// </summary>
    [HideInInspector]
    public bool HadPreviousTarget = false;

    /// <summary>
    /// Starts false whatever the object's real active state is, so the first Show always activates
    /// it.
    /// </summary>
    protected bool isShown = false;

    protected void RaiseChatFeedback(string feedback, bool alsoLog)
    {
        OnChatFeedback(feedback, alsoLog);
    }

    protected void RaiseOnCanceled()
    {
        OnCanceled();
    }

    protected void RaiseOnConfirmed(Player player)
    {
        OnConfirmed(player);
    }

    /// <summary>
    /// Show the menu.
    /// When shown, we need to update the UI so we would like to refresh the gameState.
    /// </summary>
    public virtual void Show()
    {
        // The guard makes repeated Show or Hide calls do nothing after the first.
        if (!isShown)
        {
            gameObject.SetActive(true);
            isShown = true;
        }
    }

    /// <summary>
    /// Hide the menu.
    /// </summary>
    public virtual void Hide()
    {
        if (isShown)
        {
            gameObject.SetActive(false);
            isShown = false;
        }
    }

    public virtual void SetTarget(Player player)
    {

    }

    protected virtual void SizeMenuForBigScreen()
    {
        if(RectToSize != null)
        {
            // Mobile keeps full size and other platforms draw the rect at 0.75 scale.
            float scale = (GlobalServiceLocator.ApplicationService.IsMobilePlatform ? 1.0f : .75f);
            RectToSize.localScale = new Vector3(scale, scale, scale);
        }
    }
}
