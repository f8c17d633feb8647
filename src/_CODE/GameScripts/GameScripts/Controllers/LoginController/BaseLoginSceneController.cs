/*
 * Runs the login screen. Start waits for the global services, resets the previous session,
 * subscribes to user, network, application and Facebook service events, and restores remembered
 * credentials into the input fields. Button handlers start username, Facebook or Steam logins and
 * switch between the login, registration, linking and not-linked panels. Server event handlers
 * answer with dialogs. SetButtonsEnabled works as a shared lock: most actions disable the buttons,
 * and their outcome handlers turn them back on. Remembered credentials are encrypted with a key
 * and IV kept in PlayerPrefs, and story and patch-notes popups are built from XML assets on a
 * child canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Client;
using Facebook.Unity;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ShowDialog, l10n, PlaySound, CreatePrefab and GetText come from UIController. Subclasses can
/// override Start and use the protected ReadStory, ReadPatchNotes, AutoshowPatchNotes,
/// HandleCommonLoginError and SetButtonsEnabled.
/// </summary>
public class BaseLoginSceneController : UIController
{
    /// <summary>
    /// Both fields are read and trimmed when a login is sent. Start fills them from PlayerPrefs,
    /// and HandleOnRegistered fills them from a new registration.
    /// </summary>
    [Header("User Entry Fields")]
    public TMP_InputField UsernameField;

    public TMP_InputField PasswordField;
    /// <summary>
    /// HandleClickLogin reads this toggle to choose between storing encrypted credentials and
    /// deleting every stored login key. Its own state is saved under REMEMBERME_KEY.
    /// </summary>
    public Toggle RememberMe;

    [Header("Registration")]
    public GameObject RegisterButtonGO;

    public Button RegisterButton;
    public GameObject RegistrationPanel;
    /// <summary>
    /// ShowRegistrationPopup opens the registration panel with NoticesForm showing and
    /// RegistrationForm hidden. HandleOnClickTOSAgree swaps them when the user agrees.
    /// </summary>
    public GameObject RegistrationForm;
    public GameObject NoticesForm;
    public RegistrationController registrationController;

    [Header("Linking")]
    public GameObject NotLinkedPanel;

    public GameObject LinkingPanel;
    public NotLinkedController notLinkedController;
    public LinkingController linkingController;

    [Header("Login")]
    public GameObject LoginButtonGO;

    public Button LoginButton;
    public GameObject LoginPanel;

    [Header("Facebook")]
    public GameObject FacebookButtonGO;

    public Button FacebookButton;

    [Header("Steam")]
    public GameObject SteamButtonGO;

    public Button SteamButton;

    [Header("Patch Notes")]
    public GameObject PatchNotesButtonGO;

    public Button PatchNotesButton;

    [Header("Ready Story")]
    public GameObject StoryButtonGO;

    public Button StoryButton;

    [Header("Popups")]
    public XmlAssetPopup xmlAssetPopupPrefab;

    public ChangePasswordPopupController changePasswordPopupPrefab;

    [Header("Music")]
    public DatedMusicController DatedMusic;

    [HideInInspector]
    public DialogController StatusDialog;

    /// <summary>
    /// These hold the current popup instances. Each loader destroys the existing instance before
    /// creating a new one, and the popup's "close" action destroys it again.
    /// </summary>
    protected XmlAssetPopup m_storyPopup;
    protected XmlAssetPopup m_patchNotesPopup;
    private DialogController m_dialog;
    /// <summary>
    /// Start fills these from GetKeyGUID (32 hex characters) and GetIvGUID (16). ASCII encoding
    /// then turns them into keyBytes and ivBytes: 32 bytes and 16 bytes, one byte per character.
    /// </summary>
    private string keyGUID = string.Empty;
    private string ivGUID = string.Empty;

    /// <summary>
    /// HandlePopupFailed sets this from a popup's failure callback. After the popup promise
    /// finishes, the loader coroutine checks it, clears it and stops before wiring popup actions.
    /// The story and patch-notes loaders share this one field.
    /// </summary>
    private Exception coroutineException;

    /// <summary>
    /// LOGIN_KEY and PASSWORD_KEY hold Base64 ciphertext when IS_CRYPT_KEY is 1, and are read as
    /// plain text otherwise. CRYP_KEY and IV_KEY hold the encoded key and IV strings.
    /// </summary>
    private const string LOGIN_KEY = "Login.Username";
    private const string PASSWORD_KEY = "Login.Password";
    private const string REMEMBERME_KEY = "Login.RememberMe";
    private const string IS_CRYPT_KEY = "Login.IsCrypt";
    private const string CRYP_KEY = "Login.C";
    private const string IV_KEY = "Login.I";
    private const string LAST_PATCH_VERSION_SEEN_SETTING = "AppSetting.LastPatchNotesVersionSeen";
    /// <summary>
    /// The same value is passed to StringUtils.SimpleEncryptDecrypt when the key and IV strings are
    /// written and when they are read. Reading them back relies on that pairing.
    /// </summary>
    private const int SIMPLE_CRYP_KEY = 653252328;

    private byte[] keyBytes;
    private byte[] ivBytes;
    private IFacebookService facebookService;

    /// <summary>
    /// Set to the trimmed field values each time HandleClickLogin sends a login.
    /// </summary>
    public string Username { get; set; }

    public string Password { get; set; }

    public virtual IEnumerator Start()
    {
        // Everything below goes through GlobalServiceLocator, so nothing is touched until the
        // services report ready. facebookService stays null until this wait ends, which is why
        // OnDestroy null-checks it.
        yield return new WaitForServiceInitialization();

        // Entering the login scene drops any connection and clears the previous session: the
        // logged-in flag, friend lists, the purchasing flag, game state, inventory and earned
        // achievements.
        GlobalServiceLocator.NetworkService.Disconnect();
        GlobalServiceLocator.UserService.IsLoggedIn = false;
        GlobalServiceLocator.FriendService.ClearLists();
        GlobalServiceLocator.ShopService.IsActivelyPurchasing = false;
        GlobalServiceLocator.GameService.ActiveGameState = new GameState();
        GlobalServiceLocator.UserService.Inventory.ResetInventory();
        GlobalServiceLocator.UserService.EarnedAchievements.Clear();

        // The key and IV have to exist before the saved credentials further down can be decrypted.
        keyGUID = GetKeyGUID();
        ivGUID = GetIvGUID();
        keyBytes = System.Text.Encoding.ASCII.GetBytes(keyGUID);
        ivBytes = System.Text.Encoding.ASCII.GetBytes(ivGUID);
        facebookService = GlobalServiceLocator.FacebookService;
        
        // EVENT LISTENERS
        Debug.Log("Initializing LoginSceneController listeners.");
        // Each subscription here has a matching removal in OnDestroy, so add and remove new
        // handlers in pairs.
        registrationController.OnRegistered += HandleOnRegistered;
        GlobalServiceLocator.UserService.OnConnectionStatusReceived += HandleOnConnectionStatusReceived;
        GlobalServiceLocator.UserService.OnRegistrationStatus += HandleServerOnRegistrationStatus;
        GlobalServiceLocator.UserService.OnSendMessageToServerFailed += HandleServerOnSendMessageToServerFailed;
        GlobalServiceLocator.UserService.OnLoginStatusReceived += HandleOnLoginStatusReceived;
        GlobalServiceLocator.UserService.OnFacebookLogin += HandleServerOnFacebookLogin;
        GlobalServiceLocator.UserService.OnSteamLogin += HandleServerOnSteamLogin;
        GlobalServiceLocator.UserService.OnSteamLoginAccountNotLinked += HandleServerOnSteamLoginAccountNotLinked;
        GlobalServiceLocator.UserService.OnAccountCreationOrLinkingSucceeded += HandleServerOnAccountCreationOrLinkingSucceeded;
        GlobalServiceLocator.UserService.OnUILanguageSettingChanged += HandleOnUILanguageSettingChanged;
        GlobalServiceLocator.ApplicationService.OnDisconnected += HandleServerOnDisconnected;

        // Facebook handlers are attached only when Facebook is supported. Otherwise the Facebook
        // button is hidden, and the Steam button is shown if Steam is supported.
        if (facebookService.IsSupported)
        {
            facebookService.OnFacebookInitializationFailed += HandleOnFacebookInitializationFailed;
            facebookService.OnFacebookLoginFailed += HandleOnFacebookLoginFailed;
            facebookService.OnFacebookLoginCancelled += HandleOnFacebookLoginCancelled;
            facebookService.OnFacebookLoginSucceeded += HandleOnFacebookLoginSucceeded;
            facebookService.OnFacebookRefreshAccessTokenFailed += HandleOnFacebookRefreshAccessTokenFailed;
            facebookService.OnFacebookRefreshAccessTokenCancelled += HandleOnFacebookRefreshAccessTokenCancelled;
            facebookService.OnFacebookRefreshAccessTokenSucceeded += HandleOnFacebookRefreshAccessTokenSucceeded;
        }
        else
        {
            // The button is hidden before the final SetButtonsEnabled call, so that call skips it.
            FacebookButtonGO.SetActive(false);

            if (GlobalServiceLocator.SteamService.IsSupported)
            {
                SteamButtonGO.SetActive(true);
            }
        }

        //Pull saved username and password
        bool isCrypt = false;
        // A missing key leaves the default: not encrypted, empty username and password, and
        // Remember Me off.
        if (PlayerPrefs.HasKey(IS_CRYPT_KEY))
        {
            // PlayerPrefs only stores ints, so flags are kept as 0 or 1. Convert.ToBoolean treats
            // any nonzero value as true.
            isCrypt = Convert.ToBoolean(PlayerPrefs.GetInt(IS_CRYPT_KEY));
        }

        string lastEnteredUsername = String.Empty;
        if (PlayerPrefs.HasKey(LOGIN_KEY))
        {
            lastEnteredUsername = PlayerPrefs.GetString(LOGIN_KEY);
        }

        string lastEnteredPassword = String.Empty;
        if (PlayerPrefs.HasKey(PASSWORD_KEY))
        {
            lastEnteredPassword = PlayerPrefs.GetString(PASSWORD_KEY);
        }

        // Encrypted values are the Base64 text HandleClickLogin writes. An empty stored value is
        // skipped, so its field stays empty.
        if (isCrypt)
        {
            // The username is decrypted before the password, so a failure on the password can
            // leave the username already filled. Any failure is only logged, and the screen still
            // opens normally.
            try
            {
                if (lastEnteredUsername.Length > 0)
                {
                    byte[] cipherBytesUsername = Convert.FromBase64String(lastEnteredUsername);
                    UsernameField.text = Crypto.AESDecrypt(cipherBytesUsername, keyBytes, ivBytes);
                }

                if (lastEnteredPassword.Length > 0)
                {
                    byte[] cipherBytesUsername = Convert.FromBase64String(lastEnteredPassword);
                    PasswordField.text = Crypto.AESDecrypt(cipherBytesUsername, keyBytes, ivBytes);
                }
            }
            catch (Exception e)
            {
                Debug.LogFormat("Error retrieving username or password: {0}", e.Message);
            }
        }
        else
        {
            // Without the encrypted flag, the stored strings go into the fields unchanged.
            UsernameField.text = lastEnteredUsername;
            PasswordField.text = lastEnteredPassword;
        }

        bool lastRememberMeSetting = false;
        if (PlayerPrefs.HasKey(REMEMBERME_KEY))
        {
            lastRememberMeSetting = Convert.ToBoolean(PlayerPrefs.GetInt(REMEMBERME_KEY));
        }

        RememberMe.isOn = lastRememberMeSetting;

        // Shows any message ApplicationService left for the login screen, then enables the
        // buttons.
        ShowLoginMessage();
        DatedMusic.PlayDatedMusic();

        SetButtonsEnabled(true);
    }

    #region Destroy
    /// <summary>
    /// Removing a handler that was never added has no effect, so these removals are harmless even
    /// if Start never got past its wait. The Facebook block mirrors the IsSupported check used when
    /// subscribing.
    /// </summary>
    private void OnDestroy()
    {
        registrationController.OnRegistered -= HandleOnRegistered;
        GlobalServiceLocator.UserService.OnConnectionStatusReceived -= HandleOnConnectionStatusReceived;
        GlobalServiceLocator.UserService.OnRegistrationStatus -= HandleServerOnRegistrationStatus;
        GlobalServiceLocator.UserService.OnSendMessageToServerFailed -= HandleServerOnSendMessageToServerFailed;
        GlobalServiceLocator.UserService.OnAccountCreationOrLinkingSucceeded -= HandleServerOnAccountCreationOrLinkingSucceeded;
        GlobalServiceLocator.UserService.OnLoginStatusReceived -= HandleOnLoginStatusReceived;
        GlobalServiceLocator.UserService.OnFacebookLogin -= HandleServerOnFacebookLogin;
        GlobalServiceLocator.UserService.OnSteamLogin -= HandleServerOnSteamLogin;
        GlobalServiceLocator.UserService.OnSteamLoginAccountNotLinked -= HandleServerOnSteamLoginAccountNotLinked;
        GlobalServiceLocator.ApplicationService.OnDisconnected -= HandleServerOnDisconnected;
        GlobalServiceLocator.UserService.OnUILanguageSettingChanged -= HandleOnUILanguageSettingChanged;

        if (facebookService != null && facebookService.IsSupported)
        {
            facebookService.OnFacebookInitializationFailed -= HandleOnFacebookInitializationFailed;
            facebookService.OnFacebookLoginFailed -= HandleOnFacebookLoginFailed;
            facebookService.OnFacebookLoginCancelled -= HandleOnFacebookLoginCancelled;
            facebookService.OnFacebookLoginSucceeded -= HandleOnFacebookLoginSucceeded;
            facebookService.OnFacebookRefreshAccessTokenFailed -= HandleOnFacebookRefreshAccessTokenFailed;
            facebookService.OnFacebookRefreshAccessTokenCancelled -= HandleOnFacebookRefreshAccessTokenCancelled;
            facebookService.OnFacebookRefreshAccessTokenSucceeded -= HandleOnFacebookRefreshAccessTokenSucceeded;
        }

        Debug.Log("BaseLoginSceneController listeners destroyed.");
    }
    #endregion

    #region Get Keys
    /// <summary>
    /// Returns the stored key string when it decodes to exactly 32 characters, the length of a GUID
    /// in "N" form. If the key is missing or has another length, a new GUID replaces it in
    /// PlayerPrefs. Credentials stored under the old key were written with different key bytes.
    /// </summary>
    private string GetKeyGUID()

    {
        System.Guid keyCryptGuid;

        string keyGUIDStr = string.Empty;

        if (PlayerPrefs.HasKey(CRYP_KEY))
        {
            keyGUIDStr = PlayerPrefs.GetString(CRYP_KEY);
            keyGUIDStr = StringUtils.SimpleEncryptDecrypt(keyGUIDStr, SIMPLE_CRYP_KEY);

            //Check for a valid GUID
            if (keyGUIDStr.Length == 32)
            {
                return keyGUIDStr;
            }
        }

        // For example, a GUID formatted with "N" is 32 hex digits with no hyphens, so ASCII turns
        // it into a 32-byte key.
        keyCryptGuid = Guid.NewGuid();
        keyGUIDStr = keyCryptGuid.ToString("N");
        PlayerPrefs.SetString(CRYP_KEY, StringUtils.SimpleEncryptDecrypt(keyGUIDStr, SIMPLE_CRYP_KEY));
        return keyGUIDStr;
    }

    /// <summary>
    /// Works like GetKeyGUID, but the IV string must be 16 characters long.
    /// </summary>
    private string GetIvGUID()
    {
        string ivGUIDStr = string.Empty;

        if (PlayerPrefs.HasKey(IV_KEY))
        {
            ivGUIDStr = PlayerPrefs.GetString(IV_KEY);
            ivGUIDStr = StringUtils.SimpleEncryptDecrypt(ivGUIDStr, SIMPLE_CRYP_KEY);

            //Check for a valid GUID
            if (ivGUIDStr.Length == 16)
            {
                return ivGUIDStr;
            }
        }

        System.Guid ivCryptGuid = Guid.NewGuid();
        var ivInitialGUID = ivCryptGuid.ToString("N");
        // Keeps the first 16 of the 32 hex digits, which ASCII turns into the 16-byte IV.
        ivGUIDStr = ivInitialGUID.Substring(0, 16);
        PlayerPrefs.SetString(IV_KEY, StringUtils.SimpleEncryptDecrypt(ivGUIDStr, SIMPLE_CRYP_KEY));
        return ivGUIDStr;
    }
    #endregion

    #region Alerts and Errors Handling
    /// <summary>
    /// Shows the pending login-screen message at most once. The description is shown only when the
    /// key is also set. The buttons are re-enabled in every case.
    /// </summary>
    private void ShowLoginMessage()
    {
        CloseStatusDialog();

        if (!String.IsNullOrEmpty(GlobalServiceLocator.ApplicationService.LoginMessagel10nKey))
        {
            if (!String.IsNullOrEmpty(GlobalServiceLocator.ApplicationService.LoginMessageDescription))
            {
                StatusDialog = ShowDialog(
                    l10n(GlobalServiceLocator.ApplicationService.LoginMessagel10nKey),
                    GlobalServiceLocator.ApplicationService.LoginMessageDescription,
                    DialogDetails.Preset.OK)
                    .AutoClose();
            }
            else
            {
                StatusDialog = ShowDialog(
                    l10n(GlobalServiceLocator.ApplicationService.LoginMessagel10nKey),
                    DialogDetails.Preset.OK)
                    .AutoClose();
            }

            // Clearing both values stops the same message from appearing on the next call, for
            // example after a later disconnect.
            GlobalServiceLocator.ApplicationService.LoginMessageDescription = String.Empty;
            GlobalServiceLocator.ApplicationService.LoginMessagel10nKey = String.Empty;
        }

        SetButtonsEnabled(true);
    }

    /// <summary>
    /// status is a ConnectionStatus cast to int; reason only selects the localized text. The method
    /// closes the previous status dialog first, so progress dialogs are replaced as the status
    /// moves on.
    /// </summary>
    private void HandleOnConnectionStatusReceived(
        int status,
        int suspensionTime,
        int reason,
        string directMessage)
    {
        CloseStatusDialog();
        string connectionMessage = String.Empty;

        // The lookup goes from most to least specific. For status 3 with reason 2, it tries
        // GUI_CONNECTION_STATUS_3_REASON_2, then GUI_CONNECTION_STATUS_3, and if neither exists
        // the message stays empty.
        if (GlobalServiceLocator.LocalizationService.StringExists(
            String.Format("GUI_CONNECTION_STATUS_{0}_REASON_{1}", status, reason)))
        {
            connectionMessage = l10n(String.Format("GUI_CONNECTION_STATUS_{0}_REASON_{1}", status, reason));
        }
        else if (GlobalServiceLocator.LocalizationService.StringExists(String.Format("GUI_CONNECTION_STATUS_{0}", status)))
        {
            connectionMessage = l10n(String.Format("GUI_CONNECTION_STATUS_{0}", status));
        }

        // This uses integer comparisons, so it depends on the order of the ConnectionStatus
        // values. Statuses from FAILED to FROZEN_ACCOUNT inclusive, plus APPLICATION_ID and
        // DIRECT_MESSAGE, get an OK button. Any other status gets a dialog with no buttons.
        var connectionErrorOptions =
            (status >= (int)ConnectionStatus.FAILED && status <= (int)ConnectionStatus.FROZEN_ACCOUNT)
            || status == (int)ConnectionStatus.APPLICATION_ID
            || status == (int)ConnectionStatus.DIRECT_MESSAGE
                ? DialogDetails.Preset.OK
                : DialogDetails.Preset.NO_BUTTONS;
        Debug.LogFormat("HandleOnConnectionStatusReceived - {0}", status);

        switch ((ConnectionStatus)status)
        {
            // These are progress states. The buttons stay disabled, and the dialog is not marked
            // AutoClose; it stays in StatusDialog, so the next status closes it at the top of this
            // method.
            case ConnectionStatus.CONNECTED:
            case ConnectionStatus.CONNECTING:
            case ConnectionStatus.DISCONNECTED:
            case ConnectionStatus.AUTHENTICATING:
            case ConnectionStatus.KICKED:
                StatusDialog = ShowDialog(connectionMessage, DialogDetails.IconType.INFORMATION, connectionErrorOptions);
                break;
            // From here on, terminal results re-enable the buttons before showing their dialog.
            case ConnectionStatus.FAILED:
            {
                SetButtonsEnabled(true);
                var title = l10n("GUI_FLUMMERY");
                StatusDialog = ShowDialog(title, connectionMessage, DialogDetails.IconType.ERROR, connectionErrorOptions).AutoClose();
            }

                break;
            case ConnectionStatus.BANNED:
            {
                SetButtonsEnabled(true);
                var title = l10n("GUI_FLUMMERY");
                StatusDialog = ShowDialog(title, connectionMessage, DialogDetails.IconType.ERROR, connectionErrorOptions).AutoClose();
            }

                break;
            // The localized text carries a %suspensiontime% placeholder. It is replaced with
            // suspensionTime formatted by TimeUtils, which is given the largest two time elements.
            case ConnectionStatus.SUSPENSION:
            {
                SetButtonsEnabled(true);
                var title = l10n("GUI_LOGIN_ACCOUNT_SUSPENDED");
                var suspensionLength = TimeUtils.ConvertToDHMSwLargestTwoElements(suspensionTime, true, false);
                connectionMessage = connectionMessage.Replace("%suspensiontime%", suspensionLength);
                StatusDialog = ShowDialog(title, connectionMessage, DialogDetails.IconType.WARNING, connectionErrorOptions).AutoClose();
            }

                break;
            case ConnectionStatus.COMMUNICATION:
            {
                SetButtonsEnabled(true);
                var title = l10n("GUI_FLUMMERY");
                StatusDialog = ShowDialog(title, connectionMessage, DialogDetails.IconType.WARNING, connectionErrorOptions).AutoClose();
            }

                break;

            // The %email% placeholder is filled from a localized string. This dialog has no title.
            case ConnectionStatus.FROZEN_ACCOUNT:
            {
                SetButtonsEnabled(true);
                var email = l10n("GUI_FROZEN_ACCOUNT_EMAIL");
                connectionMessage = connectionMessage.Replace("%email%", email);
                StatusDialog = ShowDialog(connectionMessage, DialogDetails.IconType.WARNING, connectionErrorOptions).AutoClose();
            }
                break;

            case ConnectionStatus.VERSION_MISMATCH:
            case ConnectionStatus.APPLICATION_ID:
            {
                SetButtonsEnabled(true);
                var title = l10n("GUI_FLUMMERY");
                StatusDialog = ShowDialog(title, connectionMessage, DialogDetails.IconType.ERROR, connectionErrorOptions).AutoClose();
            }

                break;
            // No dialog is shown here. The status dialog is closed and the change-password popup
            // opens instead.
            case ConnectionStatus.SHOW_CHANGE_PASSWORD:
            {
                SetButtonsEnabled(true);
                CloseStatusDialog();
                OpenChangePasswordPopup();
            }

                break;
            // Shows the server's directMessage text as given, not the localized connectionMessage.
            case ConnectionStatus.DIRECT_MESSAGE:
                SetButtonsEnabled(true);
                StatusDialog = ShowDialog(directMessage, DialogDetails.IconType.INFORMATION, connectionErrorOptions).AutoClose();
                break;
            // A status this switch does not name is still shown if the localization has a string
            // for it. Otherwise it is only logged, and the buttons are re-enabled anyway.
            default:
                SetButtonsEnabled(true);
                if (!String.IsNullOrEmpty(connectionMessage))
                {
                    StatusDialog = ShowDialog(connectionMessage, DialogDetails.IconType.INFORMATION, connectionErrorOptions).AutoClose();
                }
                else
                {
                    Debug.LogWarningFormat("Unrecognized connection status: {0}", status);
                }

                break;
        }
    }

    /// <summary>
    /// Success and FacebookIdNotRegistered only re-enable the buttons; other handlers take over
    /// from there. Authenticating leaves the buttons disabled while the login is still running.
    /// </summary>
    private void HandleOnLoginStatusReceived(LoginStatus status)
    {
        switch (status)
        {
            case LoginStatus.Success:
                SetButtonsEnabled(true);
                break;

            case LoginStatus.FacebookIdNotRegistered:
                SetButtonsEnabled(true);
                break;

            case LoginStatus.InvalidUsernamePassword:
                HandleCommonLoginError("GUI_TARNATION", "GUI_INVALID_USERNAME_OR_PASSWORD");
                break;

            case LoginStatus.InvalidSteamId:
                HandleCommonLoginError("GUI_TARNATION", "GUI_LOGIN_STATUS_7");
                break;

            case LoginStatus.InvalidFacebookId:
                HandleCommonLoginError("GUI_TARNATION", "GUI_LOGIN_STATUS_8");
                break;

            case LoginStatus.InvalidFacebookToken:
                HandleCommonLoginError("GUI_TARNATION", "GUI_LOGIN_STATUS_9");
                break;

            case LoginStatus.SteamIdInvalid:
                HandleCommonLoginError("GUI_TARNATION", "GUI_LOGIN_STATUS_10");
                break;

            case LoginStatus.SteamAuthTicketInvalid:
                HandleCommonLoginError("GUI_TARNATION", "GUI_LOGIN_STATUS_11");
                break;

            case LoginStatus.Authenticating:
                break;
            // An unnamed status gets a generic message with the enum name added. For example, an
            // unmapped status appends two newlines and "Status: " followed by that name.
            default:
                string statusDescription = string.Format("\n\nStatus: {0}", status);
                HandleCommonLoginError("GUI_TARNATION", "GUI_LOGIN_ERROR_AUTH_INVALID", statusDescription);
                break;
        }
    }

    /// <summary>
    /// Both keys are localized, but additionalMessage is appended raw when it is non-empty. The
    /// error dialog is not stored in StatusDialog.
    /// </summary>
    protected void HandleCommonLoginError(string titleKey, string messageKey, string additionalMessage = "")
    {
        var title = l10n(titleKey);
        var message = l10n(messageKey);

        SetButtonsEnabled(true);
        //Show error
        PlaySound("Sound/Common/Error");
        CloseStatusDialog();

        if (!String.IsNullOrEmpty(additionalMessage))
        {
            message = String.Format("{0}{1}", message, additionalMessage);
        }

        ShowDialog(title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
    }

    /// <summary>
    /// The server-side reason is shown as given, without localization.
    /// </summary>
    public void HandleServerOnSendMessageToServerFailed(string reason)
    {
        SetButtonsEnabled(true);
        CloseStatusDialog();
        PlaySound("Sound/Common/ClickSound");
        StatusDialog = ShowDialog(reason, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
    }

    /// <summary>
    /// If no login message is pending, this only plays the error sound and re-enables the buttons.
    /// </summary>
    public void HandleServerOnDisconnected()
    {
        SetButtonsEnabled(true);
        PlaySound("Sound/Common/Error");
        ShowLoginMessage();
    }
    #endregion

    #region Registration
    /// <summary>
    /// Only Success changes the panels, returning to the login panel. Any other status only
    /// re-enables the buttons here.
    /// </summary>
    private void HandleServerOnRegistrationStatus(RegistrationStatus status)
    {
        SetButtonsEnabled(true);

        if (status == RegistrationStatus.Success)
        {
            CloseStatusDialog();

            RegistrationPanel.SetActive(false);
            LoginPanel.SetActive(true);
            Debug.Log("Account Creation succeeded.");
        }
    }

    /// <summary>
    /// The credentials are filled in before HandleClickLogin runs, because it reads them from the
    /// fields. The login then goes through the normal path, including the Remember Me storage.
    /// </summary>
    private void HandleOnRegistered(string username, string password)
    {
        GlobalServiceLocator.NetworkService.Disconnect();
        RegistrationPanel.SetActive(false);
        LoginPanel.SetActive(true);

        UsernameField.text = username;
        PasswordField.text = password;

        HandleClickLogin();
    }
    #endregion

    #region Facebook
    /// <summary>
    /// A false result sends the user to registration with the current Facebook user ID and token
    /// preset on the registration controller.
    /// </summary>
    private void HandleServerOnFacebookLogin(bool success)
    {
        if (!success)
        {
            AccessToken accessToken = facebookService.GetAccessToken();
            registrationController.FacebookId = accessToken.UserId;
            registrationController.FacebookAuthToken = accessToken.TokenString;
            CloseStatusDialog();

            ShowRegistrationPopup();
        }

        SetButtonsEnabled(true);
    }
    #endregion

    #region Steam
    /// <summary>
    /// Only logged. The Steam login outcome reaches the user through the login and connection
    /// status handlers.
    /// </summary>
    private void HandleServerOnSteamLogin(bool success)
    {
        Debug.Log($"HandleServerOnSteamLogin success: {success}");
    }

    /// <summary>
    /// Resets the network connection, then copies one Steam ID and auth ticket into every
    /// controller that may register or link the account. Only after that does it show the
    /// not-linked panel, with the buttons left disabled.
    /// </summary>
    private void HandleServerOnSteamLoginAccountNotLinked()
    {
        Debug.Log("HandleServerOnSteamLoginAccountNotLinked");
        CloseStatusDialog();
        SetButtonsEnabled(false);

        GlobalServiceLocator.NetworkService.Disconnect();
        GlobalServiceLocator.NetworkService.Connect();

        ulong steamId = GlobalServiceLocator.SteamService.GetUserSteamID();
        string steamToken = GlobalServiceLocator.SteamService.GetAuthTicket();

        registrationController.SteamId = steamId;
        registrationController.SteamToken = steamToken;

        if (notLinkedController != null)
        {
            notLinkedController.SteamId = steamId;
            notLinkedController.SteamToken = steamToken;
        }

        if (linkingController != null)
        {
            linkingController.SteamId = steamId;
            linkingController.SteamToken = steamToken;
        }

        ShowNotLinkedPopup();
    }

    /// <summary>
    /// This only acts on the Steam platform. It reconnects with a fresh auth ticket and logs in by
    /// Steam ID, keeping the buttons disabled until a status arrives. On other platforms nothing
    /// happens.
    /// </summary>
    private void HandleServerOnAccountCreationOrLinkingSucceeded()
    {
        int build = GlobalServiceLocator.ApplicationService.VersionInfo.build;

        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            // Reconnect network AFTER user creates/links account - fixes issue where network reads wrong protocol and disconnects
            // when application is running on Steam platform
            GlobalServiceLocator.NetworkService.Disconnect();

            string steamAuthTicket = GlobalServiceLocator.SteamService.GetAuthTicket();

            CloseStatusDialog();
            LoginPanel.SetActive(true);
            SetButtonsEnabled(false);

            ulong steamId = GlobalServiceLocator.SteamService.GetUserSteamID();
            GlobalServiceLocator.UserService.LoginViaSteamIdAndAuthTicket(
                steamId,
                steamAuthTicket,
                LoginType.SteamIdAndAuthTicket,
                build);
        }
    }
    #endregion

    /// <summary>
    /// Applies the server's language setting to local UI localization.
    /// </summary>
    private void HandleOnUILanguageSettingChanged(int a_language)
    {
        GlobalServiceLocator.LocalizationService.SetUILanguageId(a_language);
    }

    #region Buttons
    /// <summary>
    /// Validates the fields, shows a connecting dialog, sends the login for the current platform,
    /// then stores or clears the remembered credentials.
    /// </summary>
    public void HandleClickLogin()
    {
        SetButtonsEnabled(false);

        //Do button sound
        PlaySound("Sound/Common/ClickSound");

        //Check for required fields
        if (string.IsNullOrEmpty(UsernameField.text.Trim()) ||
            string.IsNullOrEmpty(PasswordField.text.Trim()))
        {
            // Both fields are trimmed first, so a field containing only spaces counts as empty.
            var message = l10n("GUI_LOGIN_ERROR_EMPTYERROR");
            var title = l10n("GUI_UNABLE_TO_PROCESS_LOGIN");
            CloseStatusDialog();
            SetButtonsEnabled(true);
            StatusDialog = ShowDialog(title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
        else
        {
            // On the Steam platform, the username login needs the Steam ID, so it is refused while
            // SteamService is not initialized.
            if (ApplicationController.ApplicationContext.IsSteamPlatform()
                && !GlobalServiceLocator.SteamService.IsInitialized)
            {
                SetButtonsEnabled(true);
                Debug.LogError("HandleClickLogin: SteamService not initialized.");
                var message = l10n("GUI_LOGIN_ERROR_NOT_ON_STEAM");
                var title = l10n("GUI_TARNATION");
                StatusDialog = ShowDialog(title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
                return;
            }

            int build = GlobalServiceLocator.ApplicationService.VersionInfo.build;

            CloseStatusDialog();
            // This dialog is stored in StatusDialog so the status and error handlers can close it
            // when the server answers.
            StatusDialog = ShowDialog(l10n("GUI_CONNECTING_TO_SERVER"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.NO_BUTTONS)
                .AutoClose();

            // Mobile is the login type unless the app runs on the Steam platform, where the
            // username login also carries the Steam ID.
            LoginType loginType = LoginType.Mobile;
            Username = UsernameField.text.Trim();
            Password = PasswordField.text.Trim();

            if (ApplicationController.ApplicationContext.IsSteamPlatform())
            {
                loginType = LoginType.SteamUsernamePassword;
                GlobalServiceLocator.UserService.LoginViaSteamUsername(
                    GlobalServiceLocator.SteamService.GetUserSteamID(),
                    Username,
                    Password,
                    loginType,
                    build);
            }
            else
            {
                GlobalServiceLocator.UserService.Login(Username, Password, loginType, build, "");
            }

            // Credentials are stored as soon as the login is sent, before the server replies. The
            // process is: UTF-8 bytes, encrypted with keyBytes and ivBytes, then Base64 for
            // PlayerPrefs.
            if (RememberMe.isOn)
            {
                byte[] bytesUsername = System.Text.Encoding.UTF8.GetBytes(Username);
                byte[] bytesPassword = System.Text.Encoding.UTF8.GetBytes(Password);

                byte[] bytesUsernameCrypt = Crypto.AESEncrypt(bytesUsername, keyBytes, ivBytes);
                byte[] bytesPasswordCrypt = Crypto.AESEncrypt(bytesPassword, keyBytes, ivBytes);

                string enteredUsernameCrypt = System.Convert.ToBase64String(bytesUsernameCrypt);
                string enteredPasswordCrypt = System.Convert.ToBase64String(bytesPasswordCrypt);

                PlayerPrefs.SetString(LOGIN_KEY, enteredUsernameCrypt);
                PlayerPrefs.SetString(PASSWORD_KEY, enteredPasswordCrypt);
                PlayerPrefs.SetInt(IS_CRYPT_KEY, 1);
            }
            else
            {
                // Turning Remember Me off deletes the stored key and IV as well. keyBytes and
                // ivBytes in memory stay as they are until the next Start, when GetKeyGUID and
                // GetIvGUID generate a new pair.
                PlayerPrefs.DeleteKey(LOGIN_KEY);
                PlayerPrefs.DeleteKey(PASSWORD_KEY);
                PlayerPrefs.DeleteKey(IS_CRYPT_KEY);
                PlayerPrefs.DeleteKey(CRYP_KEY);
                PlayerPrefs.DeleteKey(IV_KEY);
            }

            PlayerPrefs.SetInt(REMEMBERME_KEY, RememberMe.isOn ? 1 : 0);
        }
    }

    /// <summary>
    /// The Facebook fields are cleared so a username registration does not carry over an earlier
    /// Facebook attempt. On Steam, the current Steam ID and ticket are attached.
    /// </summary>
    public void HandleClickRegister()
    {
        SetButtonsEnabled(false);
        //Do button sound
        PlaySound("Sound/Common/ClickSound");

        registrationController.FacebookId = "";
        registrationController.FacebookAuthToken = "";

        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            registrationController.SteamId = GlobalServiceLocator.SteamService.GetUserSteamID();
            registrationController.SteamToken = GlobalServiceLocator.SteamService.GetAuthTicket();
        }

        ShowRegistrationPopup();
    }

    public void HandleClickLink()
    {
        PlaySound("Sound/Common/ClickSound");

        ShowLinkingPopup();
    }

    /// <summary>
    /// The three close handlers share a pattern: show the login panel, re-enable the buttons, hide
    /// the optional panel, and drop the connection that registration or linking may have opened.
    /// </summary>
    public void HandleClickCloseRegister()
    {
        PlaySound("Sound/Common/ClickSound");

        LoginPanel.SetActive(true);
        SetButtonsEnabled(true);

        if (RegistrationPanel != null)
        {
            RegistrationPanel.SetActive(false);
        }

        GlobalServiceLocator.NetworkService.Disconnect();
    }

    public void HandleClickCloseLinking()
    {
        PlaySound("Sound/Common/ClickSound");

        LoginPanel.SetActive(true);
        SetButtonsEnabled(true);

        if (LinkingPanel != null)
        {
            LinkingPanel.SetActive(false);
        }

        GlobalServiceLocator.NetworkService.Disconnect();
    }

    public void HandleClickCloseNotLinked()
    {
        PlaySound("Sound/Common/ClickSound");

        LoginPanel.SetActive(true);
        SetButtonsEnabled(true);

        if (NotLinkedPanel != null)
        {
            NotLinkedPanel.SetActive(false);
        }

        GlobalServiceLocator.NetworkService.Disconnect();
    }

    /// <summary>
    /// The notices form is always hidden. Agreeing reveals the registration form; declining closes
    /// the whole registration panel through HandleClickCloseRegister.
    /// </summary>
    public void HandleOnClickTOSAgree(bool agree)
    {
        NoticesForm.SetActive(false);
        if (agree)
        {
            PlaySound("Sound/Common/ClickSound");
            RegistrationForm.SetActive(true);
        }
        else
        {
            HandleClickCloseRegister();
        }
    }

    /// <summary>
    /// Plays the click sound only. The toggle's value is read and saved by HandleClickLogin.
    /// </summary>
    public void HandleClickRememberMe()
    {
        PlaySound("Sound/Common/ClickSound");
    }
    #endregion

    #region Popups
    /// <summary>
    /// The buttons stay disabled until the story popup closes, fails, or no canvas is found.
    /// </summary>
    protected void ReadStory(string loginStoryXmlPath)
    {
        PlaySound("Sound/Common/ClickSound");

        SetButtonsEnabled(false);
        StartCoroutine(LoadStory(loginStoryXmlPath));
    }

    /// <summary>
    /// Parents the popup to the first Canvas among this object's children. Any earlier story popup
    /// is destroyed first.
    /// </summary>
    protected IEnumerator LoadStory(string loginStoryXmlPath)
    {
        Canvas xmlPopupCanvas = GetComponentInChildren<Canvas>();

        if (xmlPopupCanvas != null)
        {
            if (m_storyPopup != null)
            {
                Destroy(m_storyPopup.gameObject);
            }

            m_storyPopup = CreatePrefab(xmlAssetPopupPrefab, xmlPopupCanvas.GetComponent<RectTransform>());

            var popupPromise = m_storyPopup.ShowPopup(loginStoryXmlPath, null, null, onStoryPopupFailed);
            yield return new WaitForPromise(popupPromise);

            // A failed ShowPopup has already destroyed the popup and re-enabled the buttons in
            // HandlePopupFailed. This branch only clears the flag and stops.
            if (coroutineException != null)
            {
                coroutineException = null;
                yield break;
            }

            // Every action, including unrecognized ones, re-enables the buttons. Only "close"
            // destroys the popup.
            m_storyPopup.OnXmlAssetAction += (action, data) =>
            {
                switch (action)
                {
                    case "close":
                        Destroy(m_storyPopup.gameObject);
                        break;

                    default:
                        Debug.LogWarningFormat("Unrecognized action: {0}", action);
                        break;
                }

                SetButtonsEnabled(true);
            };
        }
        else
        {
            Debug.LogError("Unable to get reference to Canvas.");
            SetButtonsEnabled(true);
        }
    }

    private void onStoryPopupFailed(Exception ex)
    {
        HandlePopupFailed(ex, m_storyPopup);
    }

    /// <summary>
    /// Mirrors ReadStory for patch notes. LoadPatchNotes disables the buttons again itself, because
    /// AutoshowPatchNotes starts it directly.
    /// </summary>
    protected void ReadPatchNotes(string patchNoteslXmlPath)
    {
        SetButtonsEnabled(false);
        PlaySound("Sound/Common/ClickSound");

        StartCoroutine(LoadPatchNotes(patchNoteslXmlPath));
    }
    #endregion

    #region Authentication
    /// <summary>
    /// The result arrives through facebookService events: the login-succeeded, failed or cancelled
    /// handlers below.
    /// </summary>
    public void HandleClickFacebookLogin()
    {
        SetButtonsEnabled(false);
        PlaySound("Sound/Common/ClickSound");

        facebookService.Login();
    }

    public void HandleClickSteamLogin()
    {
        SetButtonsEnabled(false);
        PlaySound("Sound/Common/ClickSound");

        string authTicket = GlobalServiceLocator.SteamService.GetAuthTicket();
        // GetAuthTicket reports failure through the sentinel strings "error" and "null_error".
        // They are compared after ToLower, so letter case does not matter.
        string authTicketStatus = authTicket.ToLower();

        if (authTicketStatus == "error")
        {
            SetButtonsEnabled(true);

            Debug.LogError("HandleClickSteamLogin: Unable to retrieve valid Auth Ticket although Steam is available.");
            var message = l10n("GUI_LOGIN_ERROR_ON_STEAM");
            var title = l10n("GUI_TARNATION");
            ShowDialog(title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
        else if (authTicketStatus == "null_error")
        {
            SetButtonsEnabled(true);

            string message = string.Empty;
            // Picks the message from the reason Steam initialization failed.
            switch (GlobalServiceLocator.SteamService.LastSteamInitStatus)
            {
                case ISteamService.SteamInitStatus.FailedClientNull:
                {
                    Debug.LogError("HandleClickSteamLogin: Unable to retrieve valid Auth Ticket because Steam is not available.");
                    message = l10n("GUI_LOGIN_ERROR_NOT_ON_STEAM");
                }
                    break;
                case ISteamService.SteamInitStatus.FailedClientInvalid:
                {
                    Debug.LogError(
                        "HandleClickSteamLogin: Unable to retrieve valid Auth Ticket. Steam is available but client is invalid.");
                    message = l10n("GUI_LOGIN_ERROR_STEAM_INVALID");
                }
                    break;
                case ISteamService.SteamInitStatus.FailedClientException:
                {
                    string exceptionMessage = GlobalServiceLocator.SteamService.LastSteamInitException;
                    Debug.LogErrorFormat(
                        "HandleClickSteamLogin: Unable to retrieve valid Auth Ticket due to exception: {0}",
                        exceptionMessage);
                    message = l10n("GUI_LOGIN_ERROR_STEAM_EXCEPTION");
                    // The exception text is appended in yellow using TextMeshPro rich text.
                    message = $"{message} <color=yellow>{exceptionMessage}</color>";
                }
                    break;
                default:
                {
                    Debug.LogError(
                        "HandleClickSteamLogin: Unable to retrieve valid Auth Ticket (unknown reason). Showing default error message to user.");
                    message = l10n("GUI_LOGIN_ERROR_STEAM_EXCEPTION");
                }
                    break;
            }

            string troubleshootingMessage = l10n("GUI_LOGIN_ERROR_STEAM_TROUBLESHOOTING");
            // The main message is shown at 90% size, with the troubleshooting text on the next
            // line at 70%.
            message = $"<size=90%>{message}<size=70%>\n{troubleshootingMessage}";

            var title = l10n("GUI_TARNATION");
            ShowDialog(title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
        else
        {
            // A valid ticket leads straight to a login by Steam ID and ticket, with the buttons
            // left disabled until a status arrives.
            int build = GlobalServiceLocator.ApplicationService.VersionInfo.build;
            ulong steamId = GlobalServiceLocator.SteamService.GetUserSteamID();
            GlobalServiceLocator.UserService.LoginViaSteamIdAndAuthTicket(
                steamId,
                authTicket,
                LoginType.SteamIdAndAuthTicket,
                build);
        }
    }

    /// <summary>
    /// The three Show*Popup methods each set every panel explicitly, so exactly one of login,
    /// registration, linking or not-linked is visible afterwards, apart from unassigned optional
    /// panels.
    /// </summary>
    private void ShowRegistrationPopup()
    {
        LoginPanel.SetActive(false);
        RegistrationPanel.SetActive(true);
        NoticesForm.SetActive(true);
        RegistrationForm.SetActive(false);

        if (LinkingPanel != null)
        {
            LinkingPanel.SetActive(false);
        }

        if (NotLinkedPanel != null)
        {
            NotLinkedPanel.SetActive(false);
        }
    }

    private void ShowNotLinkedPopup()
    {
        LoginPanel.SetActive(false);
        RegistrationPanel.SetActive(false);
        NoticesForm.SetActive(false);
        RegistrationForm.SetActive(false);

        if (LinkingPanel != null)
        {
            LinkingPanel.SetActive(false);
        }

        if (NotLinkedPanel != null)
        {
            NotLinkedPanel.SetActive(true);
        }
    }
    
    private void ShowLinkingPopup()
    {
        LoginPanel.SetActive(false);
        RegistrationPanel.SetActive(false);
        NoticesForm.SetActive(false);
        RegistrationForm.SetActive(false);

        if (LinkingPanel != null)
        {
            LinkingPanel.SetActive(true);
        }

        if (NotLinkedPanel != null)
        {
            NotLinkedPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The popup is not kept in a field, so this controller does not destroy it later.
    /// </summary>
    private void OpenChangePasswordPopup()
    {
        var xmlPopupCanvas = GetComponentInChildren<Canvas>();

        if (xmlPopupCanvas != null)
        {
            var pc = CreatePrefab(changePasswordPopupPrefab, xmlPopupCanvas.GetComponent<RectTransform>());
            pc.ShowPopup();
        }
        else
        {
            Debug.LogError("Unable to find target canvas to parent to changePasswordPopup.");
        }
    }
    #endregion

    #region Patch Notes
    /// <summary>
    /// Runs only when CustomIRVController exists and isNetVerified returns true. It compares the
    /// stored last-seen version with the /UI/Version text of the patch-notes XML.
    /// </summary>
    protected void AutoshowPatchNotes(string patchNotesXmlPath)
    {
        CustomIRVController customIRVController = ApplicationController.ApplicationContext.CustomIRVController;

        if (customIRVController != null && customIRVController.isNetVerified())
        {
            string lastVersionSeen = string.Empty;

            if (PlayerPrefs.HasKey(LAST_PATCH_VERSION_SEEN_SETTING))
            {
                lastVersionSeen = PlayerPrefs.GetString(LAST_PATCH_VERSION_SEEN_SETTING);
            }

            // Stays "N/A" if the XML has no /UI/Version node, so that value is what gets compared
            // and saved.
            string patchXmlBuildId = "N/A";
            GetText(patchNotesXmlPath)
                .Then(
                    (data) =>
                    {
                        XmlDocument patchNoteXMLDoc = new XmlDocument();
                        patchNoteXMLDoc.LoadXml(data);

                        if (patchNoteXMLDoc.SelectSingleNode("/UI/Version") is XmlNode patchXMLNode)
                        {
                            patchXmlBuildId = patchXMLNode.InnerText;
                        }

                        // For example, on a first run the stored value is empty and the XML says
                        // "2.1". The values differ, so the notes open and "2.1" is saved; the next
                        // launch finds them equal and skips.
                        if (lastVersionSeen != patchXmlBuildId)
                        {
                            Debug.LogFormat(
                                "Patch Notes Versions do not match - Last Seen Version: {0} | PatchNotesXML Version: {1}",
                                lastVersionSeen,
                                patchXmlBuildId);

                            StartCoroutine(LoadPatchNotes(patchNotesXmlPath));
                            SavePatchNotesVersionSeen(patchXmlBuildId);
                        }
                        else
                        {
                            Debug.LogFormat(
                                "Patch Notes Versions match - App Version: {0} | PatchNotesXML Version: {1}",
                                lastVersionSeen,
                                patchXmlBuildId);
                        }
                    })
                .Catch(
                    ex =>
                    {
                        // Load and parse failures in the Then callback are only logged, and
                        // nothing is shown.
                        UnityEngine.Debug.LogException(ex);
                    });
        }
    }

    /// <summary>
    /// Builds the patch-notes popup with tag values filled in. The flow is the same as LoadStory's,
    /// with an extra "navigateToUrl" action.
    /// </summary>
    private IEnumerator LoadPatchNotes(string patchNotesXmlPath)
    {
        SetButtonsEnabled(false);

        var buildInfo = GlobalServiceLocator.ApplicationService.VersionInfo;
        // For example, major 1, minor 4, patch 2 and build 315 give "1.4.2 (315)".
        string buildId =
            $"{buildInfo.major}.{buildInfo.minor}.{buildInfo.patch} ({buildInfo.build})";

        Canvas xmlPopupCanvas = GetComponentInChildren<Canvas>();

        if (xmlPopupCanvas != null)
        {
            if (m_patchNotesPopup != null)
            {
                Destroy(m_patchNotesPopup.gameObject);
            }

            m_patchNotesPopup = CreatePrefab(xmlAssetPopupPrefab, xmlPopupCanvas.GetComponent<RectTransform>());

            // These pairs fill the VERSION and PATCH_NOTES tags in the XML asset.
            var tagValues = new List<RSG.Tuple<string, string>>();
            tagValues.Add(RSG.Tuple.Create("VERSION", buildId));
            tagValues.Add(RSG.Tuple.Create("PATCH_NOTES", l10n("GUI_PATCH_NOTES")));

            var popupPromise = m_patchNotesPopup.ShowPopup(patchNotesXmlPath, tagValues, null, onPatchNotesPopupFailed);
            yield return new WaitForPromise(popupPromise);

            if (coroutineException != null)
            {
                coroutineException = null;
                yield break;
            }

            m_patchNotesPopup.OnXmlAssetAction += (action, data) =>
            {
                switch (action)
                {
                    case "close":
                        Destroy(m_patchNotesPopup.gameObject);
                        break;

                    // The action's data is taken as a URL. An empty URL is ignored by
                    // NavigateToUrl.
                    case "navigateToUrl":
                        NavigateToUrl(data);
                        break;

                    default:
                        Debug.LogWarningFormat("Unrecognized action: {0}", action);
                        break;
                }

                SetButtonsEnabled(true);
            };
        }
        else
        {
            Debug.LogError("Unable to get reference to Canvas.");
            SetButtonsEnabled(true);
        }
    }

    private void onPatchNotesPopupFailed(Exception ex)
    {
        HandlePopupFailed(ex, m_patchNotesPopup);
    }

    /// <summary>
    /// Records the exception for the waiting loader coroutine, destroys the failed popup, shows the
    /// exception message and unlocks the buttons.
    /// </summary>
    private void HandlePopupFailed(Exception ex, XmlAssetPopup popup)
    {
        coroutineException = ex;
        Destroy(popup.gameObject);
        ShowDialog(l10n("GUI_UNABLE_TO_OPEN_POPUP"), ex.Message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK)
            .AutoClose();
        SetButtonsEnabled(true);
    }

    private void SavePatchNotesVersionSeen(string buildId)
    {
        PlayerPrefs.SetString(LAST_PATCH_VERSION_SEEN_SETTING, buildId);
        // Save flushes PlayerPrefs to disk immediately instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }

    private void NavigateToUrl(string url)
    {
        if (!String.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }
    #endregion

    #region Handle Facebook Events
    /// <summary>
    /// Failures and cancellations both close the status dialog and unlock the buttons. Only a
    /// failure shows an error.
    /// </summary>
    public void HandleOnFacebookLoginFailed(string reason)
    {
        CloseStatusDialog();
        PlaySound("Sound/Common/Error");
        ShowDialog(l10n("GUI_CONNECTION_STATUS_5"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK)
            .AutoClose();
        SetButtonsEnabled(true);
    }

    public void HandleOnFacebookLoginCancelled(string result)
    {
        Debug.Log("LoginSceneController received the OnFacebookLoginCancelled event.");

        CloseStatusDialog();

        SetButtonsEnabled(true);
    }

    /// <summary>
    /// With an access token, the Facebook user ID and token go to the server. The login type
    /// depends on whether the platform is mobile. The buttons stay disabled until
    /// HandleServerOnFacebookLogin or a login status arrives.
    /// </summary>
    public void HandleOnFacebookLoginSucceeded(string result)
    {
        CloseStatusDialog();

        var accessToken = facebookService.GetAccessToken();
        if (accessToken != null)
        {
            //A status dialog box to let the user know we are verifying their account
            StatusDialog = ShowDialog(l10n("GUI_VERIFYING_FACEBOOK_ACCOUNT"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.NO_BUTTONS).AutoClose();

            var loginType = GlobalServiceLocator.ApplicationService.IsMobilePlatform ? LoginType.MobileFacebook : LoginType.ConnectFacebook;
            //verify account with our server.
            int build = GlobalServiceLocator.ApplicationService.VersionInfo.build;
            GlobalServiceLocator.UserService.LoginViaFacebook(accessToken.UserId, accessToken.TokenString, loginType, build);
        }
        else
        {
            PlaySound("Sound/Common/Error");
            StatusDialog = ShowDialog(l10n("GUI_CONNECTION_STATUS_5"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
            SetButtonsEnabled(true);
        }
    }

    /// <summary>
    /// These four handlers are subscribed in Start but do nothing when their events fire.
    /// </summary>
    public void HandleOnFacebookInitializationFailed(string result)
    {
    }

    public void HandleOnFacebookRefreshAccessTokenFailed(string result)
    {
    }

    public void HandleOnFacebookRefreshAccessTokenCancelled(string result)
    {
    }

    public void HandleOnFacebookRefreshAccessTokenSucceeded(string result)
    {
    }
    #endregion

    #region Misc
    /// <summary>
    /// Only buttons whose own GameObject is active are changed. A button hidden by Start, such as
    /// Facebook when unsupported, is skipped.
    /// </summary>
    protected void SetButtonsEnabled(bool buttonEnabled)
    {
        if (RegisterButtonGO.activeSelf)
        {
            RegisterButton.interactable = buttonEnabled;
        }

        if (LoginButtonGO.activeSelf)
        {
            LoginButton.interactable = buttonEnabled;
        }

        if (FacebookButtonGO.activeSelf)
        {
            FacebookButton.interactable = buttonEnabled;
        }

        if (SteamButtonGO.activeSelf)
        {
            SteamButton.interactable = buttonEnabled;
        }

        if (PatchNotesButtonGO.activeSelf)
        {
            PatchNotesButton.interactable = buttonEnabled;
        }

        if (StoryButtonGO.activeSelf)
        {
            StoryButton.interactable = buttonEnabled;
        }
    }

    /// <summary>
    /// Does nothing when no status dialog has been stored.
    /// </summary>
    private void CloseStatusDialog()
    {
        if (StatusDialog != null)
        {
            StatusDialog.Close();
        }
    }
    #endregion
}
