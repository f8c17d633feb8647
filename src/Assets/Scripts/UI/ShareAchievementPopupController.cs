using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Controls the Share Achievement popup.
/// </summary>
public class ShareAchievementPopupController : UIController
{
    public Button ShareButton;

    [Header("Text Labels")]
    public TextMeshProUGUI AchievementTitleText;
    public TextMeshProUGUI AchievementDescriptionText;

    [Header("Image")]
    public Image AchievementImage;
    public UnityEngine.U2D.SpriteAtlas AchievementAtlas;

    /// <summary>
    /// Kept from Load so the share link can use it.
    /// </summary>
    private int achievementId_;

    /// <summary>
    /// Unity Callback.
    /// </summary>
    private IEnumerator Start()
    {
        // Wait for the service so we can update the UI when it's loaded.
        yield return new WaitForServiceInitialization();

        // Handlers subscribe only after services initialise. If the popup is destroyed first, the
        // removals in OnDestroy remove nothing.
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
        // Unsubscribing here stops the service from calling into a destroyed popup.
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkSucceeded -= HandleOnFacebookShareLinkSucceeded;
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkFailed -= HandleOnFacebookShareLinkFailed;
        GlobalServiceLocator.FacebookService.OnFacebookShareLinkCancelled -= HandleOnFacebookShareLinkCancelled;
    }

    /// <summary>
    /// Load the achievement to share.
    /// </summary>
    /// <param name="achievementId">The id of the achievement.</param>
    public void Load(int achievementId)
    {
        achievementId_ = achievementId;

        // Title
        AchievementTitleText.SetText(l10n(string.Format("GUI_ACHIEVEMENT_TITLE{0}", achievementId_)));

        // Description
        AchievementDescriptionText.SetText(l10n(string.Format("GUI_ACHIEVEMENT_DESC{0}", achievementId_)));

        // Title and description are set even if no achievement is found. The image changes only
        // when the achievement, atlas and sprite all exist.
        Achievements.Achievement ach = GlobalServiceLocator.AchievementService.GetAchievement(achievementId_);
        if (ach != null)
        {
            if (AchievementAtlas != null)
            {
                Sprite sprite = AchievementAtlas.GetSprite(ach.icon);
                if (sprite != null)
                {
                    AchievementImage.sprite = sprite;
                }
            }
        }
    }

    /// <summary>
    /// Share the achievement on Facebook when the Share button is clicked.
    /// </summary>
    public void OnClickShareButton()
    {
        PlaySound("Sound/Common/ClickSound");

        // Disable the button so the user can't request more than one request.
        ShareButton.interactable = false;

        // Share the achievement on Facebook
        string url = string.Format("https://www.sharelinks.example/TownOfSalem/Facebook/Achievement{0}.html", achievementId_);
        // The button stays disabled, and each share outcome closes the popup.
        GlobalServiceLocator.FacebookService.ShareLink(url);
    }

    /// <summary>
    /// Close the popup when the Close button is clicked.
    /// </summary>
    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        
        Close();
    }

    /// <summary>
    /// Callback when the share link succeeds.
    /// When the user clicks Send, we assume they shared it.
    /// </summary>
    /// <param name="data">Data.</param>
    private void HandleOnFacebookShareLinkSucceeded(string data)
    {
        Debug.Log("User successfully shared Achievement to Facebook.");

        // Reported only on success. Cancel and failure close without notifying.
        GlobalServiceLocator.UserService.NotifySharedAchievementToFacebook();

        Close();
    }

    /// <summary>
    /// Callback when the share achievement is cancelled.
    /// </summary>
    /// <param name="data">Data.</param>
    private void HandleOnFacebookShareLinkCancelled(string data)
    {
        Debug.Log("User cancelled Facebook Share Achievement.");

        Close();
    }

    /// <summary>
    /// Callback when the share achievement fails.
    /// </summary>
    /// <param name="data">Data.</param>
    private void HandleOnFacebookShareLinkFailed(string data)
    {
        // The failure data is localised as a key, and the result is appended after the generic
        // failure text.
        string error = l10n(data);
        Debug.LogErrorFormat("Facebook Share Achievement failed: {0}", error);
        string title = l10n("GUI_ERROR");
        string text = l10n("GUI_FACEBOOK_SHARE_FAILED");
        text += " " + error;
        // The dialog is opened before this popup's object is destroyed.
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
