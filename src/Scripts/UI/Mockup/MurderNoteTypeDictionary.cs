using System;
using UnityEngine;

/// <summary>
/// This dictionary is used by the GameController, so it can map a DeathNoteType enum to some BaseDeathNoteController object.
/// </summary>
[Serializable]
public class MurderNoteTypeDictionary : SerializableDictionary<DeathNoteType, BaseDeathNoteController>
{

}
