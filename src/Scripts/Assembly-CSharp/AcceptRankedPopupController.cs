using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AcceptRankedPopupController : UIController
{
	public TextTimer TimerDisplay;

	public PopupTimer FinishTimer;

	public Button button1;

	public Button button2;

	public TextMeshProUGUI button1Text;

	public TextMeshProUGUI button2Text;

	public ImageLooper BackgroundImageLooper;

	private const int SECONDS_REMAINING = 10;

	private bool userAccepted;

	/// <summary>
	/// This starts as an empty delegate, so invoking it with no subscribers does not throw.
	/// </summary>
	public Action<int> OnButtonActivated = delegate
	{
	};

	public void Start()
	{
	}

	public AcceptRankedPopupController Show()
	{
		PreloadSounds(new string[2] { "Sound/Common/ClickSound", "Sound/Home/RankedQueueSound" });
		base.gameObject.SetActive(true);
		// Old listeners are cleared first, so calling Show again does not register the handlers
		// twice.
		RemoveListeners();
		if (button1 != null)
		{
			button1.gameObject.SetActive(true);
			button1.onClick.AddListener(HandleButtonAcceptClicked);
		}
		if (button2 != null)
		{
			button2.gameObject.SetActive(true);
			button2.onClick.AddListener(HandleButtonDeclinedClicked);
		}
		InitializePopupTimer();
		InitializeTimerDisplay();
		InitializeBackgroundImage();
		PlaySound("Sound/Home/RankedQueueSound");
		return this;
	}

	private void InitializeBackgroundImage()
	{
		// This reseeds Unity's shared random generator with the current second (0 to 59). Integer
		// Range excludes its upper bound, so the result is 0, 1 or 2.
		UnityEngine.Random.InitState(DateTime.Now.Second);
		int imageIndex = UnityEngine.Random.Range(0, 3);
		BackgroundImageLooper.ShowSpecificImage(imageIndex);
	}

	private void InitializePopupTimer()
	{
		// The popup timer and the displayed count both use 10 seconds, so they run out together.
		FinishTimer.ScheduleFor(10f);
		FinishTimer.OnCountdownComplete += HandleOnCountdownComplete;
	}

	private void InitializeTimerDisplay()
	{
		TimerDisplay.Seconds = 10f;
	}

	private void HandleButtonAcceptClicked()
	{
		PlaySound("Sound/Common/ClickSound");
		// Accepting greys out both buttons so a second choice cannot be sent, while declining
		// leaves them active.
		DisableButtons();
		userAccepted = true;
		OnButtonActivated(7);
	}

	private void HandleButtonDeclinedClicked()
	{
		PlaySound("Sound/Common/ClickSound");
		OnButtonActivated(8);
	}

	private void DisableButtons()
	{
		EnableButton(button1, button1Text, enable: false);
		EnableButton(button2, button2Text, enable: false);
	}

	private void EnableButton(Button button, TextMeshProUGUI text, bool enable)
	{
		button.interactable = enable;
		text.color = (enable ? Color.yellow : Color.grey);
	}

	private void HandleOnCountdownComplete()
	{
		// On timeout, a user who accepted only sees the popup close; otherwise the timeout counts
		// as a decline.
		if (userAccepted)
		{
			Close();
		}
		else
		{
			HandleButtonDeclinedClicked();
		}
	}

	private void RemoveListeners()
	{
		if (button1 != null)
		{
			button1.onClick.RemoveAllListeners();
		}
		if (button2 != null)
		{
			button2.onClick.RemoveAllListeners();
		}
		FinishTimer.OnCountdownComplete -= HandleOnCountdownComplete;
	}

	public void Close()
	{
		RemoveListeners();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
