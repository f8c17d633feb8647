/*
 * Drives the cauldron screen while the witch has no specialization. It loads and shows a balloon
 * that offers specialization potions and reacts to the purchase-confirmation product id carried by
 * the cauldron model. Once the cauldron type changes, it plays the dazzle, summoning and
 * potion-pouring animations. Loader callbacks, coroutines and LWF movie-frame handlers run apart
 * from Advance and pass information to it only through the boolean fields, so Advance reads those
 * flags each tick and takes one branch of its if/else chain. Advance returns null until the
 * specialization balloon has loaded, and hands over to the next state only after that balloon has
 * popped out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LWF;

// Used for when the witch is not specialized
public class ComeBackNonSpecializedState : BaseCauldronState
{
    /// <summary>
    /// Root objects for the three panels. The specialization panel is built in the constructor, and
    /// the other two only when a potion is picked or bought, so those two can still be null when
    /// Exit destroys them.
    /// </summary>
    GameObject m_potionSpecializationBalloonPanel;
    GameObject m_potionPurchaseConfirmationPanel;
    GameObject m_potionPouringPanel;

    /// <summary>
    /// Each delegate is passed as both callbacks to InitializeLoader, and the matching handler
    /// later removes itself from the loader's OnLoad and OnFail.
    /// </summary>
    HandleProgressDelegate m_handleProgressDelegatePotionSpecializationBalloon;
    HandleProgressDelegate m_handleProgressDelegatePurchaseConfirmationBalloon;
    HandleProgressDelegate m_handleProgressDelegatePotionPouring;

    XmlAssetLoader m_xmlAssetLoaderPotionSpecializationBalloon;
    XmlAssetLoader m_xmlAssetLoaderPurchaseConfirmationBalloon;
    XmlAssetLoader m_xmlAssetLoaderPotionPouring;

    /// <summary>
    /// Set only when the pouring assets finish loading, so it stays null if no purchase happened;
    /// the pouring detach checks for that.
    /// </summary>
    SalemLWF m_potionPouringLwf;

    /// <summary>
    /// Flow flags written by coroutines and loader handlers and read by Advance. A displayed flag
    /// is raised before a pop-in starts and lowered only after a pop-out finishes. The purchased
    /// flag keeps the purchase branch from firing twice, and the ready-for-summoning flag waits for
    /// the pouring clip.
    /// </summary>
    bool m_isReadyToDisplaySpecializationBalloon;
    bool m_isPotionSpecializationBalloonDisplayed;
    bool m_isPurchaseConfirmationBalloonDisplayed;
    bool m_isSpecializationPotionPurchased;
    bool m_isReadyForSummoning;
    bool m_isInitializingNew;

    /// <summary>
    /// Starts loading the specialization balloon at once, so a previous state can wait on IsLoaded
    /// before switching here; isInitializingNew only decides whether Enter starts the idle
    /// animation and bubbling sound.
    /// </summary>
    public ComeBackNonSpecializedState(CauldronViewController controller, CauldronStateContext context, bool isInitializingNew = false) : base(controller, context)
    {
        Debug.Log(string.Format("Constructing ComeBackNonSpecializedState: Day ({0})  Cauldron ({1}): ", m_day, m_controller.GetCauldronName()));
        m_isInitializingNew = isInitializingNew;

        InitializeTilesAndPanels();

        m_isReadyToDisplaySpecializationBalloon = true;
    }

    public override void Enter()
    {
        Debug.Log("Entered ComeBackNonSpecializedState");
        base.Enter();
        if (m_isInitializingNew)
        {
            PlayWitchIdleAnimation();
            PlayCauldronBubblingSound();
        }
    }

    public override IState Advance(double time)
    {
        // Can't do anything if not finished loading.
        if (!IsLoaded())
        {
            return null;
        }

        // Display the panel if not on cooldown and potion specialization balloon is not already showing and not in the middle of any other state
        if (m_isReadyToMoveToNextState)
        {
            Debug.Log("ComeBackNonSpecializedState.Advance ReadyToMoveToNextState");

            // The next state is chosen once: a complete cauldron gives AwardState, Progress equal
            // to ProgressTarget gives CollectState, and anything else gives
            // ComeBackSpecializedState. For example, Progress 3 of 5 with IsComplete false gives
            // ComeBackSpecializedState.
            if (m_nextState == null)
            {
                if (m_cauldron.IsComplete == true)
                {
                    m_nextState = new AwardState(m_controller, m_context);
                }
                else if (m_cauldron.Progress == m_cauldron.ProgressTarget)
                {
                    m_nextState = new CollectState(m_controller, m_context);
                }
                else
                {
                    m_nextState = new ComeBackSpecializedState(m_controller, m_context);
                }

                // The pop-out only starts here; its flag clears when the coroutine ends, and the
                // return below waits for that.
                if (m_isPotionSpecializationBalloonDisplayed)
                {
                    m_controller.StartCoroutine(PopOutSpecializationBalloon());
                }
            }

            // Both conditions are needed: the next state must have its own assets loaded, and the
            // balloon must be fully gone, so the handoff does not cut the pop-out short.
            if (m_nextState.IsLoaded() && !m_isPotionSpecializationBalloonDisplayed)
            {
                return m_nextState;
            }
        }
        else if (m_cauldron.IsComplete == true)
        {
            Debug.Log("ComeBackNonSpecializedState.Advance CauldronIsComplete");
            // Only raises the flag; the next tick takes the branch above and picks AwardState.
            m_isReadyToMoveToNextState = true;
        }
        else if (m_isReadyToDisplaySpecializationBalloon && !m_isPotionSpecializationBalloonDisplayed)
        {
            Debug.Log("ComeBackNonSpecializedState.Advance PopInSpecializationBalloon");
            // PopInSpecializationBalloon sets the displayed flag before it yields, so the next
            // tick does not start a second pop-in.
            m_controller.StartCoroutine(PopInSpecializationBalloon());
        }
        else if (!m_isPurchaseConfirmationBalloonDisplayed && m_cauldron.PurchaseConfirmationProductId.Length > 0 && m_cauldron.PurchaseConfirmationProductId != "Cancel" && !m_isSpecializationPotionPurchased)
        {
            Debug.Log("ComeBackNonSpecializedState.Advance ReadyToLoadAndShowPurchaseConfirmationBalloon");
            // The flag is set before loading so later ticks skip this branch while the
            // confirmation tile loads. The swap between the two balloons happens in the
            // confirmation loader handler once loading completes. A product id of "Cancel" goes to
            // the next branch instead.
            m_isPurchaseConfirmationBalloonDisplayed = true;
            LoadAndShowPurchaseConfirmationBalloon();
        }
        else if (m_isPurchaseConfirmationBalloonDisplayed && m_cauldron.PurchaseConfirmationProductId.Length > 0 && m_cauldron.PurchaseConfirmationProductId == "Cancel")
        {
            Debug.Log("ComeBackNonSpecializedState.Advance CancelledPotionPurchase");
            Debug.Log("Cancelled potion purchase");

            // ResetPurchaseValues clears the product id and the displayed flag at once, so neither
            // purchase branch fires again while the cancel animation runs.
            ResetPurchaseValues();
            m_controller.StartCoroutine(PlayCancelTransitionAnimation());
        }
        else if (m_cauldron.CauldronType != CauldronType.NON_SPECIALIZED && !m_isSpecializationPotionPurchased)
        {
            Debug.Log("ComeBackNonSpecializedState.Advance DetectedPotionPurchase");
            // A changed CauldronType is how this state learns that the purchase went through; the
            // flag makes this branch run once.
            m_isSpecializationPotionPurchased = true;

            if (m_isNewCauldron)
            {
                m_isNewCauldron = false;
            }

            // The chain ends when the pouring clip reaches its last frame and sets
            // m_isReadyToMoveToNextState, which leads into the first branch.
            m_controller.StartCoroutine(PlaySpecializationPotionPurchasedAnimations());
        }
        else if (m_cauldron.Progress != m_cauldron.ProgressTarget)
        {
            // Wait for Cooldown Exp Response to be Received
            return AdvanceToStateOnCooldownExpResponseReceived(false);
        }

        return null;
    }

    public override void Exit()
    {
        Debug.Log("Exiting ComeBackNonSpecializedState");
        // Handlers are detached before the panels below are destroyed, so no frame callback runs
        // against them. Removing a handler that was never added leaves a C# delegate unchanged.
        DetachMovieFrameHandlers();
        RemoveLoaders(new XmlAssetLoader[] { m_xmlAssetLoaderPotionPouring, m_xmlAssetLoaderPotionSpecializationBalloon, m_xmlAssetLoaderPurchaseConfirmationBalloon });
        DestroyObjects(new GameObject[] { m_potionSpecializationBalloonPanel, m_potionPurchaseConfirmationPanel, m_potionPouringPanel });
    }

    void InitializeTilesAndPanels()
    {
        m_potionSpecializationBalloonPanel = new GameObject("PotionSpecializationBalloonPanel");
        m_potionSpecializationBalloonPanel.AddComponent<RectTransform>();

        CauldronXml.CauldronTile potionSpecializationBalloonTile;

        // On a collect day the balloon uses the last-day tile, otherwise the come-back-tomorrow
        // tile.
        if (m_isReadyToCollect)
        {
            potionSpecializationBalloonTile = GetTile("Balloon", "LastDayNonSpecializedBrew");
        }
        else
        {
            potionSpecializationBalloonTile = GetTile("Balloon", "ComeBackTomorrowNonSpecialized");
        }

        InitializeSpecializationBalloonLoader(potionSpecializationBalloonTile);
    }

    #region Attach and Detach Movie Frame Handlers
    /// <summary>
    /// Attached only after a purchase, and detached either by the handler itself at frame 390 or by
    /// Exit.
    /// </summary>
    void AttachWitchFrameHandler()
    {
        Debug.Log("Attaching Witch Movie Frame Handler");
        m_context.WitchLwf.OnMovieFrame += OnWitchMovieFrame;
    }

    void AttachPotionPouringHandler()
    {
        Debug.Log("Attaching Potion Pouring Movie Frame Handler");
        m_potionPouringLwf.OnMovieFrame += OnPotionPouringMovieFrame;
    }

    void DetachMovieFrameHandlers()
    {
        DetachWitchMovieFrameHandler();
        DetachPotionPouringMovieFrameHandler();
    }

    void DetachWitchMovieFrameHandler()
    {
        Debug.Log("Removing Witch Movie Frame Handler");
        m_context.WitchLwf.OnMovieFrame -= OnWitchMovieFrame;
    }

    void DetachPotionPouringMovieFrameHandler()
    {
        Debug.Log("Removing Potion Pouring Movie Frame Handler");
        if (m_potionPouringLwf != null)
        {
            m_potionPouringLwf.OnMovieFrame -= OnPotionPouringMovieFrame;
        }
    }
    #endregion

    #region Confirm and Specialization Animations
    /// <summary>
    /// Started by the confirmation loader handler. Yielding on each nested coroutine makes the
    /// specialization balloon finish popping out, with a 0.2 end delay, before the confirmation
    /// pops in.
    /// </summary>
    public IEnumerator PlayTransitionFromSpecializationToConfirmationAnimation()
    {
        Debug.LogFormat("Cauldron - player has selected potion {0} - showing purchase confirmation", m_cauldron.PurchaseConfirmationProductId);
        yield return m_controller.StartCoroutine(PopOutSpecializationBalloon(0.2f));
        yield return m_controller.StartCoroutine(PopInPurchaseConfirmationBalloon());
    }

    /// <summary>
    /// The confirmation panel is destroyed after its pop-out, so a later pick builds a fresh one
    /// from that product's tile; the specialization balloon then pops back in.
    /// </summary>
    public IEnumerator PlayCancelTransitionAnimation()
    {
        Debug.LogFormat("Cauldron - player has cancelled purchase confirmation: {0}", m_cauldron.PurchaseConfirmationProductId);
        yield return m_controller.StartCoroutine(PopOutPurchaseConfirmationBalloon(0.2f));
        DestroyPurchaseConfirmationBalloon();
        yield return m_controller.StartCoroutine(PopInSpecializationBalloon());
    }

    /// <summary>
    /// The dazzle and the witch frame handler start right after the confirmation pops out, while
    /// the pouring tile is still loading. Summoning waits on m_isReadyForSummoning, which the
    /// pouring loader handler sets.
    /// </summary>
    public IEnumerator PlaySpecializationPotionPurchasedAnimations()
    {
        Debug.Log("Cauldron has been specialized.");
        yield return m_controller.StartCoroutine(PopOutPurchaseConfirmationBalloon(float.NaN));
        PlayDazzleAnimation();
        LoadPotionAnimation();
        AttachWitchFrameHandler();
    }
    #endregion

    #region Summoning and Potion Pouring Animations
    /// <summary>
    /// Frame checks drive the sequence. At frame 308, once the pouring clip has loaded, summoning
    /// starts and the flag clears so it runs once. At 338 come the finger snap, the dazzle stop and
    /// the pouring start. At 390 the handler detaches itself and the witch returns to idle. These
    /// are equality checks, so they act only when the movie reports exactly that frame.
    /// </summary>
    void OnWitchMovieFrame(Movie movieClip)
    {
        if (m_isReadyForSummoning && movieClip.currentFrame == 308)
        {
            m_isReadyForSummoning = false;
            Debug.Log("Witch is ready for summoning");
            PlayWitchSummoningWhileStirringAnimation();
        }
        else if (movieClip.currentFrame == 338)
        {
            Debug.Log("Playing fingersnap sound");
            m_controller.PlaySound("Sound/Cauldron/FingerSnap");
            StopDazzleAnimation();
            PlayPotionPouringAnimation();
        }
        else if (movieClip.currentFrame == 390)
        {
            DetachWitchMovieFrameHandler();
            PlayWitchIdleAnimation();
        }
    }

    void PlayPotionPouringAnimation()
    {
        Debug.Log("Playing potion pouring animation");

        // The pouring assets are made visible here, at the snap, just before the clip plays.
        m_xmlAssetLoaderPotionPouring.targetTransform.gameObject.SetActive(true);
        m_xmlAssetLoaderPotionPouring.ShowAllAssets();
        PlayClip(m_potionPouringLwf);

        AttachPotionPouringHandler();
    }

    void OnPotionPouringMovieFrame(Movie movieClip)
    {
        PlayPotionSoundsWhenReady(movieClip);

        // The last frame counts from zero, so a 120-frame clip ends at frame 119. Reaching it
        // unblocks the first branch of Advance.
        if (movieClip.currentFrame == movieClip.totalFrames - 1)
        {
            Debug.Log("End of the Potion Pouring movie clip.");
            DetachPotionPouringMovieFrameHandler();
            m_isReadyToMoveToNextState = true;
        }
    }
    #endregion

    #region Initialize and Reset Confirmation or Specialization Panels/Tiles
    /// <summary>
    /// Called on cancel. It empties all three purchase ids on the cauldron, so the product id no
    /// longer matches either purchase branch in Advance.
    /// </summary>
    void ResetPurchaseValues()
    {
        m_isPurchaseConfirmationBalloonDisplayed = false;
        m_cauldron.PurchaseConfirmationProductId = "";
        m_cauldron.PurchaseConfirmationPotionId = "";
        m_cauldron.PurchaseConfirmationBucketId = "";
    }

    /// <summary>
    /// The flags are set before yielding, so Advance sees the balloon as shown for the whole
    /// pop-in.
    /// </summary>
    public IEnumerator PopInSpecializationBalloon()
    {
        m_isPotionSpecializationBalloonDisplayed = true;
        m_isReadyToDisplaySpecializationBalloon = false;
        yield return m_controller.StartCoroutine(PopInPanel(m_xmlAssetLoaderPotionSpecializationBalloon, "PotionSpecializationBalloonPanel"));
    }

    /// <summary>
    /// The displayed flag clears only after the pop-out finishes; Advance waits for that before
    /// returning the next state.
    /// </summary>
    public IEnumerator PopOutSpecializationBalloon(float delayTimeAtEnd = 0.0f)
    {
        m_isReadyToDisplaySpecializationBalloon = false;
        yield return m_controller.StartCoroutine(PopOutPanel(m_xmlAssetLoaderPotionSpecializationBalloon, "PotionSpecializationBalloonPanel", 0.3f, delayTimeAtEnd));
        m_isPotionSpecializationBalloonDisplayed = false;
    }

    public IEnumerator PopInPurchaseConfirmationBalloon()
    {
        m_isPurchaseConfirmationBalloonDisplayed = true;
        yield return m_controller.StartCoroutine(PopInPanel(m_xmlAssetLoaderPurchaseConfirmationBalloon, "PurchaseConfirmationBalloonPanel"));
    }

    /// <summary>
    /// The default end delay is float.NaN, which is also passed explicitly after a purchase; the
    /// cancel path passes 0.2 instead.
    /// </summary>
    public IEnumerator PopOutPurchaseConfirmationBalloon(float delayTimeAtEnd = float.NaN)
    {
        yield return m_controller.StartCoroutine(PopOutPanel(m_xmlAssetLoaderPurchaseConfirmationBalloon, "PurchaseConfirmationBalloonPanel", 0.3f, delayTimeAtEnd));
        m_isPurchaseConfirmationBalloonDisplayed = false;
    }

    void DestroyPurchaseConfirmationBalloon()
    {
        Debug.Log("Destroying Purchase Confirmation Balloon");
        UnityEngine.Object.Destroy(m_potionPurchaseConfirmationPanel);
        m_isPurchaseConfirmationBalloonDisplayed = false;
    }

    void InitializeSpecializationBalloonLoader(CauldronXml.CauldronTile tile)
    {
        m_handleProgressDelegatePotionSpecializationBalloon =
            new HandleProgressDelegate(HandleAssetProgressPotionSpecializationBalloon);

        m_xmlAssetLoaderPotionSpecializationBalloon = InitializeLoader(m_potionSpecializationBalloonPanel, tile, m_handleProgressDelegatePotionSpecializationBalloon, m_handleProgressDelegatePotionSpecializationBalloon);
        // Only this balloon's assets are added to m_totalAssetCount; the confirmation and pouring
        // loaders leave the count unchanged.
        m_totalAssetCount += tile.Assets.Count;
        m_xmlAssetLoaderPotionSpecializationBalloon.Load(tile);
    }

    void LoadAndShowPurchaseConfirmationBalloon()
    {
        // The confirmation tile is named by the chosen product id.
        CauldronXml.CauldronTile purchaseConfirmationTile = GetTile("PurchaseConfirmation", m_cauldron.PurchaseConfirmationProductId);

        m_potionPurchaseConfirmationPanel = new GameObject("PurchaseConfirmationBalloonPanel");
        m_potionPurchaseConfirmationPanel.AddComponent<RectTransform>();

        m_handleProgressDelegatePurchaseConfirmationBalloon =
            new HandleProgressDelegate(HandleAssetProgressPurchaseConfirmationBalloon);

        m_xmlAssetLoaderPurchaseConfirmationBalloon = InitializeLoader(m_potionPurchaseConfirmationPanel, purchaseConfirmationTile, m_handleProgressDelegatePurchaseConfirmationBalloon,
            m_handleProgressDelegatePurchaseConfirmationBalloon);

        m_xmlAssetLoaderPurchaseConfirmationBalloon.Load(purchaseConfirmationTile);
    }

    void LoadPotionAnimation()
    {
        // The PaidPouring tile is named by the CauldronType enum member's name.
        string potionType = m_cauldron.CauldronType.ToString();
        CauldronXml.CauldronTile potionRefillTile = GetTile("PaidPouring", potionType);
        m_potionPouringPanel = new GameObject("PotionPouringPanel");
        m_potionPouringPanel.AddComponent<RectTransform>();
        m_handleProgressDelegatePotionPouring = new HandleProgressDelegate(HandleAssetProgressPotionPouring);
        m_xmlAssetLoaderPotionPouring = InitializeLoader(m_potionPouringPanel, potionRefillTile, m_handleProgressDelegatePotionPouring, m_handleProgressDelegatePotionPouring);
        m_xmlAssetLoaderPotionPouring.Load(potionRefillTile);
    }
    #endregion

    #region Handlers
    /// <summary>
    /// Runs for every load or fail event but acts only once the loader reports complete. It then
    /// sets m_isLoaded, which lets Advance proceed, and removes itself from both events so it acts
    /// once. Finally it fills {BREW_TYPE} with the cauldron name.
    /// </summary>
    void HandleAssetProgressPotionSpecializationBalloon(XmlAssetLoader.XmlAssetEventData e)
    {
        PrintDebugMessage("ComeBackNonSpecializedState.potionSpecializationBalloon", m_xmlAssetLoaderPotionSpecializationBalloon);
        if (IsLoaderComplete(m_xmlAssetLoaderPotionSpecializationBalloon))
        {
            m_isLoaded = true;
            m_xmlAssetLoaderPotionSpecializationBalloon.OnLoad.RemoveListener(HandleAssetProgressPotionSpecializationBalloon);
            m_xmlAssetLoaderPotionSpecializationBalloon.OnFail.RemoveListener(HandleAssetProgressPotionSpecializationBalloon);
            m_xmlAssetLoaderPotionSpecializationBalloon.UpdateTextToken("{BREW_TYPE}", m_controller.GetCauldronName());
        }
    }

    /// <summary>
    /// On completion it fills {NUM_DAYS} from DailyPotionsRemaining and {BREW_TYPE}, then starts
    /// the balloon swap. It leaves m_isLoaded alone, because Advance only requests this load after
    /// the state has loaded.
    /// </summary>
    void HandleAssetProgressPurchaseConfirmationBalloon(XmlAssetLoader.XmlAssetEventData e)
    {
        PrintDebugMessage("ComeBackNonSpecializedState.PortionPurchaseConfirmationBalloon", m_xmlAssetLoaderPurchaseConfirmationBalloon);
        if (IsLoaderComplete(m_xmlAssetLoaderPurchaseConfirmationBalloon))
        {
            m_xmlAssetLoaderPurchaseConfirmationBalloon.OnLoad.RemoveListener(HandleAssetProgressPurchaseConfirmationBalloon);
            m_xmlAssetLoaderPurchaseConfirmationBalloon.OnFail.RemoveListener(HandleAssetProgressPurchaseConfirmationBalloon);
            m_xmlAssetLoaderPurchaseConfirmationBalloon.UpdateTextToken("{NUM_DAYS}", "" + m_cauldron.DailyPotionsRemaining);
            m_xmlAssetLoaderPurchaseConfirmationBalloon.UpdateTextToken("{BREW_TYPE}", m_controller.GetCauldronName());
            m_controller.StartCoroutine(PlayTransitionFromSpecializationToConfirmationAnimation());
        }
    }

    /// <summary>
    /// Only caches the clip and raises m_isReadyForSummoning; playback waits for the witch clip to
    /// reach frame 308.
    /// </summary>
    void HandleAssetProgressPotionPouring(XmlAssetLoader.XmlAssetEventData e)
    {
        PrintDebugMessage("ComeBackNonSpecializedState.PotionPouring", m_xmlAssetLoaderPotionPouring);
        if (IsLoaderComplete(m_xmlAssetLoaderPotionPouring))
        {
            m_xmlAssetLoaderPotionPouring.OnLoad.RemoveListener(HandleAssetProgressPotionPouring);
            m_xmlAssetLoaderPotionPouring.OnFail.RemoveListener(HandleAssetProgressPotionPouring);
            m_potionPouringLwf = GetMovieClipFromLoader(m_xmlAssetLoaderPotionPouring);
            Debug.LogFormat("Potion {0} is loaded and ready to play.", m_potionPouringLwf.name);
            m_isReadyForSummoning = true;
        }
    }
    #endregion
}
