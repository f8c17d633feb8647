/*
 * Drives the loading screen. At Start it logs device info, applies the stored logging and screen
 * settings, subscribes to the preload events and starts NavigationController.Initialize. The
 * preload events then fill a bar and a 'Loading file (n%)' label against the total announced when
 * preloading starts; the handlers detach on completion or destruction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadingSceneController : UIController {

	public Image ProgressBarFill;
	public TextMeshProUGUI FilesLabel;
	
	/// <summary>
	/// Total from HandlePreloadStarted; while it is 0, UpdateProgress leaves the bar unchanged.
	/// </summary>
	private float m_totalFiles = 0;

	public void Start()
	{
		Debug.LogFormat("Current Date/Time: {0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
		Debug.LogFormat("Operating System Family: {0}\nOperating System: {1}\nDevice Model: {2}\nDevice Type: {3}", 
			SystemInfo.operatingSystemFamily, SystemInfo.operatingSystem, SystemInfo.deviceModel, SystemInfo.deviceType );

		SetPlayerLogging();
		SetScreen();
		
		Preload();

		// The coroutine runs on the navigation controller, so its lifetime follows that object.
		// StartCoroutine runs it to its first yield at once, by which point the preload handlers
		// are already attached.
		var navigationController = FindObjectOfType<NavigationController>();
		if (navigationController != null)
		{
			navigationController.StartCoroutine(navigationController.Initialize());
		}
	}

	/// <summary>
	/// A stored nonzero int enables player logging. The Unity logger is on with that setting or in
	/// a debug build, while the network log level, 2 or 0, follows the setting alone. In a release
	/// build without the setting, the Debug.Log lines here are not written.
	/// </summary>
	private void SetPlayerLogging()
	{
		var enablePlayerLog = false;
		var key = UserSettings.USER_SETTING_KEY_PREFIX;
		if (PlayerPrefs.HasKey(key + UserSettings.Type.PlayerLogEnabled.ToString()))
		{
			enablePlayerLog = Convert.ToBoolean(PlayerPrefs.GetInt(key + UserSettings.Type.PlayerLogEnabled.ToString()));
		}
		Debug.unityLogger.logEnabled = enablePlayerLog || Debug.isDebugBuild;
		if (enablePlayerLog)
		{
			Debug.Log("Setting Network Log Level to 2.");
			GlobalServiceLocator.NetworkService.Profile.NetworkLogLevel = 2;
		}
		else
		{
			Debug.Log("Setting Network Log Level to 0.");
			GlobalServiceLocator.NetworkService.Profile.NetworkLogLevel = 0;
		}
	}

	/// <summary>
	/// Missing keys keep the defaults: VSync on, meaning one vertical blank per frame, and the
	/// current anti-aliasing level, which is assigned only when the stored value differs.
	/// </summary>
	private void SetScreen()
	{
		var key = UserSettings.USER_SETTING_KEY_PREFIX;
		var vsyncEnabled = true;
		var aaSetting = QualitySettings.antiAliasing;
		
		if (PlayerPrefs.HasKey(key + UserSettings.Type.VSyncEnabled.ToString()))
		{
			vsyncEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(key + UserSettings.Type.VSyncEnabled.ToString()));
		}
		if (PlayerPrefs.HasKey(key + UserSettings.Type.AntiAliasing.ToString()))
		{
			aaSetting = PlayerPrefs.GetInt(key + UserSettings.Type.AntiAliasing.ToString());
		}
		
		QualitySettings.vSyncCount = vsyncEnabled ? 1 : 0;
		if (QualitySettings.antiAliasing != aaSetting)
		{
			QualitySettings.antiAliasing = aaSetting;
		}
	}

	private void UpdateProgress(float progress)
	{
		if (ProgressBarFill != null)
		{
			if (m_totalFiles > 0)
			{
				float percent = GetPercent(progress);
				ProgressBarFill.fillAmount = percent;
			}
		}
	}

	/// <summary>
	/// Fraction of files done, capped at 1: 30 of 120 gives 0.25, which the label shows as 25%.
	/// </summary>
	private float GetPercent(float progress)
	{
		float p = progress / m_totalFiles;
		if (p > 1.0f)
		{
			p = 1.0f;
		}

		return p;
	}

	private void UpdateFileLabel(string file, float progress)
	{
		if (FilesLabel != null)
		{
			FilesLabel.SetText(string.Format("{0} {1} ({2}%)", "Loading", file, Convert.ToInt32(GetPercent(progress) * 100f)));
		}
	}

	#region Event Handlers

	private void Preload()
	{
		Debug.Log("Initializing LoadingSceneController listeners.");
		ApplicationController.ApplicationContext.OnPreloadStarted += HandlePreloadStarted;
		ApplicationController.ApplicationContext.OnPreloadProgress += HandlePreloadProgress;
		ApplicationController.ApplicationContext.OnPreloadCompleted += HandlePreloadCompleted;
	}

	private void HandlePreloadStarted(int totalFiles)
	{
		
		Debug.LogFormat("Preload started. Total files expected: {0}", totalFiles);

		m_totalFiles = totalFiles;
		UpdateProgress(0);
	}

	private void HandlePreloadProgress(string file, int progress)
	{
		UpdateFileLabel(file, progress);
		UpdateProgress(progress);
	}

	/// <summary>
	/// Fills the bar fully, then detaches; OnDestroy detaching again does no harm, since removing
	/// an absent handler does nothing.
	/// </summary>
	private void HandlePreloadCompleted()
	{
		UpdateProgress(m_totalFiles);
		Debug.Log("Preload Progress completed.");
		
		if (ApplicationController.ApplicationContext != null)
		{
			ApplicationController.ApplicationContext.OnPreloadStarted -= HandlePreloadStarted;
			ApplicationController.ApplicationContext.OnPreloadProgress -= HandlePreloadProgress;
			ApplicationController.ApplicationContext.OnPreloadCompleted -= HandlePreloadCompleted;
		}
	}

	private void OnDestroy()
	{
		if (ApplicationController.ApplicationContext != null)
		{
			ApplicationController.ApplicationContext.OnPreloadStarted -= HandlePreloadStarted;
			ApplicationController.ApplicationContext.OnPreloadProgress -= HandlePreloadProgress;
			ApplicationController.ApplicationContext.OnPreloadCompleted -= HandlePreloadCompleted;
		}
		Debug.Log("LoadingSceneController listeners destroyed.");
	}
	
	#endregion
}
