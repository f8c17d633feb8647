/*
 * Boots the client as one persistent controller. The first instance to start picks a server
 * profile from PlayerPrefs, builds the platform config and creates the global service locator. It
 * then runs a coroutine that loads thirteen XML data files in a fixed order into their services,
 * raising preload events as it goes. Each load waits on a promise, and failure handlers store an
 * exception in coroutineException; every step checks that field and stops, and a wrapper coroutine
 * then shows an error dialog whose button loads the "Reload" scene. After a full load, game rules
 * are handed to other services, a language change reruns the localized loads, and Update starts
 * polling the network.
 */
using System.Threading;
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Monetization;
using RSG;
using UnityEngine.SceneManagement;
using TypeReferences;
using Client;

public class ApplicationController : UIController
{
    /// <summary>
    /// Set only by the first instance in InitializeEnvironment; Start reads it to decide whether a
    /// new instance initializes or destroys itself.
    /// </summary>
    public static ApplicationController ApplicationContext;

    /// <summary>
    /// Sent with OnPreloadStarted. It matches the thirteen progress steps, eight in
    /// InitializeLocalizationDependentServices and five in InitializeServices, so on a first full
    /// load the last progress value equals this total.
    /// </summary>
    private int m_totalFilesToLoad = 13;

    /// <summary>
    /// Each event starts with an empty delegate, so the Raise methods can invoke it without a null
    /// check when nothing has subscribed.
    /// </summary>
    public event System.Action<int> OnPreloadStarted = delegate { };
    public event System.Action<string, int> OnPreloadProgress = delegate { };
    public event System.Action OnPreloadCompleted = delegate { };

    [Header("Active Profile")]
    [Tooltip("This is the profile that will be used if environment selection is not active.")]
    public SharedInfoProfile Profile;
    [Header("Environment Selection Profiles (null Local Profile disables Env Selection)")]
    public SharedInfoProfile LiveProfile;
    public SharedInfoProfile PTRProfile;
    [Tooltip("Set to null to disable Environment Selection.")]
    public SharedInfoProfile LocalProfile;

    [Header("Other Settings")]
    [ClassExtends(typeof(IServiceLocator))]
    public ClassTypeReference ServiceLocator;

    public GameObject DebugPanelPrefab;
    public TextAsset versionInfoFile;
    public InternetReachabilityVerifier internetReachabilityVerifier;
    public CustomIRVController CustomIRVController; //IRV

    public PlatformConfig PlatformConfig { get { return platformConfig_; } }
    /// <summary>
    /// Assigned only in the first-instance branch of InitializeEnvironment and stays null
    /// otherwise, so PlatformConfig and IsSteamPlatform depend on that branch having run.
    /// </summary>
    private PlatformConfig platformConfig_;

    private GameObject DebugPanel;
    const string FILEPATH_TO_XMLDATA_ASSETS = "XMLData/";

    /// <summary>
    /// Shared failure flag between the promise Catch handlers and the coroutines. The failure
    /// callbacks set it, each load step checks it after its wait and stops, and
    /// InitializeServicesWithExceptionHandling reads it and then clears it.
    /// </summary>
    Exception coroutineException;

    protected void RaiseOnPreloadStarted(int count)
    {
        OnPreloadStarted(count);
    }

    protected void RaiseOnPreloadProgress(string file, int progress)
    {
        OnPreloadProgress(file, progress);
    }

    protected void RaiseOnPreloadCompleted()
    {
        OnPreloadCompleted();
    }

    /// <summary>
    /// Set only for a duplicate destroyed in Start, so OnDestroy leaves the first instance's
    /// language handler and Steam service in place.
    /// </summary>
    private bool m_destroyQuietly;
    /// <summary>
    /// Passed to Crypto.PublicKeyVerify when checking the hash attribute of XML files that are
    /// loaded with secure set.
    /// </summary>
    private static string asset_key = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEApq2XPSUu9fYMUOioY4IBsWA1OWD0"
                                    + "AW4hEocDcHdHrCllYygO6Ynpsl2mttKciJUm67B4Z0F2GEk6bzbcjembXlfq5gGj4BI2ydo+"
                                    + "LB4jJyHoYlMzAD6eJd2ICOZxrxhsYWW8DHeC1JawKQaVFdRTP+/ra2tUo/qkgXLbbCM0NltzAxpYmb9O"
                                    + "ql9yQ5kB6dGrOiP30hCEMWsxNszCGEI5V86wNgruMu8naSj3RhH5nKk7wq0D55SiG2xiv3EXR2EOwSoMXzlKCy/88hIwZhPnAegP7MdwDh51d/WiqqACVWyKNvzupf2UZxN"
                                    + "mkfAteiQgXwRiem+xz4/VaQG4zmpfXwIDAQAB";

