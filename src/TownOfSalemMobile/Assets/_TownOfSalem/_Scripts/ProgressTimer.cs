/*
 * Sets the image fill to the share of time left and raises onCountdownComplete when the count
 * ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// An image that empties as the time runs out.
[RequireComponent(typeof(Image))]
public class ProgressTimer : TimedBehavior
{
    public event Action onCountdownComplete = delegate { };

    private float total_;

    public float Seconds
    {
        get { return TimeRemaining; }
        set { total_ = value; ScheduleFor(value); OnTimerUpdated(value); }
    }

    protected override void OnTimerUpdated(float timeRemaining)
    {
        // E.g. 4 s left of 10 gives 0.4; a total of zero or less shows empty.
        GetComponent<Image>().fillAmount = total_ > 0f ? timeRemaining / total_ : 0f;
    }

    protected override void OnTimerFinished()
    {
        onCountdownComplete();
    }
}
