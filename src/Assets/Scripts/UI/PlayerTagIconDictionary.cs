/*
 * Serializable map from player tag to icon GameObject, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerTagIconDictionary : SerializableDictionary<PlayerTag, GameObject>
{
}