    void Start()
    {
        if (ApplicationController.ApplicationContext == null)
        {
            Initialize();
        }
        else
        {
            // Set before Destroy because destroying the object triggers OnDestroy, which must see
            // the flag.
            m_destroyQuietly = true;
            Destroy(gameObject);
        }
    }

    private void Initialize()
    {
        // Order matters: InitializeEnvironment sets ApplicationContext, Profile and
        // platformConfig_, and InitializeApplicationController passes Profile and platformConfig_
        // to the service locator constructor.
        InitializeEnvironment();
        InitializeApplicationController();
        InitializeAudioController();
    }

    private void InitializeEnvironment()
    {
        // Invariant culture makes number and date formatting and parsing on this thread
        // independent of the device locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        // If a locator already exists, only this component is destroyed. Destroy takes effect
        // after the current frame, so Initialize's later calls still run, but
        // InitializeApplicationController then finds the locator present and, without
        // reinitializeServices, does nothing.
        if (GlobalServiceLocator.Instance == null)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.runInBackground = true;
            // Keeps the controller alive across scene loads, including the "Reload" scene loaded
            // after an initialization error.
            DontDestroyOnLoad(gameObject);
            ApplicationContext = this;

            //Override Profile configuration with user selection (only if not live mode)
            if (ApplicationContext.LocalProfile != null && PlayerPrefs.HasKey("server_selection"))
            {
                // Example: a stored value of 1 swaps in PTRProfile, while a value such as 5 falls
                // to default and keeps the inspector Profile.
                switch (PlayerPrefs.GetInt("server_selection"))
                {
                    case 0: //Live
                        Debug.Log("Setting profile to Live!");
                        Profile = LiveProfile;
                        break;
                    case 1: //PTR
                        Debug.Log("Setting profile to PTR!");
                        Profile = PTRProfile;
                        break;
                    case 2: //Local
                        if (LocalProfile != null)
                        {
                            Debug.Log("Setting profile to Local!");
                            Profile = LocalProfile;
                        }
                        else
                        {
                            Debug.Log("Local profile does not exist. Setting profile to Live!");
                            Profile = LiveProfile;
                        }
                        break;
                    default:
                        Debug.Log("Leaving profile at Default!");
                        break;
                }
            }

            // The asset cache goes under persistentDataPath and bundled assets under
            // streamingAssetsPath, each as a "res/" subfolder. The platform is fixed to STEAM
            // here.
            platformConfig_ = new PlatformConfig()
            {
                AssetCacheDirectory = Path.Combine(Application.persistentDataPath, "res" + Path.AltDirectorySeparatorChar),
                LocalAssetDirectory = Path.Combine(Application.streamingAssetsPath, "res" + Path.AltDirectorySeparatorChar),
                Store = new SteamStore(),
                LocalAssetsOnly = true,
                Platform = Client.Platform.STEAM,
                NativeTextureExtension = ".jpg",
                AudioType = AudioType.WAV
            };
        }
        else
        {
            Destroy(this);
        }
    }

    public void InitializeMonitization()
    {
        if (Monetization.isSupported)
        {
            bool testMode = false;
            Debug.LogFormat("Monetization test mode is: {0}", testMode);
        }
    }

    private string monitizationGameId_ = string.Empty;
    public string MonitizationGameId
    {
        get
        {
            return monitizationGameId_;
        }
    }

    private string standardVideo_ = "video";
    public string StandardVideo
    {
        get
        {
            return standardVideo_;
        }
    }

    private string rewardedVideo_ = "rewardedVideo";
    public string RewardedVideo
    {
        get
        {
            return rewardedVideo_;
        }
    }

    /// <summary>
    /// Public so a caller can pass true to rerun loading on the existing locator: the asset service
    /// is reset first, then the whole sequence runs again from a progress count of zero. With a
    /// locator present and false, the call does nothing.
    /// </summary>
    public void InitializeApplicationController(bool reinitializeServices = false)
    {
        Debug.LogFormat("Initializing ApplicationController. IsReinitialize: {0}", reinitializeServices);

        if (GlobalServiceLocator.Instance == null)
        {
            GlobalServiceLocator.Init(Activator.CreateInstance(ServiceLocator, Profile, platformConfig_) as IServiceLocator);
            StartCoroutine(InitializeServicesWithExceptionHandling());
        }
        else if (reinitializeServices)
        {
            if (GlobalServiceLocator.AssetService != null)
            {
                GlobalServiceLocator.AssetService.Reset();
            }

            StartCoroutine(InitializeServicesWithExceptionHandling());
        }
    }

    private IEnumerator InitializeServicesWithExceptionHandling()
    {
        // Yielding an IEnumerator nests it, so execution resumes only after InitializeServices
        // finishes or stops through yield break.
        yield return InitializeServices();

        if (coroutineException != null)
        {
            Debug.LogWarningFormat(coroutineException.Message);

            DialogDetails details = new DialogDetails();
            details.title = "Error";
            details.message = coroutineException.Message;
            details.iconType = DialogDetails.IconType.ERROR;
            details.button1Details = new DialogDetails.ButtonDetails();
            details.button1Details.label = "OK";
            // Cleared before the dialog opens so a later run does not see a stale error.
            coroutineException = null;

            var errorDialogController = ShowDialog(details);
            // Any button closes the dialog and loads the "Reload" scene; this object survives the
            // load through DontDestroyOnLoad.
            errorDialogController.OnButtonActivated += (int button) =>
            {
                errorDialogController.Close();
                Debug.LogWarning("<color=red>Reloading application due to a problem initializing services.</color>");
                SceneManager.LoadScene("Reload");
            };
        }
        else
        {
            yield return null;
        }
    }

    private int m_progressCounter = 0;

    private IEnumerator InitializeServices()
    {
        // Reset so that a rerun through InitializeApplicationController(true) reports progress
        // from 1 again.
        m_progressCounter = 0;

        // Version data is parsed from the bundled JSON TextAsset, and the log line below is
        // written only when parsing produced an object.
        GlobalServiceLocator.ApplicationService.VersionInfo = JsonUtility.FromJson<VersionInfo>(versionInfoFile.text);
        GlobalServiceLocator.ApplicationService.AutoBugReportEnabled = this.Profile.AutoBugReportingEnabled;

        VersionInfo versionInfo = GlobalServiceLocator.ApplicationService.VersionInfo;
        if (versionInfo != null)
            Debug.LogFormat("Town of Salem Version {0}.{1}.{2} ({3}) Profile: {4}",
              versionInfo.major, versionInfo.minor, versionInfo.patch, versionInfo.build, ApplicationController.ApplicationContext.Profile.name);

        // Asset service setup finishes before any data file is requested.
        yield return GlobalServiceLocator.AssetService.Initialize();

        // The localized files load first, because their step list starts with the localization
        // service that the later localized loads depend on.
        yield return InitializeLocalizationDependentServices(GlobalServiceLocator.UserService.Settings.UILanguage);
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Promotions", ++m_progressCounter);
        // These five files pass localize false, so their XML is not run through
        // LocalizationService, and they are not part of the language-change reload.
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Promotions/Promotions.xml", GlobalServiceLocator.PromotionsService, false, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Characters", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Characters.xml", GlobalServiceLocator.CharacterService, false, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Backgrounds", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Backgrounds.xml", GlobalServiceLocator.BackgroundService, false, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Houses", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Houses.xml", GlobalServiceLocator.HouseService, false, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Pets", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Pets.xml", GlobalServiceLocator.PetService, false, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        // OnPreloadCompleted fires before the rules are handed out and before the completion flag
        // is set.
        RaiseOnPreloadCompleted();

        Debug.Log("Initialization Completed");

        // Start by initializing the rules
        GlobalServiceLocator.LobbyService.SetGameRules(GlobalServiceLocator.GameRulesService.GetGameRules());
        // All three services take rules from GameRulesService, which was loaded in the
        // localization pass. The language-change subscription and the completion flag below are
        // reached only by a run with no stored failure, and that flag is what lets Update begin
        // polling the network.
        GlobalServiceLocator.GameService.SetGameRules(GlobalServiceLocator.GameRulesService.GetGameRules());
        GlobalServiceLocator.UserService.SetGameRules(GlobalServiceLocator.GameRulesService.GetGameRules());

        // Initialize the event handling for localization
        GlobalServiceLocator.UserService.OnUILanguageSettingChanged += HandleLanguageSettingChanged;

        // Indicate that all initialization is done
        GlobalServiceLocator.ApplicationService.SetServiceInitializationComplete(true);
    }

    /// <summary>
    /// Also rerun by HandleLanguageSettingChanged with the new language id. That rerun raises
    /// OnPreloadStarted again and reloads only these eight files.
    /// </summary>
    IEnumerator InitializeLocalizationDependentServices(int languageId)
    {
        RaiseOnPreloadStarted(m_totalFilesToLoad);

        RaiseOnPreloadProgress("Game Languages", ++m_progressCounter);
        // Runs first because the files that follow are loaded with localize true and pass through
        // LocalizationService.LocalizeXML.
        yield return new WaitForPromise(InitializeLocalizationService(languageId, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Customization", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Customization.xml", GlobalServiceLocator.CustomizationService, true, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Shop", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Shop.xml", GlobalServiceLocator.ShopService, true, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Game Rules", ++m_progressCounter);
        // Game Rules is the only file loaded with secure true, so it is the only one hash-checked
        // when the profile enables SecureXML, and its failure shows its own message.
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "GameRules.xml", GlobalServiceLocator.GameRulesService, true, true, OnGameRulesInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Achievements", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Achievements.xml", GlobalServiceLocator.AchievementService, true, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Cauldron", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Cauldron.xml", GlobalServiceLocator.CauldronService, true, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Home Live Tiles", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "HomeLiveTiles.xml", GlobalServiceLocator.LiveTilesService, true, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }

        RaiseOnPreloadProgress("Taunts", ++m_progressCounter);
        yield return new WaitForPromise(InitializeService(FILEPATH_TO_XMLDATA_ASSETS + "Taunts.xml", GlobalServiceLocator.TauntService, true, false, OnServiceInitializationFailure));
        if (coroutineException != null)
        {
            yield break;
        }
    }

    /// <summary>
    /// Logs the original error, then replaces it with a user-facing message. The local variable
    /// hides the field, and the assignment through this stores the message where the load steps
    /// check it.
    /// </summary>
    void OnGameRulesInitializationFailure(Exception ex)
    {
        Debug.LogErrorFormat("{0} {1}", ex.Message, ex.InnerException);
        Exception coroutineException = new Exception("Unable to load or validate Game Rules. Steps to correct: 1) Check your internet connection and then click OK to try to connect again. 2) Force close the application and restart. 3) Uninstall and reinstall Town of Salem. 4) If this still appears, the server may be undergoing maintenance.");
        this.coroutineException = coroutineException;
    }

    void OnServiceInitializationFailure(Exception ex)
    {
        Debug.LogErrorFormat("{0} {1}", ex.Message, ex.InnerException);
        Exception coroutineException = new Exception("Unable to load required assets. Steps to correct: 1) Check your internet connection and then click OK to try to connect again. 2) Force close the application and restart. 3) Uninstall and reinstall Town of Salem. 4) If this still appears, the server may be undergoing maintenance.");
        this.coroutineException = coroutineException;
    }

    /// <summary>
    /// Two chained reads. GameLanguage.xml registers the languages and sets the UI language, and
    /// that choice decides the file name GetStringTableFilename returns; that file is read next.
    /// </summary>
    IPromise InitializeLocalizationService(int languageId, Action<Exception> callback)
    {
        return GetBytes(FILEPATH_TO_XMLDATA_ASSETS + "GameLanguage.xml").Then(data =>
        {
            GlobalServiceLocator.LocalizationService.LoadGameLanguages(data);
            GlobalServiceLocator.LocalizationService.SetUILanguageId(languageId);
            return GetBytes(GlobalServiceLocator.LocalizationService.GetStringTableFilename());
        })
        .Then(result =>
        {
            // An empty byte array counts as a failed read. Throwing inside Then rejects the chain,
            // so the Catch below handles it.
            if (result.Length > 0)
            {
                GlobalServiceLocator.LocalizationService.Load(result);
            }
            else
            {
                throw new System.Exception("StringTable file is empty (Failed to download?)");
            }
            return Promise.Resolved();
        })
        .Catch(ex =>
        {
            // The wrapper keeps ex's message text and passes along ex.InnerException, and the
            // callback receives this wrapper.
            System.Exception e = new System.Exception(string.Format("Failed initializing Localization Service : {0}", ex.Message), ex.InnerException);
            callback(e);
        });
    }

    /// <summary>
    /// Reads the file as text, parses it, optionally localizes and verifies it, then hands it to
    /// service.Load. Catch logs any rejection and reports it through callback, and the promise it
    /// returns settles after that, so the caller's WaitForPromise ends either way. A failure is
    /// visible only through the flag the callback sets.
    /// </summary>
    IPromise InitializeService(string filename, ILoaded<XmlDocument> service, bool localize, bool secure = false, Action<Exception> callback = null)
    {
        return GetText(filename).Then(data =>
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not load external DTDs or entities that the
            // document references.
            doc.XmlResolver = null;
            doc.LoadXml(data);
            if (localize)
            {
                // Localization edits the parsed document only; the hash check below reads the raw
                // data string, so localizing does not change what is verified.
                GlobalServiceLocator.LocalizationService.LocalizeXML(doc);
            }

            // Verify Secure XML.
            if (Profile.SecureXMLEnabled && secure)
            {
                // Singleline lets the dots span line breaks, and [^?\s>] skips the "<?xml ...?>"
                // declaration, so the first match opens at the root element. Group 2 is greedy and
                // runs to the last closing tag. Example: for <Rules hash="h"><A/></Rules>, group 1
                // is "Rules" and group 2 is "<A/>".
                Regex regex = new Regex(@"<([^?\s>]+).*?>(.+)</.+>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                MatchCollection mc = regex.Matches(data);
                // If the root has no hash attribute, the indexer returns null and InnerText
                // throws. The exception inside Then becomes a rejection that reaches Catch and the
                // callback.
                string hashFromClient = doc.DocumentElement.Attributes["hash"].InnerText;

                if (mc.Count > 0)
                {
                    string documentSubstring = mc[0].Groups[2].Value;
                    // A mismatch rejects the promise, so service.Load is skipped and Catch reports
                    // the failure through the callback.
                    if (Crypto.PublicKeyVerify(asset_key, documentSubstring, hashFromClient))
                    {
                        Debug.LogFormat("[ApplicationController] Validated: <b>{0}</b>", filename);
                    }
                    else
                    {
                        return Promise.Rejected(new Exception(string.Format("[ApplicationController] Invalid hash! <b>{0}</b>", filename)));
                    }
                }
            }

            service.Load(doc);
            Debug.LogFormat("[ApplicationController] Service Initialized: <b>{0}</b>", filename);
            return Promise.Resolved();
        })
        .Catch(ex =>
        {
            Debug.LogException(ex);
            if (callback != null)
            {
                callback(ex);
            }
        });
    }

    private void InitializeAudioController()
    {
        // Audio setup runs as its own coroutine, separate from the service loading sequence.
        StartCoroutine(AudioController.Initialize());
    }

    /// <summary>
    /// Subscribed only after a full successful InitializeServices; unsubscribed in OnDestroy.
    /// </summary>
    private void HandleLanguageSettingChanged(int languageId)
    {
        StartCoroutine(InitializeLocalizationDependentServices(languageId));
    }

    private void Update()
    {
        // Waits for the completion flag set at the end of InitializeServices, so the network is
        // not polled during loading or after a load that stopped on failure.
        if (GlobalServiceLocator.Instance != null &&
            GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete)
        {
            GlobalServiceLocator.NetworkService.Poll();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Runs only on resume, when pause is false, and only once a locator exists.
        if (GlobalServiceLocator.Instance != null &&
            !pause)
        {
            // Perform any actions we want to do when restoring from pause
            GlobalServiceLocator.NetworkService.VerifySocketConnection();
        }
    }

    private void OnDestroy()
    {
        // A duplicate marked in Start skips this teardown, because the shared services belong to
        // the first instance.
        if (!m_destroyQuietly)
        {
            if (GlobalServiceLocator.Instance != null &&
              GlobalServiceLocator.UserService != null)
            {
                GlobalServiceLocator.UserService.OnUILanguageSettingChanged -= HandleLanguageSettingChanged;
            }

            if (GlobalServiceLocator.Instance != null &&
              GlobalServiceLocator.SteamService != null)
            {
                GlobalServiceLocator.SteamService.Destroy();
            }

            Debug.Log("Application Controller is destroyed.");
        }
    }

    public void ToggleDebugPanel()
    {
        // The first call instantiates the prefab under this transform; later calls flip its active
        // state.
        if (DebugPanel == null)
            DebugPanel = Instantiate(DebugPanelPrefab, transform);
        else
            DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public bool IsSteamPlatform()
    {
        // Needs platformConfig_, which InitializeEnvironment builds with Platform set to STEAM.
        return (platformConfig_.Platform == Client.Platform.STEAM);
    }
}
