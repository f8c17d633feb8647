/*
 * Runs a coroutine on a throwaway GameObject kept across scene loads, steps it by hand while
 * forwarding each yielded value to Unity, and destroys that object once the coroutine ends.
 */
using System.Collections;

using UnityEngine;

public class ApplicationServiceCoroutineRunner : MonoBehaviour
{
    public static void RunCoroutine(IEnumerator coroutine)
    {
        GameObject runnerObject = new GameObject("runner");
        DontDestroyOnLoad(runnerObject);
        ApplicationServiceCoroutineRunner runner = runnerObject.AddComponent<ApplicationServiceCoroutineRunner>();
        runner.StartCoroutine(runner.MonitorRunning(coroutine));
    }

    IEnumerator MonitorRunning(IEnumerator coroutine)
    {
        while (coroutine.MoveNext())
        {
            yield return coroutine.Current;
        }
        Destroy(gameObject);
    }
}
