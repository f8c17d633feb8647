using RSG;
using UnityEngine;

/// Lets a coroutine wait until a promise is resolved or rejected.
public class WaitForPromise : CustomYieldInstruction
{
    private readonly IPromise promise_;

    public WaitForPromise(IPromise promise)
    {
        promise_ = promise;
    }

    public override bool keepWaiting
    {
        get { return promise_ != null && promise_.CurState == PromiseState.Pending; }
    }
}
