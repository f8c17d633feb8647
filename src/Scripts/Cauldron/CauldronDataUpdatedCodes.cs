/// Cauldron.DataUpdatedByCooldownExpFlag: 1 while a status asked for at the cooldown's end is awaited, 2 once it came.
public static class CauldronDataUpdatedCodes
{
    public const uint DEFAULT = 0;
    public const uint VALID = 2;
}
