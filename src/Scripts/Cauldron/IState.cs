/// <summary>
/// A cauldron state whose Advance and Interrupt return the next state.
/// </summary>
public interface IState
{
    void Enter();
    IState Advance(double time);
    IState Interrupt<T>(T interruptData);
    void Exit();
    bool IsLoaded();
}
