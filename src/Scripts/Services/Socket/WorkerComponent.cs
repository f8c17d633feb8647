using UnityEngine;

/// An empty component that lets a plain service run coroutines on the frame loop.
public class WorkerComponent : MonoBehaviour
{
}
