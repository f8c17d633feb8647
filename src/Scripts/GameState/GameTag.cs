/// What holds for the whole game at the moment.
public enum GameTag
{
    /// <summary>
    /// This is the only member and has value zero, so a default GameTag equals FullMoon.
    /// </summary>
    FullMoon
}
