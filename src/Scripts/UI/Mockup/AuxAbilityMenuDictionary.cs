using System;
/// <summary>
/// This dictionary is used by the GameController, so it can map an AuxAbilityName string to
/// the appropriate Ability MenuController.
/// </summary>
[Serializable]
public class AuxAbilityMenuDictionary : SerializableDictionary<string, AuxAbilityMenuController>
{

}
