/*
 * Runs one IState at a time. Advance passes the frame's deltaTime to the current state, and
 * SendInterrupt passes a string to it. The state returned replaces the current one: the old
 * state's Exit runs, then the new state's Enter.
 */
using UnityEngine;

public class StateMachine
{
    private IState current_;

    public void Start(IState initialState)
    {
        ChangeState(initialState);
    }

    public void Advance()
    {
        if (current_ != null)
        {
            ChangeState(current_.Advance(Time.deltaTime));
        }
    }

    public void SendInterrupt(string interruptData)
    {
        if (current_ != null)
        {
            ChangeState(current_.Interrupt(interruptData));
        }
    }

    public void Stop()
    {
        // Clears the state without calling its Exit.
        current_ = null;
    }

    private void ChangeState(IState next)
    {
        // A null result keeps the current state. Returning the same state runs Exit and then Enter
        // on it again.
        if (next == null)
        {
            return;
        }
        if (current_ != null)
        {
            current_.Exit();
        }
        current_ = next;
        next.Enter();
    }
}
