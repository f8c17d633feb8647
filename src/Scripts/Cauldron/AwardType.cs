/// The kinds of cauldron award, numbered as ProductItem.ItemType.
public enum AwardType
{
    Character = 1,
    House = 2,
    Background = 3,
    Pet = 4,
    LobbyIcon = 5,
    DeathAnimation = 6,
    Scroll = 7,
    Taunt = 8,
    Currency = 12
}
