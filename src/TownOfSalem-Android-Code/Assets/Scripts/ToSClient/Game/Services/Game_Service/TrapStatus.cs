/// The state of the Trapper's trap, as the server reports it each night.
public enum TrapStatus
{
    Ready,
    Set,
    Building
}
