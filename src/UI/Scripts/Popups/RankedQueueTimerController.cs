/*
 * Runs the ranked queue countdown on TimedBehavior. Setting Seconds schedules it, each tick copies
 * the time left into the lobby service, and reaching zero raises OnRankedQueueTimerZero.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;


public class RankedQueueTimerController : TimedBehavior
{
    public float Seconds
    {
        get { return TimeRemaining; }
        set { ScheduleFor( value ); }
    }

    /// <summary>
    /// Starts with an empty handler so raising it needs no null check.
    /// </summary>
    public event Action OnRankedQueueTimerZero = () => {};

    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        Debug.Log("Initializing Ranked Queue Timer Controller.");
    }

    protected override void OnTimerUpdated( float timeRemaining )
    {
        GlobalServiceLocator.LobbyService.RankedQueueTimeRemaining = timeRemaining;
    }

    protected override void OnTimerFinished()
    {
        OnRankedQueueTimerZero();
    }

    private void OnDestroy()
    {
    }
}
