/*
 * Shows the Collect balloon while a finished brew waits to be collected, then hands over to
 * AwardState. The constructor builds the balloon panel and starts loading its tile straight away.
 * The load handler marks the state loaded, fills in the brew name and pops the balloon in. Advance
 * waits for loading, then for the cauldron to report IsComplete. It then creates AwardState so
 * that state can load, pops the balloon out, and returns the award state once it has loaded and
 * the balloon is gone.
 */
using System.Collections;
using UnityEngine;

public class CollectState : BaseCauldronState {

    // Local
	private bool m_isInitializingNew;
    /// <summary>
    /// True from the moment the pop-in starts until the pop-out coroutine ends; Advance does not
    /// switch states while it is true.
    /// </summary>
    private bool m_isBalloonDisplayed;

    /// <summary>
    /// isInitializingNew makes Enter start the witch idle animation and the bubbling sound.
    /// </summary>
    public CollectState(CauldronViewController controller, CauldronStateContext context, bool isInitializingNew = false) : base(controller, context) {

        Debug.Log(string.Format("Constructing CollectState: Day ({0})  Cauldron ({1}): ", m_day, m_controller.GetCauldronName()));

        m_isInitializingNew = isInitializingNew;

        InitializeTilesAndPanels();
    }

    public override void Enter() {
        Debug.Log("Entered CollectState");

        base.Enter();

		if (m_isInitializingNew) {
			PlayWitchIdleAnimation();
            PlayCauldronBubblingSound();
		}
    }

    public override IState Advance(double time) {
        if (!IsLoaded()) {
           return null;
        }

        // Completion is noted on one tick and acted on from the next, so AwardState is created on
        // a later Advance call.
        if (m_cauldron.IsComplete && !m_isReadyToMoveToNextState) {
            Debug.Log("CollectState.Advance CauldronIsComplete");
            m_isReadyToMoveToNextState = true;
        } else if (m_isReadyToMoveToNextState) {
            Debug.Log("CollectState.Advance ReadyToMoveToNextState");
            // m_nextState also serves as a once-only guard: the award state and the pop-out start
            // a single time, and later ticks only poll for the handover.
            if (m_nextState == null) {
                if (m_cauldron.IsComplete) {
                    m_nextState = new AwardState(m_controller, m_context);
                }
                m_controller.StartCoroutine(PopOutCollectBalloon());
            }
            if (m_nextState.IsLoaded() && !m_isBalloonDisplayed) {
                return m_nextState;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears the displayed flag only after the pop-out tween has finished.
    /// </summary>
    public IEnumerator PopOutCollectBalloon() {
        yield return m_controller.StartCoroutine(PopOutPanel(m_loader, "CollectBalloonPanel"));
        m_isBalloonDisplayed = false;
    }

    public override void Exit() {
        Debug.Log("Exiting CollectState");

        base.Exit();
    }

    private void InitializeTilesAndPanels() {
        // This name is also the child name that PopInPanel and PopOutPanel look up.
        m_balloonPanel = new GameObject("CollectBalloonPanel");
        m_balloonPanel.AddComponent<RectTransform>();

        CauldronXml.CauldronTile tileBalloon = GetTile("Balloon", "Collect");

        InitializeBalloonLoader(tileBalloon);
    }

    private void InitializeBalloonLoader(CauldronXml.CauldronTile tile) {
        m_handleProgressDelegateBalloon = HandleAssetProgressBalloon;
        m_loader = InitializeLoader(m_balloonPanel, tile, m_handleProgressDelegateBalloon, m_handleProgressDelegateBalloon);
        m_totalAssetCount += tile.Assets.Count;
        m_loader.Load(tile);
    }

    private void HandleAssetProgressBalloon(XmlAssetLoader.XmlAssetEventData e) {
        PrintDebugMessage("CollectState.collectBalloon", m_loader);

        // Runs on each load or fail event, and acts only once every asset is accounted for.
        if (IsLoaderComplete(m_loader)) {
            m_isLoaded = true;

            m_loader.OnLoad.RemoveListener(HandleAssetProgressBalloon);
            m_loader.OnFail.RemoveListener(HandleAssetProgressBalloon);

            // Replaces the {BREW_TYPE} token in the balloon's text with the cauldron's name.
            m_loader.UpdateTextToken("{BREW_TYPE}", m_controller.GetCauldronName(), false);

            m_controller.StartCoroutine(PopInPanel(m_loader, "CollectBalloonPanel"));
            m_isBalloonDisplayed = true;
        }
    }
}
