public class Customization
{
    /// The customization slots; numbered as the shop categories and UserItemType.
    public enum CustomizationType
    {
        Character = 1,
        House = 2,
        Background = 3,
        Pet = 4,
        LobbyIcon = 5,
        DeathAnimation = 6
    }
}
