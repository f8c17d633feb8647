/*
 * Cauldron state for a finished cauldron. The constructor loads one balloon tile into a new panel,
 * and when that loader completes, the balloon pops in and m_isLoaded is set. From then on, Advance
 * returns whatever AdvanceToStateOnCooldownExpResponseReceived(false) gives.
 */
using UnityEngine;

public class WelcomeAllDoneState : BaseCauldronState
{
	/*****************************************************************************************************************************************/
	public WelcomeAllDoneState(CauldronViewController controller, CauldronStateContext context) : base(controller, context)
	{
		Debug.Log("Constructing WelcomeAllDoneState");
		InitializeTilesAndPanels();
	}

	public override void Enter()
	{
		Debug.Log("Entered WelcomeAllDoneState");

		base.Enter();

		PlayWitchIdleAnimation();
	}

	public override IState Advance(double time)
    {
		if(!IsLoaded())
		{
			return null;
		}

		// Before the balloon loader finishes, ticks return null without reaching this call.
		return AdvanceToStateOnCooldownExpResponseReceived(false);
	}

	public override void Exit()
	{
		Debug.Log("Exiting WelcomeAllDoneState");

		base.Exit();
	}

	/*****************************************************************************************************************************************/
	private void InitializeTilesAndPanels()
	{
		m_balloonPanel = new GameObject("WelcomeAllDoneBalloonPanel");
		m_balloonPanel.AddComponent(typeof(RectTransform));

		CauldronXml.CauldronTile cauldronTileWelcomeAllDoneBalloon = GetTile("Balloon", "WelcomeAllDone");
		InitializeBalloonLoader(cauldronTileWelcomeAllDoneBalloon);
	}

	private void InitializeBalloonLoader(CauldronXml.CauldronTile tile)
	{
		m_handleProgressDelegateBalloon = HandleAssetProgressBalloon;
		// One handler serves both the load and the fail events.
		m_loader = InitializeLoader(m_balloonPanel, tile, m_handleProgressDelegateBalloon, m_handleProgressDelegateBalloon);

		m_totalAssetCount += tile.Assets.Count;
		m_loader.Load(tile);
	}

	private void HandleAssetProgressBalloon(XmlAssetLoader.XmlAssetEventData e)
	{
		PrintDebugMessage("WelcomeAllDoneState.WelcomeAllDoneBalloon", m_loader);

		if (IsLoaderComplete(m_loader))
		{
			// The flag is set and both listeners are removed before the pop-in starts, so this
			// block runs once.
			m_isLoaded = true;
			m_loader.OnLoad.RemoveListener(HandleAssetProgressBalloon);
			m_loader.OnFail.RemoveListener(HandleAssetProgressBalloon);
			m_controller.StartCoroutine(PopInPanel(m_loader, "WelcomeAllDoneBalloonPanel", 0.2f));
		}
	}
}
