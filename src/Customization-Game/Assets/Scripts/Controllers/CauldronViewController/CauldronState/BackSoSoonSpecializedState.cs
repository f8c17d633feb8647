/*
 * Shows the "back so soon" balloon for the cauldron. The constructor starts loading the balloon
 * tile, and Enter plays the witch idle animation and the bubbling sound. When the loader
 * completes, the brew-type token is filled with the cauldron name and the panel pops in. Until
 * then Advance returns null, and after that it defers to the shared cooldown check.
 */
using UnityEngine;

public class BackSoSoonSpecializedState : BaseCauldronState
{
    public BackSoSoonSpecializedState(CauldronViewController controller, CauldronStateContext context)
        : base(controller, context)
    {
        Debug.Log(string.Format("Constructing BackSoSoonSpecializedState: Day ({0})  Cauldron ({1}): ",
            m_day,
            m_controller.GetCauldronName()));

        InitializeTilesAndPanels();
    }

    public override void Enter()
    {
        Debug.Log("Entered BackSoSoonSpecializedState");
        base.Enter();
        PlayWitchIdleAnimation();
        PlayCauldronBubblingSound();

    }


    /// <summary>
    /// Returns null, so the machine stays here, until the balloon loader completes; after that the
    /// cooldown check decides the next state.
    /// </summary>
    public override IState Advance(double time)
    {
        if (!this.IsLoaded())
        { return null; }

        return AdvanceToStateOnCooldownExpResponseReceived(false);

    }

    public override void Exit()
    {
        Debug.Log("Exiting BackSoSoonSpecializedState");
        base.Exit();
    }


    private void InitializeTilesAndPanels()
    {
        m_balloonPanel = new GameObject("BackSoSoonSpecializedBalloonPanel");
        // All TileTest gameobjects need a RectTransform to track position/size in canvas, 
        // so they must all be created with RectTransformm, vs. just calling m_testPanel.AddComponent<Transform>(); 
        // which works for GameObjects in the Scene
        m_balloonPanel.AddComponent<RectTransform>();

        CauldronXml.CauldronTile balloonTile = GetTile("Balloon", "BackSoSoonSpecialized");

        // ... Initialize Loaders for each tile.
        InitializeBalloonLoader(balloonTile);
    }

    private void InitializeBalloonLoader(CauldronXml.CauldronTile tile)
    {
        m_handleProgressDelegateBalloon = new HandleProgressDelegate(this.HandleAssetProgressBalloon);
        // One delegate handles both the load and the fail events, so completion is re-checked
        // after every asset.
        m_loader = InitializeLoader(m_balloonPanel, tile, m_handleProgressDelegateBalloon, m_handleProgressDelegateBalloon);
        m_totalAssetCount += tile.Assets.Count;

        // Load that tile
        m_loader.Load(tile);
    }

    private void HandleAssetProgressBalloon(XmlAssetLoader.XmlAssetEventData e)
    {
        PrintDebugMessage("BackSoSoonSpecializedState.BackSoSoonSpecializedBalloon", m_loader);

        // Once complete, the listeners are dropped so this runs only once, {BREW_TYPE} is replaced
        // with the cauldron name, and the panel pops in.
        if (IsLoaderComplete(m_loader))
        {
            m_isLoaded = true;

            m_loader.OnLoad.RemoveListener(this.HandleAssetProgressBalloon);
            m_loader.OnFail.RemoveListener(this.HandleAssetProgressBalloon);

            m_loader.UpdateTextToken("{BREW_TYPE}", m_controller.GetCauldronName(), false);

            m_controller.StartCoroutine(PopInPanel(m_loader, "BackSoSoonSpecializedBalloonPanel", 0.2f, float.NaN, ""));
        }

    }
}
