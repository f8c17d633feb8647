/// <summary>
/// One item a purchase or a cauldron award grants: its type, its id within the type and how
/// many. Type is sent as a number; it has the values of UserItemType (and of ItemType below).
/// </summary>
public class ProductItem
{
    /// <summary>
    /// The kinds of item a product holds. The numbers are those of UserItemType.
    /// </summary>
    public enum ItemType
    {
        Character = 1,
        House = 2,
        Background = 3,
        Pet = 4,
        LobbyIcon = 5,
        DeathAnimation = 6,
        Scroll = 7,
        Taunt = 8,
        Pack = 9,
        AccountItem = 10,
        AccountFeature = 11,
        Currency = 12,
        Potion = 13,
        Promotion = 98
    }

    /// <summary>
    /// Types that come with awards but are not items the user keeps.
    /// </summary>
    public enum ProductItemType
    {
        Token = 99
    }

    public int Type;
    public int Id;
    public int Quantity;

    public ProductItem(int type, int id, int quantity)
    {
        Type = type;
        Id = id;
        Quantity = quantity;
    }
}
