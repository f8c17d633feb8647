/*
 * A terminal cauldron state: entering stops the state machine and calls StopMusic with null, and
 * Advance and Interrupt always return null, so no transition leaves it.
 */
using UnityEngine;

public class ShutdownState : BaseCauldronState
{
	/*****************************************************************************************************************************************/
	public ShutdownState(CauldronViewController controller, CauldronStateContext context) : base(controller, context)
	{
	}

	public override void Enter()
	{
		Debug.Log("Entered ShutdownState");
		m_FSM.Stop();
		m_controller.StopMusic(null);
	}

	public override IState Advance(double time)
	{
		return null;
	}

    public override void Exit()
    {
		Debug.Log("Exiting ShutdownState");
    }

	public override IState Interrupt<T>(T interruptData)
	{
		return null;
	}
}
