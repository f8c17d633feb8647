/// <summary>
/// The customizations the user has chosen: one item id per slot, the three equipped
/// scrolls, and the name to use in game. SelectionSettingsMessage fills it in the order
/// character, house, background, pet, lobby icon, death animation, scrolls, name.
/// </summary>
public class UserSelections
{
    public int character;
    public int house;
    public int background;
    public int pet;
    public int lobbyIcon;
    public int deathAnimation;
    /// <summary>
    /// There are always three scroll slots.
    /// </summary>
    public int[] scrolls = new int[3];
    public string inGameName = string.Empty;

    /// <summary>
    /// A copy that shares nothing with this one (the scrolls array is copied too).
    /// Anything added to this class must be copied here as well.
    /// </summary>
    public UserSelections Clone()
    {
        UserSelections copy = new UserSelections();

        copy.character = character;
        copy.house = house;
        copy.background = background;
        copy.pet = pet;
        copy.lobbyIcon = lobbyIcon;
        copy.deathAnimation = deathAnimation;
        // A null array becomes a new three-slot array in the copy, so the copy always has scrolls.
        copy.scrolls = scrolls != null ? (int[])scrolls.Clone() : new int[3];
        copy.inGameName = inGameName;

        return copy;
    }
}
