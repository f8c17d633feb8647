/// The Potion Master's potions, numbered as the menu's options.
public enum PotionMasterPotionType
{
    Heal = 1,
    Attack = 2,
    Investigate = 3
}
