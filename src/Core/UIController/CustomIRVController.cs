using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// This provides a custom handler for the Internet Reachability Verifier so that the game can know
/// when the network goes up or down and set its own state appropriately, i.e. if it should show
/// a "server is down" window.
/// </summary>
[RequireComponent(typeof(InternetReachabilityVerifier))]
public class CustomIRVController : MonoBehaviour
{

    private InternetReachabilityVerifier irv;

    // Use this for initialization
    void Start()
    {
        // Only caches the verifier; no status callbacks are registered here.
        irv = GetComponent<InternetReachabilityVerifier>();
        Debug.Log("On Steam. Skipping CustomIRVController initialization.");
    }

    /// <summary>
    /// verifyNetCheckData returns true if the server is responding properly and false if not.
    /// See http://docs.unity3d.com/ScriptReference/Networking.UnityWebRequest.html
    /// </summary>
    bool verifyNetCheckData(UnityWebRequest www, string customMethodExpectedData)
    {
        // Empty or null expected data always fails verification.
        if (customMethodExpectedData == null || customMethodExpectedData.Length == 0)
        {
            Debug.Log("Custom verifyNetCheckData - Null or empty customMethodExpectedData!");
            return false;
        }

        // A substring match: the response passes if it contains the expected data anywhere.
        bool result = www.downloadHandler.text.Contains(customMethodExpectedData);
        Debug.Log("Custom verifyNetCheckData - result:" + result + ", expected:" + customMethodExpectedData + ", responseText:" + www.downloadHandler.text);

        return result;
    }

    /// <summary>
    /// Optionally called by clients instead of polling regularly for reachability status.
    /// Always reports the network as verified.
    /// </summary>
    public bool isNetVerified()
    {
        // Returns true regardless of the verifier's state.
        return true;
    }

    /// <summary>
    /// Optionally called by clients if they want to force a reverification of the state of the network.
    /// Currently does nothing.
    /// </summary>
    public void forceReverification()
    {
    }

    /// <summary>
    /// This bare bones coroutine shows you how to wait until the network connection
    /// is verified and only then proceed, loading a scene for example.
    /// </summary>
    IEnumerator waitForNetwork()
    {
        yield return new WaitForEndOfFrame();
        // Waits for one frame, then blocks on the verifier's own coroutine until the network is
        // verified.
        yield return StartCoroutine( irv.waitForNetVerifiedStatus() );
        Debug.Log("IRV waitForNetwork coroutine succeeded and stopped.");
    }

    /// <summary>
    /// netStatusChanged is a callback function that gets notified when a new reachability status has been verified.
    /// </summary>
    void netStatusChanged(InternetReachabilityVerifier.Status newStatus)
    {
        Debug.Log("Net status changed: " + newStatus);
        // Status changes before services are ready are logged but not forwarded.
        if (GlobalServiceLocator.IsReady && GlobalServiceLocator.NetworkService != null)
        {
            GlobalServiceLocator.NetworkService.NetworkStatus = newStatus;
        }

        if (newStatus == InternetReachabilityVerifier.Status.Error)
        {
            string error = irv.lastError;
            Debug.Log("Error: " + error);
            // This error text comes from the verifier and points to the editor's web security
            // emulation settings.
            if (error.Contains("no crossdomain.xml"))
            {
                Debug.Log("See http://docs.unity3d.com/462/Documentation/Manual/SecuritySandbox.html - You should also check WWW Security Emulation Host URL of Unity Editor in Edit->Project Settings->Editor");
            }
        }
    }

}
