/// <summary>
/// Named places on the stage where an actor can stand.
/// </summary>
public enum ActorPositions
{
    Home,
    Town,
    Center,
    Dead,
    Hanging
}
