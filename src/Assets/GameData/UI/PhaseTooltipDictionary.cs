/*
 * Serializable dictionaries that map each game phase to tooltip text or an icon sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class PhaseTooltipDictionary : SerializableDictionary<GameState.Phase, string>
{
}

[Serializable]
public class PhaseIconDictionary : SerializableDictionary<GameState.Phase, Sprite>
{
}
