/// How a finished game ended for the user.
public enum EndGameResult
{
    Win,
    Loss,
    Draw
}
