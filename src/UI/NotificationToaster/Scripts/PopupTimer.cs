/*
 * Wraps TimedBehavior as a countdown in seconds. Setting Seconds marks it running and schedules
 * it; when it finishes, it reports zero remaining and then raises OnCountdownComplete.
 */
using System;

public class PopupTimer : TimedBehavior
{
	public float Seconds
	{
		get
		{
			return TimeRemaining;
		}
		set
		{
			IsRunning = true;
			ScheduleFor( value );
		}
	}
	private void Start()
	{
    }

	#region TimedBehavior 

	protected override void OnTimerFinished()
	{
		// Force an update to the last event time
		OnTimerUpdated(0.0f);

		OnCountdownComplete();
	}

	protected override void OnTimerUpdated(float timeRemaining)
	{
        OnTimerUpdate(timeRemaining);
    }
	#endregion

	#region Events
	public event Action OnCountdownComplete = delegate { };
	public event Action<float> OnTimerUpdate = delegate { };
    #endregion
}
