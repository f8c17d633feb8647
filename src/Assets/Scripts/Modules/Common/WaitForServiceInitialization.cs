using UnityEngine;

/// Lets a coroutine wait until ApplicationController has initialized every service.
public class WaitForServiceInitialization : CustomYieldInstruction
{
    public override bool keepWaiting
    {
        get
        {
            return !GlobalServiceLocator.IsReady || GlobalServiceLocator.ApplicationService == null
                || !GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete;
        }
    }
}
