/*
 * Component that holds a DialogController prefab reference.
 */
using UnityEngine;

public class DialogProvider : MonoBehaviour
{
	public DialogController Prefab;
}
