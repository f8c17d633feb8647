/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using System;
using TMPro;

using UnityEngine;
using Random = UnityEngine.Random;

public class EditorPreferencesController : MonoBehaviour
{
}
