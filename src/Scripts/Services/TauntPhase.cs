/// <summary>
/// The phases by which TauntData keys a taunt's seat positions.
/// </summary>
public enum TauntPhase
{
    Day,
    Night,
    Dead
}
