/// <summary>
/// A character's gender; Male, the first value, is also its default.
/// </summary>
public enum CharacterGender
{
    Male,
    Female
}
