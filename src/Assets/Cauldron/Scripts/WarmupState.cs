/*
 * The first cauldron state. On entry it reads the current cauldron from the global service and
 * constructs the state that matches its completion, progress, type and cooldown. Advance returns
 * that state once it reports loaded; if no case matches, an error dialog is shown and this state
 * stays current.
 */
using UnityEngine;

public class WarmupState : BaseCauldronState
{
	/*****************************************************************************************************************************************/
	public WarmupState(CauldronViewController controller, CauldronStateContext context) : base(controller, context)
	{
	}

	public override void Enter()
	{
		Debug.Log("Entered WarmupState");

		base.Enter();

		// Built once on entry; Advance only polls its IsLoaded.
		m_nextState = GetCurrentState();
	}

	public override IState Advance(double time)
    {
		if (m_nextState != null && m_nextState.IsLoaded())
		{
			return m_nextState;
		}

		return null;
	}

	public override void Exit()
	{
		Debug.Log("Exiting WarmupState");
	}

	/*****************************************************************************************************************************************/
	private IState GetCurrentState()
	{
		bool isComplete = GlobalServiceLocator.CauldronService.CurrentCauldron.IsComplete;
		int progress = GlobalServiceLocator.CauldronService.CurrentCauldron.Progress;
		int progressTarget = GlobalServiceLocator.CauldronService.CurrentCauldron.ProgressTarget;
		int cauldronType = GlobalServiceLocator.CauldronService.CurrentCauldron.CauldronType;
		float cooldownTimeRemaining = GlobalServiceLocator.CauldronService.CooldownTimeRemaining;
		string cauldronName = m_controller.GetCauldronName();

		Debug.LogFormat("Current state of Cauldron: IsComplete: {0} | Progress: {1} | Progress Target: {2} | Cauldron Type: {3} | Cauldron Name: {4} | Cooldown Time Remaining: {5}", isComplete, progress, progressTarget, cauldronType, cauldronName, cooldownTimeRemaining);

		// The checks run in order: completion first, then a full target (type 1 goes to the
		// comeback, other types to collect), then an active cooldown by type, then an expired
		// cooldown to the daily potion. For example, progress 3 of 7, type 2 and cooldown 0 give
		// DailyFreePotionState. Only a NaN cooldown reaches the error branch.
		if (isComplete)
		{
			return new WelcomeAllDoneState(m_controller, m_context);
		}
		else if (progress == progressTarget && !isComplete && cauldronType == 1)
		{
			return new ComeBackNonSpecializedState(m_controller, m_context, true);
		}
		else if (progress == progressTarget && !isComplete && cauldronType != 1)
		{
			return new CollectState(m_controller, m_context, true);
		}
		else if (cauldronType == 1 && cooldownTimeRemaining > 0)
		{
			return new ComeBackNonSpecializedState(m_controller, m_context, true);
		}
		else if (GlobalServiceLocator.CauldronService.CurrentCauldron.CauldronType != 1 && cooldownTimeRemaining > 0)
		{
			return new BackSoSoonSpecializedState(m_controller, m_context);
		}
		else if (cooldownTimeRemaining <= 0)
		{
			return new DailyFreePotionState(m_controller, m_context);
		}
		else
		{
			Debug.Log("Error: Unexpected state in WarmupState.");

			string message = m_controller.l10n("CAULDRON_LABEL_ERROR");
			m_controller.ShowDialog(message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();

			// Leaves m_nextState null, so Advance keeps returning null.
			return null;
		}
	}
}
