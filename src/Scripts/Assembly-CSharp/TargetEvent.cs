/// <summary>
/// Carries one targeting event: its type, the target slot index and the target player.
/// </summary>
public class TargetEvent
{
    public TargetEventType EventType;
    public int TargetIndex;
    public Player Target;

    public TargetEvent(TargetEventType type, int targetIndex, Player target)
    {
        EventType = type;
        TargetIndex = targetIndex;
        Target = target;
    }
}
