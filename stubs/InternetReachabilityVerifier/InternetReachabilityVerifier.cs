// Stand-in for the Internet Reachability Verifier asset (device status): plain, reachable.
// The component reports Status.NetVerified from the start, makes no network check, never
// calls the custom verify callback and never changes status; waitForNetVerifiedStatus ends at once.
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status
    {
        Offline,
        PendingVerification,
        Error,
        Mismatch,
        NetVerified
    }

    /// Checks a response for the expected data; held, never called (no check is made).
    public delegate bool CustomMethodVerifierDelegate(UnityWebRequest www, string customMethodExpectedData);

    public delegate void StatusChangedDelegate(Status newStatus);

    public CustomMethodVerifierDelegate customMethodVerifierDelegate;

    /// Raised when the status changes; it never does.
    public event StatusChangedDelegate statusChangedDelegate;

    Status status_ = Status.NetVerified;

    /// Always NetVerified.
    public Status status { get { return status_; } }

    /// Empty: there has been no error.
    public string lastError { get { return ""; } }

    /// Ends at once: the network is verified.
    public IEnumerator waitForNetVerifiedStatus()
    {
        while (status_ != Status.NetVerified) yield return null;
    }
}
