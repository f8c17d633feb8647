/*
 * Abstract contract for a service that loads character definitions from an XML document and
 * answers lookups by id, slot position and death animation, or by player.
 */
using System.Xml;
using UnityEngine;
using RSG;

public abstract class ICharacterService : ILoaded<XmlDocument>
{
    public abstract void Load(XmlDocument xmlData);
    public abstract CharacterData GetCharacterData(int id, int position, DeathAnimation deathAnimation);
    public abstract CharacterData GetCharacterData(Player player);
    public abstract bool IsValidCharacter(int id);
    public abstract string GetCharacterGenderStringTableKey(int id);
}
