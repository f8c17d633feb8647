using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Provides mechanisms for controlling and manipulating settings menu options.
/// </summary>
public class BigSettingsController : BaseSettingsController
{
	// BIG SCREEN CONTROLS
	[Header("Big Screen Setting Controls")]
	// UI
	/// <summary>
	/// Representation of the 'Fullscreen' toggle for the big screen.
	/// </summary>
	public ToggleCustomClick FullscreenEnabledToggle;
	/// <summary>
	/// Representation of the 'VSync' toggle for the big screen.
	/// </summary>
	public ToggleCustomClick VSyncEnabledToggle;
	/// <summary>
	/// Representation of the 'Autoexpand chat' toggle for the big screen.
	/// </summary>
	public ToggleCustomClick AutoexpandEnabledToggle;
	/// <summary>
	/// Representation of the 'Capture Session Log' toggle for the big screen.
	/// </summary>
	public ToggleCustomClick PlayerLogEnabledToggle;
	/// <summary>
	/// Representation of the 'View player.log' button
	/// </summary>
	public Button ViewPlayerLogButton;
	/// <summary>
	/// Representation of the 'Delete player.log' button
	/// </summary>
	public Button DeletePlayerLogButton;
	/// <summary>
	/// Reference to the slider for anti-alias settings.
	/// </summary>
	public Slider AntiAliasSlider;
	/// <summary>
	/// Reference to the slider text.
	/// </summary>
	public TextMeshProUGUI AntiAliasText;

	//FULLSCREEN CACHED
	private bool pollFullscreenEnabled;

	// SETTINGS BACKING FIELDS
	private bool fullscreenEnabled_;
	private bool vSyncEnabled_;
	private float antiAlias_;
	private bool autoexpandEnabled_;
	private bool playerLogEnabled_;

	// SETTINGS
	/// <summary>
	/// Gets and sets whether or not fullscreen mode is enabled.
	/// </summary>
	public bool FullscreenEnabled
	{
		// Setting this only switches modes when it differs from the actual screen state; the
		// stored flag is updated either way.
		get { return fullscreenEnabled_; }
		set
		{
			fullscreenEnabled_ = value;
			if (fullscreenEnabled_)
			{
				if (!UnityEngine.Screen.fullScreen)
				{
					// Capture the windowed size only while still windowed, so the monitor size is
					// never cached as the size to return to.
					windowedWidth = Screen.width;
					windowedHeight = Screen.height;
					// Fullscreen always uses the monitor's current resolution, not the cached
					// window size.
					Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
				}
			}
			else
			{
				if (Screen.fullScreen)
				{
					// Restores the size cached above or in OnEnable.
					Screen.SetResolution(windowedWidth, windowedHeight, false);
				}
			}
		}
	}
	/// <summary>
	/// Gets and sets whether or not VSync is enabled.
	/// </summary>
	public bool VSyncEnabled
	{
		get { return vSyncEnabled_; }
		set
		{
			vSyncEnabled_ = value;
			// vSyncCount 1 waits for every vertical blank; 0 turns syncing off.
			QualitySettings.vSyncCount = vSyncEnabled_ ? 1 : 0;
			// persist preference
			GlobalServiceLocator.UserService.SetVSyncEnabled(vSyncEnabled_);
		}
	}
	/// <summary>
	/// Gets and sets the level of anti-aliasing for the user's system.
	/// </summary>
	public float AntiAlias
	{
		get { return antiAlias_; }
		set
		{
			antiAlias_ = value;
			// The slider index 0..3 maps to MSAA sample counts 0, 2, 4, 8; for example, 2.4 rounds
			// to 2, giving 4x. Other indices leave quality and label untouched but are still
			// persisted.
			switch (Mathf.RoundToInt(antiAlias_))
			{
				case 0:
					QualitySettings.antiAliasing = 0;
					AntiAliasText.SetText("Off");
					break;
				case 1:
					QualitySettings.antiAliasing = 2;
					AntiAliasText.SetText(QualitySettings.antiAliasing + "x");
					break;
				case 2:
					QualitySettings.antiAliasing = 4;
					AntiAliasText.SetText(QualitySettings.antiAliasing + "x");
					break;
				case 3:
					QualitySettings.antiAliasing = 8;
					AntiAliasText.SetText(QualitySettings.antiAliasing + "x");
					break;
			}
			// persist preference
			GlobalServiceLocator.UserService.SetAntiAlias(Mathf.RoundToInt(antiAlias_));
		}
	}
	/// <summary>
	/// Gets and sets whether or not chat autoexpansion is enabled.
	/// </summary>
	public bool AutoexpandEnabled
	{
		get { return autoexpandEnabled_; }
		set
		{
			autoexpandEnabled_ = value;
			// persist preference
			GlobalServiceLocator.UserService.SetAutoexpandEnabled(autoexpandEnabled_);
		}
	}
	/// <summary>
	/// Gets and sets whether or not session logging is enabled.
	/// </summary>
	public bool PlayerLogEnabled
	{
		get { return playerLogEnabled_; }
		set
		{
			playerLogEnabled_ = value;
			// persist prefs
			GlobalServiceLocator.UserService.SetPlayerLogEnabled(playerLogEnabled_);
			// Populate player.log with message info
			Debug.unityLogger.logEnabled = (playerLogEnabled_ || Debug.isDebugBuild);

			if (playerLogEnabled_)
			{
				Debug.Log("Setting Network Log Level to 2.");
				GlobalServiceLocator.NetworkService.Profile.NetworkLogLevel = ConnectionProfile.LogLevel.AllMessagesAndAllCaptchaPostsToLog;
			}
			else
			{
				Debug.Log("Setting Network Log Level to 0.");
				GlobalServiceLocator.NetworkService.Profile.NetworkLogLevel = ConnectionProfile.LogLevel.None;
			}
		}
	}


