/*
 * Shows a ranked-timeout popup that counts down a given number of seconds. It closes the same way
 * whether the player presses Close or the countdown finishes. Show stores the seconds, wires the
 * close button, schedules FinishTimer and sets TimerDisplay. Both the Close button and the
 * countdown end report id 2 through OnButtonActivated. AutoClose subscribes Close, which detaches
 * the handlers and destroys the popup.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RankedTimeoutPopupController : UIController
{
    public TextTimer TimerDisplay;
    public PopupTimer FinishTimer;
    public Button buttonClose;
    
	public Action<int> OnButtonActivated = (int a)=>{};
    private int secondsRemaining_;

    public void Start() { }
	
    public RankedTimeoutPopupController Show(int secondsRemaining) { 
       
		PreloadSounds (new string[] {
            "Sound/Common/ClickSound",
            "Sound/Home/RankedQueueSound"
		});
		
		secondsRemaining_ = secondsRemaining;
		gameObject.SetActive(true);
		// This detaches the old close-button and countdown handlers before new ones are attached,
		// so a repeated Show leaves one handler of each kind.
		RemoveListeners();
		
		if (buttonClose != null)
		{
            buttonClose.gameObject.SetActive(true);
            buttonClose.onClick.AddListener(HandleButtonCloseClicked);
		}

        InitializePopupTimer();
        InitializeTimerDisplay();


        PlaySound("Sound/Home/RankedQueueSound");

		return this;
	}

    /// <summary>
    /// Schedules the countdown that closes the popup.
    /// </summary>
    private void InitializePopupTimer()
    {
        // The countdown is scheduled for the same seconds that the display shows, and its
        // completion handler is attached right after.
        FinishTimer.ScheduleFor(secondsRemaining_);
        FinishTimer.OnCountdownComplete += HandleOnCountdownComplete;
    }

    private void InitializeTimerDisplay() {
        TimerDisplay.Seconds = secondsRemaining_;
    }

	private void HandleButtonCloseClicked()
	{
        PlaySound("Sound/Common/ClickSound");
        OnButtonActivated(2);
	}
	
    private void HandleOnCountdownComplete()
    {
        // Completing the countdown acts exactly like pressing Close: it plays the click sound and
        // reports id 2.
        HandleButtonCloseClicked();
    }

    /// <summary>
    /// Removes all listeners from the close button and the countdown timer
    /// </summary>
	private void RemoveListeners()
	{
        if (buttonClose != null)
        {
            buttonClose.onClick.RemoveAllListeners();
        }

        FinishTimer.OnCountdownComplete -= HandleOnCountdownComplete;
	}
	
	public RankedTimeoutPopupController AutoClose()
	{
		OnButtonActivated += (int id) => {
			this.Close();
		};
		return this;
	}

    /// <summary>
    /// Closes the GUI
    /// </summary>
	public void Close()
	{
		// Detaching the countdown handler first keeps the timer from calling back into this popup
		// after it is destroyed.
		RemoveListeners();
		Destroy(this.gameObject);
	}
}
