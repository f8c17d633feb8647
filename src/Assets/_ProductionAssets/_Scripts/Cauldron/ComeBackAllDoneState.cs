/*
 * Plays the end-of-brew sequence, then waits for the cooldown to expire. The constructor starts
 * loading the come-back balloon, and Enter hooks a frame handler onto the shared witch movie. When
 * the stirring loop reaches its first or last frame, the drain clip plays; bubbling stops and a
 * pour sound plays partway through. At the drain's last frame, the witch switches to the empty
 * idle loop as the balloon pops in, and reaching the end of that loop unhooks the handler. Advance
 * returns null until loaded, then polls for cooldown expiry to move to WarmupState.
 */
using UnityEngine;

public class ComeBackAllDoneState : BaseCauldronState {

    public ComeBackAllDoneState(CauldronViewController controller, CauldronStateContext context) : base(controller, context) {

        Debug.Log("Constructing ComeBackAllDoneState");

        InitializeTilesAndPanels();
    }

    public override void Enter() {
        Debug.Log("Entered ComeBackAllDoneState");
        base.Enter();
        AttachWitchFrameHandler();
    }

    public override IState Advance(double time) {
        if (!IsLoaded()) {
            return null;
        }

        return AdvanceToStateOnCooldownExpResponseReceived();
    }

    public override void Exit() {
        Debug.Log("Exiting ComeBackAllDoneState");

        base.Exit();
    }

    private void InitializeTilesAndPanels() {
        m_balloonPanel = new GameObject("ComeBackAllDoneBalloonPanel");
        m_balloonPanel.AddComponent<RectTransform>();

        CauldronXml.CauldronTile tileBalloon = GetTile("Balloon", "ComeBackAllDone");

        InitializeBalloonLoader(tileBalloon);
    }

    private void AttachWitchFrameHandler() {
        Debug.Log("Attaching Witch Movie Frame Handler");

        if (m_context.WitchLwf != null) {
            m_context.WitchLwf.OnMovieFrame += OnWitchMovieFrame;
        }
    }

    private void DetachWitchMovieFrameHandler() {
        Debug.Log("Removing Witch Movie Frame Handler");

        if (m_context.WitchLwf != null) {
            m_context.WitchLwf.OnMovieFrame -= OnWitchMovieFrame;
        }
    }

    /// <summary>
    /// If the witch is already in the empty idle loop on entry, none of the stirring or drain
    /// frames occur, so the only effect is unhooking at frame 80.
    /// </summary>
    private void OnWitchMovieFrame(LWF.Movie movieClip) {
        if (movieClip.currentFrame == (int)WitchFrames.STIRRING_END ||
            movieClip.currentFrame == (int)WitchFrames.STIRRING_START) {
            Debug.Log("Witch is done stirring. Ready to empty cauldron");
            PlayDrainCauldronAnimation();
        }

        // Frame 403 lies inside the drain clip (391 to 434). The looping bubbling sound is stopped
        // there before the pour sound plays.
        if (movieClip.currentFrame == 403) {
            m_controller.StopMusic("Sound/Cauldron/CauldronBubbling");

            Debug.Log("Playing cauldron emptying sound");
            m_controller.PlaySound("Sound/Cauldron/PotionPouring");
        }

        if (movieClip.currentFrame == (int)WitchFrames.DRAIN_CAULDRON_END) {
            PlayWitchEmptyIdleAnimation();
            m_controller.StartCoroutine(PopInPanel(m_loader, "ComeBackAllDoneBalloonPanel"));
        }

        // Among the clips handled here, frame 80 occurs only in the empty idle loop, so unhooking
        // waits until that loop has been reached.
        if (movieClip.currentFrame == (int)WitchFrames.CAULDRON_EMPTY_IDLE_END) {
            DetachWitchMovieFrameHandler();
        }
    }

    private void PlayDrainCauldronAnimation() {
        Debug.Log("Playing drain the cauldron animation");
        // Plays frames 391 to 434 once, so the handler sees DRAIN_CAULDRON_END a single time.
        PlayWitchAnimation((int)WitchFrames.DRAIN_CAULDRON_START, (int)WitchFrames.DRAIN_CAULDRON_END, 0, false);
    }

    private void InitializeBalloonLoader(CauldronXml.CauldronTile tile) {
        m_handleProgressDelegateBalloon = HandleAssetProgressBalloon;
        m_loader = InitializeLoader(m_balloonPanel, tile, m_handleProgressDelegateBalloon, m_handleProgressDelegateBalloon);
        m_totalAssetCount += tile.Assets.Count;
        m_loader.Load(tile);
    }

    private void HandleAssetProgressBalloon(XmlAssetLoader.XmlAssetEventData e) {
        PrintDebugMessage("ComeBackAllDoneState.ComeBackAllDoneBalloon", m_loader);

        // Marks the state loaded once every balloon asset has loaded or failed. The balloon itself
        // is popped in later by the frame handler.
        if (IsLoaderComplete(m_loader)) {
            m_isLoaded = true;

            m_loader.OnLoad.RemoveListener(HandleAssetProgressBalloon);
            m_loader.OnFail.RemoveListener(HandleAssetProgressBalloon);
        }
    }
}
