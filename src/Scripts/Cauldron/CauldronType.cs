/// Cauldron.CauldronType values: 1 is the plain brew, the others are specialized brews.
public static class CauldronType
{
    public const int NON_SPECIALIZED = 1;
}
