/*
 * On Start, builds a chain of three TestStates, each holding the next, hands the first to fsm_,
 * and then calls Advance on it every frame. A TestState adds up the time passed to it and returns
 * next_ once the sum reaches 1, otherwise null. The last state's next_ is null.
 */
using UnityEngine;

/// Runs a StateMachine through three test states, a second each, logging each change of state.
public class StateMachineTest : MonoBehaviour
{
    private StateMachine fsm_ = new StateMachine();

    void Start()
    {
        fsm_.Start(new TestState("First", new TestState("Second", new TestState("Last", null))));
    }

    void Update()
    {
        fsm_.Advance();
    }

    private class TestState : IState
    {
        private readonly string name_;
        private readonly IState next_;
        private double elapsed_;

        public TestState(string name, IState next)
        {
            name_ = name;
            next_ = next;
        }

        public void Enter()
        {
            elapsed_ = 0;
            Debug.LogFormat("StateMachineTest: entering state {0}", name_);
        }

        public IState Advance(double time)
        {
            elapsed_ += time;
            // For example, 0.6 and then 0.5 sum to 1.1, so the second call returns next_.
            return elapsed_ >= 1 ? next_ : null;
        }

        public IState Interrupt<T>(T interruptData)
        {
            return null;
        }

        public void Exit()
        {
            Debug.LogFormat("StateMachineTest: leaving state {0}", name_);
        }

        public bool IsLoaded()
        {
            return true;
        }
    }
}
