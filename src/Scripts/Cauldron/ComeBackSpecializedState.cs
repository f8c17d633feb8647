/*
 * Shows the come-back-tomorrow balloon for a specialized cauldron and then waits. The constructor
 * builds the panel in the inherited m_balloonPanel and starts loading its tile through m_loader.
 * When loading completes, the handler marks the state loaded, fills {BREW_TYPE} and pops the
 * balloon in. Advance does nothing until then, and afterwards defers to
 * AdvanceToStateOnCooldownExpResponseReceived only while Progress differs from ProgressTarget.
 */
using UnityEngine;

// Used for when the witch is specialized and on cooldown
public class ComeBackSpecializedState : BaseCauldronState
{
    bool m_isInitializingNew;

    /// <summary>
    /// isInitializingNew only decides whether Enter starts the idle animation and bubbling sound.
    /// </summary>
    public ComeBackSpecializedState(CauldronViewController controller, CauldronStateContext context, bool isInitializingNew = false) : base(controller, context)
    {
        Debug.Log(string.Format("Constructing ComeBackSpecializedState: Day ({0})  Cauldron ({1}): ", m_day, m_controller.GetCauldronName()));
        m_isInitializingNew = isInitializingNew;

        InitializeTilesAndPanels();
    }

    public override void Enter()
    {
        Debug.Log("Entered ComeBackSpecializedState");
        base.Enter();

        if (m_isInitializingNew)
        {
            PlayWitchIdleAnimation();
            PlayCauldronBubblingSound();
        }
    }

    public override IState Advance(double time)
    {
        // Can't do anything if not finished loading
        if (!IsLoaded())
        {
            return null;
        }

        // When Progress equals ProgressTarget, this returns null every tick and the state stays
        // put.
        if (m_cauldron.Progress != m_cauldron.ProgressTarget)
        {
            return AdvanceToStateOnCooldownExpResponseReceived(false);
        }

        return null;
    }

    public override void Exit()
    {
        Debug.Log("Exiting ComeBackSpecializedState");
        // Unlike the non-specialized state, this Exit leaves all teardown to the base class.
        base.Exit();
    }

    #region Initialize Panels and Tiles
    private void InitializeTilesAndPanels()
    {
        m_balloonPanel = new GameObject("ComeBackSpecializedBalloonPanel");
        m_balloonPanel.AddComponent<RectTransform>();

        CauldronXml.CauldronTile comeBackSpecializedTile = GetTile("Balloon", "ComeBackTomorrowSpecialized");
        InitializeBalloonLoader(comeBackSpecializedTile);
    }

    void InitializeBalloonLoader(CauldronXml.CauldronTile tile)
    {
        m_handleProgressDelegateBalloon =
            new HandleProgressDelegate(HandleAssetProgressBalloon);

        m_loader = InitializeLoader(m_balloonPanel, tile, m_handleProgressDelegateBalloon, m_handleProgressDelegateBalloon);
        m_totalAssetCount += tile.Assets.Count;
        m_loader.Load(tile);
    }
    #endregion

    #region Handlers
    /// <summary>
    /// Acts only once the loader is complete, then removes itself from both OnLoad and OnFail so
    /// the pop-in starts once.
    /// </summary>
    void HandleAssetProgressBalloon(XmlAssetLoader.XmlAssetEventData e)
    {
        PrintDebugMessage("ComeBackSpecializedState.comeBackSpecializedBalloon", m_loader);
        if (IsLoaderComplete(m_loader))
        {
            m_isLoaded = true;
            m_loader.OnLoad.RemoveListener(HandleAssetProgressBalloon);
            m_loader.OnFail.RemoveListener(HandleAssetProgressBalloon);
            m_loader.UpdateTextToken("{BREW_TYPE}", m_controller.GetCauldronName());
            m_controller.StartCoroutine(PopInPanel(m_loader, "ComeBackSpecializedBalloonPanel"));
        }
    }
    #endregion
}
