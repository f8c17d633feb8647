/*
 * Shows one cauldron award. The constructor takes the last entry of the award list, builds its
 * prize data and a hidden display prefab, and starts loading the award smoke tile. Once the smoke
 * and the display both report loaded, Advance waits one tick and then plays the smoke movie. That
 * movie's frame handler plays sounds at frames 1 and 70 and pops the prize in at frame 55. A
 * movie-clip prize reaching its last frame, or a still image finishing its pop-in wait, sets
 * m_isReadyToMoveToNextState; Advance then chains a new AwardState if awards remain, or
 * ComeBackAllDoneState otherwise.
 */
using Shop;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AwardState : BaseCauldronState
{
    private const int OUTER_CONTAINER_SIZE = 450;
    private const int PREVIEW_SIZE = 250;
    private const int TOP_POSITION = 0;

    private const float IMAGE_DISPLAY_WAIT_TIME = 3.0f;

    private const string TOP_IDLE = "TopIdle";

    private const string TP_IMAGE_PATH = "Cauldron/TP.png";
    private const string MP_IMAGE_PATH = "Cauldron/MP.png";

    // Loaders
    private GameObject m_awardSmokePanel;
    private string m_awardSmokeInstanceName = "";
    private HandleProgressDelegate m_handleProgressDelegateAwardSmoke;
    private XmlAssetLoader m_xmlAssetLoaderAwardSmoke;

    private SalemLWF m_awardSmokeLwf = null;
    private SalemLWF m_awardPrizeLwf = null;

    /// <summary>
    /// Label, path and quantity data for the one award this state shows; filled by LoadAward and
    /// handed to the display prefab through SetData.
    /// </summary>
    private CauldronAward.PrizeData m_prizeData;
    /// <summary>
    /// Award list read from the cauldron; LoadAward removes the entry it shows, so Count afterwards
    /// is the number of awards still to come.
    /// </summary>
    private List<ProductItem> awards;
    /// <summary>
    /// With m_isAllLoadsProcessed this staggers Advance: the first loaded tick only sets that flag,
    /// and the next tick starts the smoke animation.
    /// </summary>
    private bool isAnimStarted = false;
    private bool m_isLoadedAwardSmoke;
    private bool m_isAllLoadsProcessed;
    /// <summary>
    /// Set when PopOutAwardPrefab finishes; Advance waits on it before returning a follow-up
    /// AwardState.
    /// </summary>
    private bool m_isAwardRemoved;

    public AwardState(CauldronViewController controller, CauldronStateContext context) : base(controller, context)
    {
        Debug.Log(string.Format("Constructing AwardState: Cauldron ({0}): ", m_controller.GetCauldronName()));

        awards = m_cauldron.Awards;

        // Order matters: LoadAward creates the display prefab that IsLoaded checks and consumes
        // one award, so the count seen later in Advance already excludes this one.
        LoadAward();
        InitializeTilesAndPanels();
        PreloadCauldronSounds();
    }

    public override void Enter()
    {
        Debug.Log("Entered AwardState");
        base.Enter();

    }

    private void InitializeTilesAndPanels()
    {
        m_awardSmokePanel = new GameObject("AwardSmokePanel");
        // All TileTest gameobjects need a RectTransform to track position/size in canvas, 
        // so they must all be created with RectTransformm, vs. just calling m_testPanel.AddComponent<Transform>(); 
        // which works for GameObjects in the Scene
        m_awardSmokePanel.AddComponent<RectTransform>();

        CauldronXml.CauldronTile cauldronTileAwardSmoke = GetTile("AwardSmoke", "");

        // ... Initialize Loaders for each tile.
        InitializeLoaders(cauldronTileAwardSmoke);
    }

    private void PreloadCauldronSounds()
    {
        string[] paths = new string[] { "Sound/Cauldron/Award", "Sound/Cauldron/CauldronFanfare" };
        m_controller.PreloadSounds(paths);

    }

    public override IState Advance(double time)
    {
        // The smoke loader and the display prefab must both report loaded before anything else
        // runs; until then the state machine gets null and stays here.
        if (!IsLoaded())
        { 
            return null; 
        }

        if (m_isReadyToMoveToNextState)
        {
            // The next state is built only once, and its constructor starts its own loads, so
            // later ticks only poll it.
            if(m_nextState == null)
            {
                if(awards.Count > 0)
                {
                    // With three awards in the list, this state shows the last and leaves two, so
                    // a follow-up AwardState is built and takes the next-to-last award.
                    m_nextState = new AwardState(m_controller, m_context);
                    m_controller.StartCoroutine(PopOutAwardPrefab());
                }
                else
                {
                    // No pop-out is started on this path, so m_isAwardRemoved stays false; the
                    // check below accepts Count <= 0 instead.
                    m_nextState = new ComeBackAllDoneState(m_controller, m_context);
                }
            }

            //just made a new award state so we should hold off until this one has finished popping out the image
            if (m_nextState.IsLoaded() && (m_isAwardRemoved || awards.Count <= 0))
            {
                return m_nextState;
            }
        }
        else 
        {
            // The first loaded tick only records that loading is processed, which delays the smoke
            // by one Advance call.
            if (!m_isAllLoadsProcessed)
            {
                m_isAllLoadsProcessed = true;
            }
            else if (!isAnimStarted)
            {
                isAnimStarted = true;
                PlayAwardSmokeAnimation();
            }
            else if (awards.Count == 0 && m_isAnimFinished)
            {
                // With no awards left, this returns a fresh ComeBackAllDoneState once
                // m_isAnimFinished is set, bypassing m_nextState.
                return new ComeBackAllDoneState(m_controller, m_context);
            }
        }

        return AdvanceToStateOnCooldownExpResponseReceived(false);
    }

    /// <summary>
    /// Builds the quantity text: QuantityNum 5 gives "x 5", while 1 or less gives an empty string,
    /// so single items show no count.
    /// </summary>
    string GetQuantityText(CauldronAward.PrizeData prizeData)
    {
        string quantityText = string.Empty;
        if (m_prizeData.QuantityNum > 1)
        {
            quantityText = string.Format("x {0}", m_prizeData.QuantityNum);
        }

        return quantityText;
    }

    /// <summary>
    /// Unsubscribes both frame handlers first, then removes the smoke loader and destroys its
    /// panel; the display prefab held in m_context is left in place.
    /// </summary>
    public override void Exit()
    {
        Debug.Log("Exiting AwardState");
        DetachMovieFrameHandlers();

        // Remove the Xml Loaders
        RemoveLoaders(new XmlAssetLoader[] { m_xmlAssetLoaderAwardSmoke});

        // ... and the Loader GameObjects.
        DestroyObjects(new GameObject[] { m_awardSmokePanel });
    }

    private void AttachAwardSmokeFrameHandler()
    {
        Debug.Log("Attaching Award Smoke Movie Frame Handler");
        if (m_awardSmokeLwf != null)
        {
            m_awardSmokeLwf.OnMovieFrame += OnAwardSmokeMovieFrame;
        }
    }

    private void AttachAwardPrizeFrameHandler()
    {
        Debug.Log("Attaching Award Prize Movie Frame Handler");
        if (m_awardPrizeLwf != null)
        {
            m_awardPrizeLwf.OnMovieFrame += OnAwardPrizeMovieFrame;
        }
    }

    /// <summary>
    /// Each detach checks its clip for null, so calling this when a clip never loaded or never
    /// played does nothing for that clip.
    /// </summary>
    private void DetachMovieFrameHandlers()
    {
        DetachAwardPrizeFrameHandler();
        DetachAwardSmokeFrameHandler();
    }
    private void DetachAwardPrizeFrameHandler()
    {
        Debug.Log("Removing Award Prize Movie Frame Handler");
        if (m_awardPrizeLwf != null)
        {
            m_awardPrizeLwf.OnMovieFrame -= OnAwardPrizeMovieFrame;
        }
    }

    private void DetachAwardSmokeFrameHandler()
    {
        Debug.Log("Removing Award Smoke Movie Frame Handler");
        if (m_awardSmokeLwf != null)
        {
            m_awardSmokeLwf.OnMovieFrame -= OnAwardSmokeMovieFrame;
        }
    }

    /// <summary>
    /// Ends the state for movie-clip prizes: with totalFrames 40 the condition holds from frame 39
    /// on, and the handler detaches itself so the flag is set only once.
    /// </summary>
    private void OnAwardPrizeMovieFrame(LWF.Movie movieClip)
    {
        // -1 to fix off by one because the award prize LWF has an empty last frame
        if (movieClip.currentFrame >= movieClip.totalFrames - 1)
        {
            Debug.Log("End of the Award movie clip.");
            DetachAwardPrizeFrameHandler();
            m_isReadyToMoveToNextState = true;
        }
    }

    private void PlayAwardSmokeAnimation()
    {
        Debug.Log("Playing award smoke animation");

        // The smoke panel was deactivated after loading; it is shown only while this clip plays.
        m_xmlAssetLoaderAwardSmoke.targetTransform.gameObject.SetActive(true);

        PlayClip(m_awardSmokeLwf, 0, -1, 0, false);

        AttachAwardSmokeFrameHandler();

    }

    private void PlayAwardPrizeAnimation()
    {
        Debug.Log("Playing award prize animation");

        PlayClip(m_awardPrizeLwf, 0, -1, 0, true);

        AttachAwardPrizeFrameHandler();
    }

    /// <summary>
    /// Drives the award sequence from the smoke movie's frames; each branch returns, so a frame
    /// triggers at most one action.
    /// </summary>
    private void OnAwardSmokeMovieFrame(LWF.Movie movieClip)
    {
        //Play cauldron fanfare on frame 70
        if (movieClip.currentFrame == 70)
        {
            Debug.Log("Playing cauldron fanfare sound");
            m_controller.PlaySound("Sound/Cauldron/CauldronFanfare");
            return;
        }

        //Show award on frame 55
        if (movieClip.currentFrame == 55)
        {
            Debug.Log("Showing award");
            // The display prefab was hidden at the end of LoadAward, so frame 55 is where the
            // prize first appears.
            m_context.AwardDisplayControllerClone.gameObject.SetActive(true);
            m_context.AwardDisplayControllerClone.ShowPrizeGraphic();

            m_controller.StartCoroutine(PopInAwardPrefab());

            // Movie-clip prizes finish through their own frame handler, while still images finish
            // in PopInAwardPrefab after its wait.
            if (m_context.AwardDisplayControllerClone.IsMovieClip)
            {
                m_awardPrizeLwf = m_context.AwardDisplayControllerClone.LWFContainer.LWF;
                PlayAwardPrizeAnimation();
            }
            return;
        }

        //play cauldron award sound
        if (movieClip.currentFrame == 1)
        {
            Debug.Log("Playing cauldron award sound");
            m_controller.PlaySound("Sound/Cauldron/Award");
            return;
        }

        // -1 to fix off by one because the frame range is 0 to totalFrames - 1
        if (movieClip.currentFrame == movieClip.totalFrames - 1)
        {
            // With 120 frames this fires on frame 119; only the smoke panel is hidden, and the
            // prize stays on screen.
            Debug.Log("End of the Award Smoke movie clip.");
            DetachAwardSmokeFrameHandler();
            m_xmlAssetLoaderAwardSmoke.targetTransform.gameObject.SetActive(false);
            return;
        }
    }


    /// <summary>
    /// Passes a hold of 0 for movie clips and IMAGE_DISPLAY_WAIT_TIME for images, and sets
    /// m_isReadyToMoveToNextState for images only, after PopInPrefab's coroutine completes.
    /// </summary>
    public IEnumerator PopInAwardPrefab()
    {
        bool isMovieClip = m_context.AwardDisplayControllerClone.IsMovieClip;

        yield return m_controller.StartCoroutine(PopInPrefab(m_context.AwardDisplayControllerClone.transform, 1.0f, isMovieClip ? 0 : IMAGE_DISPLAY_WAIT_TIME, string.Empty));

        if (!isMovieClip)
        {
            m_isReadyToMoveToNextState = true;
        }
    }

    /// <summary>
    /// Started by Advance only when another award follows; its completion flag gates the hand-over
    /// to that AwardState.
    /// </summary>
    public IEnumerator PopOutAwardPrefab()
    {
        yield return m_controller.StartCoroutine(PopOutPrefab(m_context.AwardDisplayControllerClone.transform, 1.0f, float.NaN, string.Empty));
        m_isAwardRemoved = true;
    }

    public override bool IsLoaded()
    {
        // Both halves start in the constructor: the smoke tile load and the display prefab built
        // by LoadAward.
        return m_isLoadedAwardSmoke && m_context.AwardDisplayControllerClone.IsLoaded;
    }

    private void InitializeLoaders(CauldronXml.CauldronTile cauldronTileAwardSmoke)
    {
        Debug.Log("Initiliazing Smoke loader...");

        m_handleProgressDelegateAwardSmoke = new HandleProgressDelegate(this.HandleAssetProgressAwardSmoke);
        // One delegate serves as both the load and the fail callback, so completion is re-checked
        // after each asset either way.
        m_xmlAssetLoaderAwardSmoke = InitializeLoader(m_awardSmokePanel, cauldronTileAwardSmoke, m_handleProgressDelegateAwardSmoke, m_handleProgressDelegateAwardSmoke);
        // Adds this tile's assets to m_totalAssetCount before Load starts reporting progress.
        m_totalAssetCount += cauldronTileAwardSmoke.Assets.Count;

        m_xmlAssetLoaderAwardSmoke.Load(cauldronTileAwardSmoke);
    }

    private void HandleAssetProgressAwardSmoke(XmlAssetLoader.XmlAssetEventData e)
    {

        PrintDebugMessage("AwardState.AwardSmoke", m_xmlAssetLoaderAwardSmoke);

        // The body runs only once, because the listeners are removed as soon as the loader is
        // complete.
        if (IsLoaderComplete(m_xmlAssetLoaderAwardSmoke))
        {
            m_isLoadedAwardSmoke = true;
            Debug.Log("Award Smoke has completed loading");
            m_xmlAssetLoaderAwardSmoke.OnLoad.RemoveListener(this.HandleAssetProgressAwardSmoke);
            m_xmlAssetLoaderAwardSmoke.OnFail.RemoveListener(this.HandleAssetProgressAwardSmoke);

            m_awardSmokeLwf = GetMovieClipFromLoader(m_xmlAssetLoaderAwardSmoke);
            m_awardSmokeInstanceName = string.Format("{0}{1}", ROOT, m_awardSmokeLwf.lwf.name);
            Debug.LogFormat("Award Smoke instance name: {0}", m_awardSmokeInstanceName);

            // All assets are made visible inside the panel, then the panel itself is deactivated
            // until PlayAwardSmokeAnimation shows it.
            m_xmlAssetLoaderAwardSmoke.ShowAllAssets();
            m_xmlAssetLoaderAwardSmoke.targetTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The award list must hold at least one entry; on an empty list the index is -1 and the
    /// indexer throws ArgumentOutOfRangeException.
    /// </summary>
    private void LoadAward()
    {
        //only deal with the last award in the list for each tick so we can remove it from the awards list until we have no awards left
        ProductItem finalAward = awards[awards.Count - 1];

        // Set Label Variables 
        string awardTitleName = m_controller.GetAwardTitleName();
        string typeName = m_controller.GetAwardTypeName(finalAward);
        string productName = m_controller.GetProductName(finalAward);
        string productQuantity = finalAward.Quantity.ToString();

        Debug.LogFormat("Awarding {0}: {1}", m_controller.GetAwardTypeName(finalAward), finalAward.Id);

        m_prizeData = new CauldronAward.PrizeData();
        m_prizeData.Type = finalAward.Type;
        m_prizeData.id = finalAward.Id;
        m_prizeData.TitleLabel = awardTitleName;
        m_prizeData.TypeLabel = typeName;
        m_prizeData.NameLabel = productName;
        m_prizeData.QuantityLabel = productQuantity;
        m_prizeData.QuantityNum = finalAward.Quantity;

        // Set which LWF to load based on AWARD type enum
        // Each of the below should return either an LWF or an Image type
        // src/Customization-Game/Assets/Scripts/Services/StoreItemModel.cs
        int i = m_prizeData.Type;
        // Character, pet, death animation and taunt awards set LWFPath, and the other types set
        // Image; taunt and scroll replace the plain quantity label with GetQuantityText's form.
        switch (i)
        {
            case (int)AwardType.Character:

                m_prizeData.LWFPath = GlobalServiceLocator.CustomizationService.GetCharacterData(m_prizeData.id).TileFile;
               
                break;

            case (int)AwardType.Pet:

                m_prizeData.LWFPath = GlobalServiceLocator.CustomizationService.GetPetData(m_prizeData.id)
                    .PreviewFile;
                break;

            case (int)AwardType.DeathAnimation:
                // Get the preview LWF!
                m_prizeData.LWFPath = GlobalServiceLocator.CustomizationService.GetDeathAnimationData(m_prizeData.id, 0).PreviewFile;
                
                break;

            case (int)AwardType.Taunt:
                CommonItemData dataForTaunt= GlobalServiceLocator.ShopService.GetCommonData(CategoryType.Taunt, m_prizeData.id);
                m_prizeData.LWFPath = string.Format("{0}/{1}", dataForTaunt.LWFName, dataForTaunt.PreviewLWFAnimation);

                m_prizeData.QuantityLabel = GetQuantityText(m_prizeData);
               
                break;
            case (int)AwardType.Scroll:
                m_prizeData.Image = GlobalServiceLocator.CustomizationService.GetScrollData(m_prizeData.id).TileFile;

                m_prizeData.QuantityLabel = GetQuantityText(m_prizeData);

                break;
            case (int)AwardType.Background:
                m_prizeData.Image = GlobalServiceLocator.CustomizationService.GetBackgroundData(m_prizeData.id).PreviewFile;
                break;

            case (int)AwardType.House:
                m_prizeData.Image = GlobalServiceLocator.CustomizationService.GetHouseData(m_prizeData.id).PreviewFile;
                break;

            case (int)AwardType.LobbyIcon:
                m_prizeData.Image = GlobalServiceLocator.ShopService.GetCommonData(CategoryType.LobbyIcon, m_prizeData.id).Images[0];
                break;

            case (int)AwardType.Currency:
                // An id outside CurrencyType leaves Image unset and keeps the plain quantity label
                // set above.
                if (System.Enum.IsDefined(typeof(CurrencyType), (CurrencyType)m_prizeData.id))
                {
                    CurrencyType awardCurrency_ = (CurrencyType)m_prizeData.id;

                    // Any defined currency other than TownPoints uses the MP image.
                    m_prizeData.Image = awardCurrency_ == CurrencyType.TownPoints ? TP_IMAGE_PATH : MP_IMAGE_PATH;

                    //keep the currency totals updated
                    if (awardCurrency_ == CurrencyType.MeritPoints || awardCurrency_ == CurrencyType.TownPoints)
                    {
                        var currencyTotal = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[awardCurrency_];
                        var multiplier = GlobalServiceLocator.UserService.UserInfo.CurrencyMultiplier[awardCurrency_];
                        int amount = m_prizeData.QuantityNum;
                        string label = amount.ToString();
                        // For example, 100 merit points with multiplier 2 give the label "100
                        // (x2)"; town points never show the multiplier.
                        if (multiplier > 1.0f && awardCurrency_ == CurrencyType.MeritPoints)
                        {
                            label = label + string.Format(" (x{0})", multiplier);
                        }
                        m_prizeData.QuantityLabel = label;
                        m_controller.UpdateCurrencyTotal(awardCurrency_);
                    }
                }

                break;

            default:
                // Unknown types leave both LWFPath and Image unset, yet the award is still removed
                // and its display is still built.
                Debug.LogWarning("Unknown or unsupported award type");
                break;
        }

        //remove after awarding so the we can easily load the next one
        awards.RemoveAt(awards.Count - 1);

        // The new prefab replaces the context's previous display clone, which the next state reads
        // through m_context.
        m_context.AwardDisplayControllerClone = m_controller.CreatePrefab<CauldronAwardDisplayController>(m_controller.awardPanelPrefab, m_context.Background);
        // SetData runs while the object is active; the object is then hidden until smoke frame 55
        // shows it.
        m_context.AwardDisplayControllerClone.gameObject.SetActive(true);
        m_context.AwardDisplayControllerClone.SetData(m_prizeData);
        m_context.AwardDisplayControllerClone.gameObject.SetActive(false);
    }
}
