using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Start and Update are empty, so this component adds no behavior.
/// </summary>
public class DesignNavigationService : MonoBehaviour
{
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
