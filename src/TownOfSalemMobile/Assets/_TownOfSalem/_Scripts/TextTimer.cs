/*
 * Writes the remaining time to the label each frame and raises onTimerFinished when it reaches
 * zero.
 */
using System;
using TMPro;
using UnityEngine;

/// A label that shows the time left as it counts down.
[RequireComponent(typeof(TextMeshProUGUI))]
public class TextTimer : TimedBehavior
{
    public event Action onTimerFinished = delegate { };

    public float Seconds
    {
        get { return TimeRemaining; }
        set { ScheduleFor(value); OnTimerUpdated(Mathf.Max(0f, value)); }
    }

    protected override void OnTimerUpdated(float timeRemaining)
    {
        // Rounded up, so 4.2 s left shows as 5 and zero appears only at the end.
        GetComponent<TextMeshProUGUI>().SetText(TimeUtils.ConvertToHMS(Mathf.CeilToInt(timeRemaining)));
    }

    protected override void OnTimerFinished()
    {
        onTimerFinished();
    }
}
