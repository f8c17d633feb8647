namespace Shop
{
    /// A shop category, as Shop.xml's Category@type numbers it (the numbers of ProductItem.ItemType where they meet).
    public enum CategoryType
    {
        /// <summary>
        /// Unknown (-1) and Undefined (0) are separate values.
        /// </summary>
        Unknown = -1,
        Undefined = 0,
        Character = 1,
        House = 2,
        Background = 3,
        Pet = 4,
        LobbyIcon = 5,
        DeathAnimation = 6,
        Scroll = 7,
        Taunt = 8,
        Pack = 9,
        Account = 10,
        /// <summary>
        /// There is no 11. The numbers follow Shop.xml, so members must never be renumbered.
        /// </summary>
        TownPoints = 12,
        Potion = 13,
        DailyDeal = 14
    }
}
