/*
 * Mirrors the cauldron's free-potion countdown: each status from the cauldron service reschedules
 * the timer, every timer update writes the remaining time back to the service, and expiry raises
 * OnCauldronTimerZero.
 */
using UnityEngine;
using System.Collections;

public class CauldronActivationTimerController : TimedBehavior
{
    /// <summary>
    /// Starts with an empty handler so raising the event with no subscribers cannot throw.
    /// </summary>
    public event System.Action OnCauldronTimerZero = () => {};

    public void RaiseOnCauldronTimerZero()
    {
        OnCauldronTimerZero();
    }

    public float Seconds
    {
        get { return TimeRemaining; }
        set { ScheduleFor(value); }
    }

    IEnumerator Start () {
        Debug.Log("Starting Cauldron Activation Timer");
        yield return new WaitForServiceInitialization();
        GlobalServiceLocator.CauldronService.OnCauldronStatus += onCauldronStatus;
    }

    private void onCauldronStatus(Cauldron cauldron)
    {
        Seconds = cauldron.TimeToNextFreePotion;
        // Reads the time back through TimeRemaining after scheduling; when that is negative the
        // potion is already due, so the event is raised here at once.
        if (Seconds < 0)
        {
            RaiseOnCauldronTimerZero();
        }
    }
    protected override void OnTimerUpdated(float timeRemaining)
    {
        GlobalServiceLocator.CauldronService.CooldownTimeRemaining = timeRemaining;
    }

    protected override void OnTimerFinished()
    {
        RaiseOnCauldronTimerZero();
    }

    void OnDestroy()
    {
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= onCauldronStatus;
    }
}
