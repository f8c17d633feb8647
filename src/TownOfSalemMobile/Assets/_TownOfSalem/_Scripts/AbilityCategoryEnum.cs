/// Which of a role's targets an ability sets: GameService's 1-based targetId.
public enum AbilityCategoryEnum
{
    Primary = 1,
    Secondary = 2
}
