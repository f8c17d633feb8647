/// <summary>
/// Named animation states an actor can be set to play.
/// </summary>
public enum ActorAnimation
{
    Idle,
    FrontIdle,
    WalkingForward,
    WalkingBackward,
    Dead,
    Execute
}
