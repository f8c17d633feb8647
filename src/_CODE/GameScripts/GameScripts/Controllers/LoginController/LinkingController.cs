/*
 * Collects a game username and password to link a Steam or Facebook identity that the caller puts
 * in the hidden fields before enabling the object. The platform is inferred from those fields.
 * Input is validated locally before the matching service call. On Steam platforms the service
 * reports success, which hides the panel, or failure, which shows an error and re-enables Submit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This controller is used to link a Facebook user to an account.
/// Under normal circumstances, they will immediately link when they get here.
/// However, if they login with their game username and password, they will
/// have to link before proceeding to the level select.
/// </summary>
public class LinkingController : UIController
{
	#region UI FIELDS
	[Header("Linking")]
	public GameObject LinkingPanel;
	public TextMeshProUGUI WelcomeLabel;
	public TMP_InputField UsernameField;
	public TMP_InputField PasswordField;
	public Button SubmitButton;
	#endregion
	public Action<string, string> OnLinkStatus = delegate { };

	[HideInInspector]
	public string FacebookId;

	[HideInInspector]
	public string FacebookAuthToken;

	[HideInInspector]
	public ulong SteamId;

	[HideInInspector]
	public string SteamToken;

	/// <summary>
	/// Facebook counts as present whenever its id is non-empty, whatever the Steam fields hold.
	/// </summary>
	private bool isFacebook { get { return !String.IsNullOrEmpty(FacebookId); } }
	/// <summary>
	/// ulong.MinValue is zero, so any non-zero id marks a Steam user.
	/// </summary>
	private bool isSteam { get { return SteamId != ulong.MinValue; } }

	/// <summary>
	/// Set only by a Steam submit, and closed when the service reports success or failure.
	/// </summary>
	private DialogController statusDialog;

	#region EVENTS
	private void OnEnable()
	{
		string welcome = String.Empty;
		string explanation = String.Empty;

		// The subscription depends on the application platform rather than on the identity fields.
		// OnDisable tests the same condition, so each added handler is removed.
		if (ApplicationController.ApplicationContext.IsSteamPlatform())
		{
			GlobalServiceLocator.UserService.OnAccountCreationOrLinkingSucceeded += HandleServerOnAccountCreationOrLinkingSucceeded;
			GlobalServiceLocator.UserService.OnLinkingFailed += HandleOnLinkingFailed;
		}

		// OnEnable reads the fields once, and Steam is checked before Facebook here, the opposite
		// order to HandleClickSubmitLink.
		if (isSteam)
		{
			explanation = l10n("GUI_REGISTER_LINK_EXPLANATION");
			welcome = String.Format("{0} {1}",l10n("GUI_REGISTER_WELCOME0STEAM"),explanation);
			WelcomeLabel.SetText(welcome);
		}
		else if (isFacebook)
		{
			explanation = l10n("GUI_REGISTER_WELCOME1");	
			welcome = String.Format("{0} {1}",l10n("GUI_REGISTER_WELCOME0FACEBOOK"),explanation);
			WelcomeLabel.SetText(welcome);
		}
        else
        {
			Debug.LogErrorFormat("Unsupported Platform in LinkingController OnEnable()");
        }
	}

	private void OnDisable()
	{
		if (ApplicationController.ApplicationContext.IsSteamPlatform())
		{
			GlobalServiceLocator.UserService.OnAccountCreationOrLinkingSucceeded -= HandleServerOnAccountCreationOrLinkingSucceeded;
			GlobalServiceLocator.UserService.OnLinkingFailed -= HandleOnLinkingFailed;
		}
	}
	#endregion

	#region UI Event Handlers
	public void HandleClickSubmitLink()
	{
		PlaySound("Sound/Common/ClickSound");
		// Submit is disabled at once to block repeat clicks. Every rejected-input path below turns
		// it back on before returning.
		SubmitButton.interactable = false;

		// Inputs are trimmed first, so "  ab  " is judged as the two-character "ab".
		string username = UsernameField.text.Trim();
		string password = PasswordField.text.Trim();

		if (String.IsNullOrEmpty(username))
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_REG_USERNAME_EMPTY"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}
		// Bounds are inclusive: usernames of 3 to 20 characters pass, and 21 fails.
		if (username.Length < 3 || username.Length > 20)
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_REG_USERNAME_LENGTH"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}
		if (String.IsNullOrEmpty(password))
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_REG_PASSWORD_EMPTY"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}
		// Passwords must be 8 to 32 characters after trimming.
		if (password.Length < 8 || password.Length > 32)
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_REG_PASSWORD_LENGTH"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}
		if (password.Contains("'") || password.Contains("\"") || password.Contains("&"))
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_REG_PASSWORD_INVALID_CHARS"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}

		// A token is required only for the platform whose id is set.
		if (isSteam && String.IsNullOrEmpty(SteamToken))
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_STEAMSERVICE_BAD_AUTH_TICKET"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}

		if (isFacebook && String.IsNullOrEmpty(FacebookAuthToken))
		{
			ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_ERROR_FACEBOOKSERVICE_BAD_AUTH_TICKET"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;
			return;
		}

		// Facebook is tried first, so if both ids are set the Facebook link call is made.
		if (isFacebook)
		{
			GlobalServiceLocator.UserService.LinkFacebookUser(username, password, FacebookId, FacebookAuthToken);
		}
		else if (isSteam)
		{
			GlobalServiceLocator.UserService.LinkSteamUser(username, password, SteamToken);
			// Only the Steam path shows a button-less status dialog. It stays until a success or
			// failure event closes it, and Submit stays disabled until failure.
			statusDialog = ShowDialog(l10n("GUI_ATTEMPTING_TO_LINK"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.NO_BUTTONS).AutoClose();
		}
		else
        {
			string message = "Unsupported Platform in LinkingController HandleClickSubmitLink()";
			Debug.LogErrorFormat(message);

			// Closes any status dialog still open from an earlier Steam attempt before showing the
			// error.
			CloseStatusDialog();
			ShowDialog(l10n("GUI_TARNATION"), message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
			SubmitButton.interactable = true;

			return;

		}
	}

	#endregion

	#region SERVICE EVENTS
	private void HandleServerOnAccountCreationOrLinkingSucceeded()
    {
		// Steam account has been linked. Turn off the linking prefab.
		CloseStatusDialog();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Re-enables Submit and shows a reason-specific error.
	/// </summary>
	private void HandleOnLinkingFailed(LinkingFailure reason)
    {
		// Turn on the the submit button and display dialog.
		CloseStatusDialog();

		string flummery = l10n("GUI_FLUMMERY");
		string message = string.Empty;

		// The key is built from the numeric reason, for example a reason of 2 gives
		// "GUI_ERROR_STEAM_LINKING_2". Reasons without a localized string fall back to the generic
		// message.
		if (GlobalServiceLocator.LocalizationService.StringExists(String.Format("GUI_ERROR_STEAM_LINKING_{0}", (int) reason)))
			message = l10n(String.Format("GUI_ERROR_STEAM_LINKING_{0}", (int) reason));
		else
			message = l10n("GUI_ERROR_REG_GENERIC_STEAM_LINKING_ERROR");

		ShowDialog(flummery, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
		SubmitButton.interactable = true;
	}

	private void HandleServerOnLinkingStatus()
    {
    }

    private void CloseStatusDialog()
    {
		if(statusDialog != null)
        {
			statusDialog.Close();
        }
    }
	#endregion
}
