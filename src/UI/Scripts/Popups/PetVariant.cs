/// Seat positions at which a pet is shown outside a game.
public static class PetVariant
{
    public const int LEVEL_30 = 0;
}
