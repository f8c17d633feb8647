/*
 * ScheduleFor or ScheduleAt starts or restarts the count; Update lowers it each frame and calls
 * the virtual hooks.
 */
using System;
using UnityEngine;

/// A component that counts down, frame by frame, to a time it is given.
public class TimedBehavior : MonoBehaviour
{
    public float TimeRemaining { get; private set; }

    public bool IsRunning { get; protected set; }

    public void ScheduleAt(DateTime time)
    {
        // Uses local time; a moment already past gives a negative count, which the next Update
        // clamps to zero and finishes.
        ScheduleFor((float)(time - DateTime.Now).TotalSeconds);
    }

    public void ScheduleFor(float seconds)
    {
        TimeRemaining = seconds;
        IsRunning = true;
    }

    protected virtual void Update()
    {
        if (!IsRunning)
            return;
        TimeRemaining = Mathf.Max(0f, TimeRemaining - Time.deltaTime);
        OnTimerUpdated(TimeRemaining);
        if (TimeRemaining <= 0f)
        {
            // Cleared before the hook, so OnTimerFinished can schedule again.
            IsRunning = false;
            OnTimerFinished();
        }
    }

    protected virtual void OnTimerUpdated(float timeRemaining)
    {
    }

    protected virtual void OnTimerFinished()
    {
    }
}
