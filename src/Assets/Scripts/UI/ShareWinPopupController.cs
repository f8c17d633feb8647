using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Controls the Share Win popup.
/// </summary>
public class ShareWinPopupController : UIController
{
    public Button ShareButton;

    [Header("Text Labels")]
    public TextMeshProUGUI WinnerTitleText;

    [Header("Image")]
    public Image WinnerImage;
    public Sprite[] WinnerIcons;

    /// <summary>
    /// Group ids start at 1, used in the title key, the icon index and the share link.
    /// </summary>
    private int winningGroupId_;

    /// <summary>
    /// Unity Callback.
    /// </summary>
    private IEnumerator Start()
    {
        // Wait for the service so we can update the UI when it's loaded.
        yield return new WaitForServiceInitialization();

        // Subscribed only after services initialise. The removals in OnDestroy remove nothing if
        // it is destroyed first.
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkSucceeded += HandleOnFacebookShareLinkSucceeded;
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkFailed += HandleOnFacebookShareLinkFailed;
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkCancelled += HandleOnFacebookShareLinkCancelled;
    }

    /// <summary>
    /// Unity Callback that must be named OnDestroy.
    /// This is invoked when the game object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // Stops the service from calling handlers on a destroyed popup.
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkSucceeded -= HandleOnFacebookShareLinkSucceeded;
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkFailed -= HandleOnFacebookShareLinkFailed;
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkCancelled -= HandleOnFacebookShareLinkCancelled;
    }

    /// <summary>
    /// Load the win to share.
    /// </summary>
    /// <param name="winningGroupId">The id of the winning group.</param>
    public void Load(int winningGroupId)
    {
        winningGroupId_ = winningGroupId;

        // Title
        WinnerTitleText.SetText(l10n(string.Format("GUI_SHARE_WIN_{0}", winningGroupId_)));

        // Ids are 1-based: group 1 uses WinnerIcons[0]. An id of 0 or above the array length
        // throws IndexOutOfRangeException.
        WinnerImage.sprite = WinnerIcons[winningGroupId_ - 1];
    }

    /// <summary>
    /// Close the popup when the Close button is clicked.
    /// </summary>
    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        
        Close();
    }

    public void OnClickShareButton()
    {
        PlaySound("Sound/Common/ClickSound");

        // Disable the button so the user can't request more than one request.
        ShareButton.interactable = false;

        // Share the win on Facebook
        string url = string.Format("https://www.sharelinks.example/TownOfSalem/Facebook/ShareVictory{0}.html", winningGroupId_);
        // The button is not re-enabled here, since every share outcome closes the popup.
        GlobalServiceLocator.FacebookService.ShareLink(url);
    }

    /// <summary>
    /// Callback when the share link succeeds.
    /// When the user clicks Send, we assume they shared it.
    /// </summary>
    /// <param name="data">Data.</param>
    private void HandleOnFacebookShareLinkSucceeded(string data)
    {
        Debug.Log("User successfully shared Win to Facebook.");

        // Only a successful share is reported to the user service.
        GlobalServiceLocator.UserService.NotifySharedWinToFacebook();

        Close();
    }

    /// <summary>
    /// Callback when the share win is cancelled.
    /// </summary>
    /// <param name="data">Data.</param>
    private void HandleOnFacebookShareLinkCancelled(string data)
    {
        Debug.Log("User cancelled Facebook Share Win.");

        Close();
    }

    /// <summary>
    /// Callback when the share win fails.
    /// </summary>
    /// <param name="data">Data.</param>
    private void HandleOnFacebookShareLinkFailed(string data)
    {
        // The failure data is treated as a localisation key and appended to the generic message.
        string error = l10n(data);
        Debug.LogErrorFormat("Facebook Share Win failed: {0}", error);
        string title = l10n("GUI_ERROR");
        string text = l10n("GUI_FACEBOOK_SHARE_FAILED");
        text += " " + error;
        // The error dialog is shown before this popup is destroyed.
        ShowDialog(title, text, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();

        Close();
    }

    /// <summary>
    /// Close the popup.
    /// </summary>
    private void Close()
    {
        Destroy(gameObject);
    }
}
