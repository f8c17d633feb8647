/// <summary>
/// Extends ActorData with a character gender and a SpecialDeath flag.
/// </summary>
public class CharacterData : ActorData
{
    public CharacterGender Gender;
    public bool SpecialDeath;
}
