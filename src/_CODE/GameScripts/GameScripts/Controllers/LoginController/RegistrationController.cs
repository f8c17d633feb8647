/*
 * Runs new-account registration. After the terms form is accepted, the registration form is
 * validated live and again on submit. A valid submit goes to the user service as a Facebook, Steam
 * or web registration, depending on which identity fields are set. Results arrive through the
 * registration-status event, which is subscribed on enable and removed on disable and destroy.
 * Each status replaces the previous dialog, and success raises OnRegistered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This controller is used to create a username and email address for Facebook users
/// that don't already have one.
/// 
/// Usage : drag this prefab into your login scene and have the login scene
/// call Open() externally when it's time to show the registration controller.
/// </summary>
public class RegistrationController : UIController
{
	#region UI FIELDS
	[Header("Registration")]
	public GameObject TOSForm;
	public GameObject RegistrationForm;
	public TextMeshProUGUI WelcomeLabel;
	public TMP_InputField RegisterUsername;
	public TMP_InputField RegisterPassword;
	public TMP_InputField PasswordConfirm;
	public TMP_InputField Email;
	public TMP_InputField Referer;
	public Button SubmitButton;
	public Button ResetButton;
	#endregion
	public Action<string, string> OnRegistered = delegate { };

	[HideInInspector]
	public string FacebookId;

	[HideInInspector]
	public string FacebookAuthToken;

	[HideInInspector]
	public ulong SteamId;

	[HideInInspector]
	public string SteamToken;

	private bool isFacebook { get { return !String.IsNullOrEmpty(FacebookId); } }
	/// <summary>
	/// Zero is treated as no Steam id.
	/// </summary>
	private bool isSteam { get { return SteamId != ulong.MinValue; } }
	/// <summary>
	/// The single status dialog currently shown, so each new status can close the previous one
	/// first.
	/// </summary>
	private DialogController currentDialog;

	#region EVENTS
	private void OnEnable()
	{
		// Removing before adding keeps exactly one subscription even if OnEnable runs again
		// without a matching disable.
		RemoveListeners();
		GlobalServiceLocator.UserService.OnRegistrationStatus += HandleServerOnRegistrationStatus;
		// Sets each field's validity indicator at once, so an empty form opens with its invalid
		// toggles on.
		ValidateRegistrationForm();

		string welcome = String.Empty;
		// This default explanation serves the Facebook branch and the platform fallback. Only the
		// Steam branch replaces it.
		string explanation = l10n("GUI_REGISTER_WELCOME1");

		if (isFacebook)
		{
			welcome = String.Format("{0} {1}", l10n("GUI_REGISTER_WELCOME0FACEBOOK"), explanation);
			WelcomeLabel.SetText(welcome);
		}
		else if (isSteam)
		{
			explanation = l10n("GUI_REGISTER_CREATE_NEW_EXPLANATION");
			welcome = String.Format("{0} {1}", l10n("GUI_REGISTER_WELCOME0STEAM"), explanation);
			WelcomeLabel.SetText(welcome);
		}
		else
		{
			// With no identity fields, the welcome follows the configured platform. A STEAM
			// platform without a SteamId still gets the Steam welcome, but with the default
			// explanation.
			Client.Platform platform = ApplicationController.ApplicationContext.PlatformConfig.Platform;
			switch (platform)
			{
				case Client.Platform.ANDROID:
					welcome = String.Format("{0} {1}", l10n("GUI_REGISTER_WELCOME0ANDROID"), explanation);
					WelcomeLabel.SetText(welcome);
					break;
				case Client.Platform.IOS:
					welcome = String.Format("{0} {1}", l10n("GUI_REGISTER_WELCOME0IOS"), explanation);
					WelcomeLabel.SetText(welcome);
					break;
				case Client.Platform.WEB:
					welcome = String.Format("{0} {1}", l10n("GUI_REGISTER_WELCOME0"), explanation);
					WelcomeLabel.SetText(welcome);
					break;
				case Client.Platform.STEAM:
					welcome = String.Format("{0} {1}", l10n("GUI_REGISTER_WELCOME0STEAM"), explanation);
					WelcomeLabel.SetText(welcome);
					break;
				default:
					Debug.LogErrorFormat("Unsupported Platform in RegistrationController OnEnable(): {0}", platform.ToString());
					break;
			}

		}
	}

	private void OnDisable()
	{
		RemoveListeners();
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}
	#endregion

	#region UI Event Handlers
	/// <summary>
	/// Accepting the terms swaps the terms form for the registration form.
	/// </summary>
	public void HandleClickTOSAgree()
	{
		PlaySound("Sound/Common/ClickSound");
		TOSForm.SetActive(false);
		RegistrationForm.SetActive(true);
	}

	/// <summary>
	/// Clears every field and re-runs validation, so the indicators switch back to invalid. Email
	/// has no indicator.
	/// </summary>
	public void HandleClickResetRegistration()
	{
		PlaySound("Sound/Common/ClickSound");
		RegisterUsername.text = String.Empty;
		Email.text = String.Empty;
		RegisterPassword.text = String.Empty;
		PasswordConfirm.text = String.Empty;
		Referer.text = String.Empty;
		ValidateRegistrationForm();
	}

	public void HandleClickSubmitRegistration()
	{
		PlaySound("Sound/Common/ClickSound");

		string header = l10n("GUI_ERROR_REG_INVALID_INPUT");
		DialogDetails.IconType icon = DialogDetails.IconType.ERROR;
        // Checks run in a fixed order and only the first failure is shown. For example, username
        // "ab" with mismatched passwords reports only the username length error.
        if (!IsUsernameValidFormat(RegisterUsername.text.Trim()))
        {
            ShowDialog(header, l10n("GUI_ERROR_REG_USERNAME_LENGTH"), icon, DialogDetails.Preset.OK).AutoClose();
		}
		else if (!IsPasswordValidFormat(RegisterPassword.text.Trim()))
		{
			ShowDialog(header, l10n("GUI_ERROR_REG_PASSWORD_LENGTH"), icon, DialogDetails.Preset.OK).AutoClose();
		}
		else if (RegisterPassword.text.Trim() != PasswordConfirm.text.Trim())
		{
			ShowDialog(header, l10n("GUI_ERROR_REG_PASSWORD_MISMATCH"), icon, DialogDetails.Preset.OK).AutoClose();
		}
		else if(RegisterPassword.text.Trim().IndexOfAny("'\"&".ToCharArray()) != -1)
		{
			ShowDialog(header, l10n("GUI_ERROR_REG_PASSWORD_INVALID_CHARS"), icon, DialogDetails.Preset.OK).AutoClose();
		}
		else if (String.IsNullOrEmpty(Email.text.Trim()))
		{
			ShowDialog(header, l10n("GUI_ERROR_REG_EMAIL_EMPTY"), icon, DialogDetails.Preset.OK).AutoClose();
		}
		else if (!String.IsNullOrEmpty(Referer.text.Trim()) && !IsUsernameValidFormat(Referer.text.Trim()))
		{
			ShowDialog(header, l10n("GUI_ERROR_REG_REFER_INVALID"), icon, DialogDetails.Preset.OK).AutoClose();
		}
		else
        {
			// Disabled until registration completed or returned a failure.
			ResetButton.interactable = false;
			SubmitButton.interactable = false;

			string username = RegisterUsername.text.Trim();
			string password = RegisterPassword.text.Trim();
			string email = Email.text.Trim();
			string referrer = Referer.text.Trim();

			if (isFacebook)
			{
				GlobalServiceLocator.UserService.RegisterFacebookUser(username, password, email, referrer, FacebookId, FacebookAuthToken);
			}
			else if (isSteam)
			{
                // The Steam id is sent as its decimal string, and the Facebook id is sent as
                // given.
                GlobalServiceLocator.UserService.RegisterSteamUser(username, password, email, referrer, SteamId.ToString(), SteamToken);
			}
            else
            {
				// No identity fields means a plain web registration.
				GlobalServiceLocator.UserService.RegisterWebUser(username, password, email, referrer);
			}
        }
	}
	#endregion

	#region Server Event Listeners
	private void HandleServerOnRegistrationStatus(RegistrationStatus status)
	{
		// Any status other than Success, including the validating-id states, re-enables both
		// buttons.
		if (status != RegistrationStatus.Success)
		{
			// Enabled when registration failed.
			ResetButton.interactable = true;
			SubmitButton.interactable = true;

			string header = l10n("GUI_ERROR_REG_FAILED");
			// The message key is built from the numeric status, for example a status of 4 gives
			// "GUI_ERROR_REG_4".
			string message = l10n(String.Format("GUI_ERROR_REG_{0}",(int) status));

            if (currentDialog != null)                                                                                                  // Close out any pending dialog
            {
                currentDialog.Close();
                currentDialog = null;
            }

            DialogDetails.IconType icon = DialogDetails.IconType.ERROR;
            DialogDetails.Preset controls = DialogDetails.Preset.OK;
            // While an id is being validated, the message is shown bare, with no header, icon,
            // buttons or error sound. It stays until the next status closes it.
            if (status == RegistrationStatus.ValidatingFacebookId || status == RegistrationStatus.ValidatingSteamId)
            {
                header = String.Empty;
                icon = DialogDetails.IconType.NONE;
                controls = DialogDetails.Preset.NO_BUTTONS;
            }
            else
                PlaySound("Sound/Common/Error");

            currentDialog = ShowDialog(header, message, icon, controls).AutoClose();                                                    // Pop a new dialog
			return;
		}
        else
        {
            // Success closes any pending dialog, such as a validating message, before the event is
            // raised.
            if (currentDialog != null)
            {
                currentDialog.Close();
                currentDialog = null;
            }
        }

        // Passes the raw field text, not the trimmed values sent to the service.
        OnRegistered(RegisterUsername.text, RegisterPassword.text);
    }

	/// <summary>
	/// This is called by Unity Inspector as text changes in the form fields.
	/// </summary>
	public void ValidateRegistrationForm()
	{
		// Each field gets its own check. The confirm field is valid only when the password is
		// valid and both match after trimming.
		bool usernameValid = IsUsernameValidFormat(RegisterUsername.text.Trim());
		ValidateControl(usernameValid, RegisterUsername);

		bool passwordValid = IsPasswordValidFormat(RegisterPassword.text.Trim());
		ValidateControl(passwordValid, RegisterPassword);

		bool passwordConfirmValid = IsPasswordValidFormat(RegisterPassword.text.Trim()) && RegisterPassword.text.Trim() == PasswordConfirm.text.Trim();
		ValidateControl(passwordConfirmValid, PasswordConfirm);

		// An empty referrer counts as valid, mirroring the submit check.
		bool refererValid = String.IsNullOrEmpty(Referer.text.Trim()) || IsUsernameValidFormat(Referer.text.Trim());
		ValidateControl(refererValid, Referer);
	}

	/// <summary>
	/// False for null or empty input, otherwise true when the trimmed length is 3 to 20 inclusive.
	/// For example, " abc " passes with length 3.
	/// </summary>
	private bool IsUsernameValidFormat(string username) => !String.IsNullOrEmpty(username) && username.Trim() != String.Empty && username.Trim().Length >= 3 && username.Trim().Length <= 20;

	/// <summary>
	/// Same shape as the username check, with an inclusive trimmed length of 8 to 32.
	/// </summary>
	private bool IsPasswordValidFormat(string password) => !String.IsNullOrEmpty(password) && password.Trim() != String.Empty && password.Trim().Length >= 8 && password.Trim().Length <= 32;

	/// <summary>
	/// Finds the first child toggle named ToggleValid or ToggleInvalid, matching the result, and
	/// turns it on. It never turns the other toggle off here, and a field without such a child is
	/// left unchanged.
	/// </summary>
	private void ValidateControl(bool isValid, TMP_InputField inputField)
	{
		string toggleTitle = isValid ? "ToggleValid" : "ToggleInvalid";
		var tgs = inputField.gameObject.GetComponentsInChildren<Toggle>();
		if (tgs != null)
		{
			foreach (var tg in tgs)
			{
				if(tg.name == toggleTitle)
				{
					tg.isOn = true;
					return;
				}
			}
		}
	}
	#endregion

	private void RemoveListeners()
	{
		GlobalServiceLocator.UserService.OnRegistrationStatus -= HandleServerOnRegistrationStatus;
	}
}
