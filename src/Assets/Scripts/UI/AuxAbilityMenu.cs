/*
 * Serializable pairing of a name with a prefab, editable in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class AuxAbilityMenu
{
    public string Name;
    public UnityEngine.GameObject Prefab;
}