	/// <summary>
	/// Use this for initialization.
	/// </summary>
	protected override IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();

		Scene scene = GlobalServiceLocator.ApplicationService.CurrentScene;
		// Device settings are restored from PlayerPrefs only on the login scenes.
		if (scene == Scene.Login || scene == Scene.BigLogin)
		{
			// attempt to retrieve device settings from previous session
			if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.VSyncEnabled))
			{
				// Stored as an int, where 0 is false and any other value is true.
				VSyncEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.VSyncEnabled));
			}
			else
			{
				VSyncEnabled = Convert.ToBoolean(QualitySettings.vSyncCount);
			}

			if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.AntiAliasing))
			{
				AntiAlias = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.AntiAliasing);
			}
			else
			{
				// Inverse of the AntiAlias mapping: 8 samples gives log2 = 3. Zero is handled
				// apart because log2(0) is not finite.
				AntiAlias = QualitySettings.antiAliasing == 0 ? 0 : Mathf.Log(QualitySettings.antiAliasing, 2);
			}

			if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.PlayerLogEnabled))
			{
				PlayerLogEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.PlayerLogEnabled));
			}
			else
			{
				// With no saved preference, keep whatever logging state is already in effect.
				PlayerLogEnabled = Convert.ToBoolean(Debug.unityLogger.logEnabled);
			}
		}

		// when scene fully initializes and settings in service are likely correct, finish Start()
		yield return base.Start();

		if (ApplicationController.ApplicationContext.IsSteamPlatform())
		{
			reloadPanelGO.SetActive(false);
		}

		// Handlers are attached only after base.Start has finished, so setting values during
		// startup does not raise them.
		FullscreenEnabledToggle.OnToggleClicked +=OnToggleClick;
		VSyncEnabledToggle.OnToggleClicked += OnToggleClick;
		AutoexpandEnabledToggle.OnToggleClicked += OnToggleClick;
		PlayerLogEnabledToggle.OnToggleClicked += OnToggleClick;
	}


	/// <summary>
	/// Refreshes the UI with the current settings values.
	/// </summary>
	protected override void RefreshSettings()
	{
		base.RefreshSettings();

		// Shows the real screen state rather than the stored setting, since fullscreen can be
		// changed outside the menu.
		FullscreenEnabledToggle.isOn = UnityEngine.Screen.fullScreen;
		VSyncEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.VSyncEnabled;
		AntiAliasSlider.value = GlobalServiceLocator.UserService.Settings.AntiAliasing;
		AutoexpandEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.AutoexpandEnabled;
		PlayerLogEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.PlayerLogEnabled;
	}


	// When menu is activated
	protected override void OnEnable()
	{
		base.OnEnable();

		// Zero means no windowed size has been cached yet.
		if (windowedWidth == 0)
		{
			windowedWidth = Screen.width;
			windowedHeight = Screen.height;
		}
		// Assigns the current state, so the setter changes no resolution here; it only syncs the
		// backing field.
		FullscreenEnabled = UnityEngine.Screen.fullScreen;
		// We don't want to react to user input, just poll
		pollFullscreenEnabled = true;
		// Each pass schedules the next one; the chain ends once OnDisable clears the flag.
		StartCoroutine(PollFullscreen());
	}

	// When menu is deactivated
	protected override void OnDisable()
	{
		// Stop battling with user input
		pollFullscreenEnabled = false;
		base.OnDisable();
	}
		

	// UI
	public void OnViewPlayerLogButtonClicked ()
	{
		// All OSes should use a common callback to to disable the view player log button while the window is opening.
		PlaySound("Sound/Common/ClickSound");
		// Stays disabled until the dialog flow ends; every branch below turns it back on.
		ViewPlayerLogButton.interactable = false;

		if (!IsOsSupported())
		{
			var popup = ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_IO_NOT_SUPPORTED"), DialogDetails.IconType.WARNING, DialogDetails.Preset.OK);
			popup.AutoClose();
			ViewPlayerLogButton.interactable = true;
			return;
		}

		// If it exists, attempt to create a URL path using the file. Otherwise, show the user a message.
		string filename = GetPlayerLogPath();
		// An empty path means the OS family has no known log location.
		if (filename.Length > 0)
		{
			if (File.Exists(filename))
			{
				var popup = ShowDialog(l10n("GUI_SETTINGS_VIEW_PLAYER_LOG"), l10n("GUI_SETTINGS_VIEW_PLAYER_LOG_CONFIRM"), DialogDetails.IconType.QUESTION, DialogDetails.Preset.YES_NO);
				popup.AutoClose();
				popup.OnButtonActivated += (button) =>
				{
					if (button == DialogDetails.Button.YES)
					{
						try
						{
							Application.OpenURL(GetFileURL(filename));
							ViewPlayerLogButton.interactable = true;
						}
						catch (Exception e)
						{
							var innerPopup = ShowDialog(l10n("GUI_TARNATION"), e.Message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK);
							innerPopup.AutoClose();
							ViewPlayerLogButton.interactable = true;
						}
					}
					else
					{
						// No button.
						ViewPlayerLogButton.interactable = true;
					}
				};
			}
			else
			{
				var popup = ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_IO_FILE_NOT_FOUND"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK);
				popup.AutoClose();
				ViewPlayerLogButton.interactable = true;
			}
		}
		else
		{
			var popup = ShowDialog(l10n("GUI_TARNATION"), l10n("GUI_IO_FILE_NOT_FOUND"), DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK);
			popup.AutoClose();
			ViewPlayerLogButton.interactable = true;
		}
	}

	private bool IsOsSupported()
	{
		// Log locations only supported on the following OSes.
		return SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX
			|| SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows
			|| SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux;
	}

	/// <summary>
	/// Returns an empty string for OS families not listed.
	/// </summary>
	private string GetPlayerLogPath()
	{
		// Generates a path to the file based on the OS.
		// Make sure these paths match what Unity is using, since they can change over time.
		// https://docs.unity3d.com/Manual/LogFiles.html
		string playerFile = string.Empty;
		switch (SystemInfo.operatingSystemFamily)
		{
			case OperatingSystemFamily.MacOSX:
				string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				playerFile = FileUtils.CombinePaths(home, "Library/Logs/", Application.companyName, Application.productName, "Player.log");
				break;

			case OperatingSystemFamily.Windows:
				playerFile = Path.Combine(Application.persistentDataPath, "Player.log");
				break;

			case OperatingSystemFamily.Linux:
				string localPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				playerFile = FileUtils.CombinePaths(localPath, "unity3d", Application.companyName, Application.productName, "Player.log");
				break;
		}

		return playerFile;
	}

	/// <summary>
	/// Helper function to get a URI path for a file. The file doesn't need to exist.
	/// </summary>
	/// <returns>The file URI.</returns>
	/// <param name="path">Path to the file</param>
	public string GetFileURL(string path)
	{
		// Uri throws on relative or malformed paths; the view-log click handler catches that.
		System.Uri uri = new System.Uri(path);
		return uri.AbsoluteUri;
	}


	// FULLSCREEN POLLING
	private IEnumerator PollFullscreen()
	{
		// STARTING FRAME RATE OF POLLING
		float pollingRate = 0.5f;

		// POLL
		if (pollFullscreenEnabled)
		{
			// Checks twice a second.
			yield return new WaitForSeconds(pollingRate);
			// We don't control changes to fullscreen outside of SettingsController via F11, etc.
			// So we need to catch that here and update UI or settings
			if (Screen.fullScreen != FullscreenEnabled)
			{
				// Update settings
				FullscreenEnabled = Screen.fullScreen;
				// Update UI toggle
				FullscreenEnabledToggle.isOn = Screen.fullScreen;

				// When fullscreen was entered externally, the setter above skips SetResolution
				// because the screen is already fullscreen, so the monitor resolution is applied
				// here.
				if (Screen.fullScreen)
					Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			}
			// Recurses by starting a fresh coroutine instead of looping.
			StartCoroutine(PollFullscreen());
		}
	}

	// FULLSCREEN CACHING
	int windowedWidth;
	/// <summary>
	/// Zero until a windowed size is first captured.
	/// </summary>
	int windowedHeight;
}
