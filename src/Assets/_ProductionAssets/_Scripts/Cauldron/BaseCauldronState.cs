/*
 * Shared base for the cauldron screen's states, which the controller's state machine drives
 * through Enter, Advance, Interrupt and Exit. The constructor reads the current cauldron from the
 * cauldron service and works out the brew-day flags from its progress. Subclasses build balloon
 * panels through InitializeLoader, which routes each loader's activation events to
 * HandleXmlAssetActivation, so tile buttons reach the purchase, confirmation and collect handlers.
 * Helpers play witch, potion and dazzle animations by frame range, and pop panels in and out with
 * coroutines that subclasses start on the controller. Exit tears down the loader's assets and the
 * balloon panel held in the shared fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Monetization;

public class BaseCauldronState : IState {
	/// <summary>
	/// Interrupt compares the interrupt data's ToString() result against this exact, case-sensitive
	/// text, and a match always moves to ShutdownState.
	/// </summary>
	public static readonly string KILL_CAULDRON_TOKEN = "KillCauldron";

	protected CauldronViewController m_controller;
    protected CauldronStateContext m_context;
    protected Cauldron m_cauldron;
    protected StateMachine m_FSM;
    protected GameObject m_innerPanel;
    /// <summary>
    /// Subclasses create the next state ahead of time so it can start loading its assets before
    /// Advance hands it to the state machine.
    /// </summary>
    protected IState m_nextState;
    protected GameObject m_balloonPanel;
    /// <summary>
    /// The delegate is kept in a field so that the same instance is passed to both OnLoad and
    /// OnFail in InitializeLoader.
    /// </summary>
    protected HandleProgressDelegate m_handleProgressDelegateBalloon;
    /// <summary>
    /// This is the single loader a state owns. Exit passes it to RemoveLoaders, so a state that
    /// never assigns it simply cleans up a null.
    /// </summary>
    protected XmlAssetLoader m_loader;
    protected const string ROOT = "_root.";
    protected const string WITCH_MOVIE_INSTANCE = ROOT + "CauldronEmptyIdle";
    protected int m_day;
    /// <summary>
    /// Running sum of the asset counts of the tiles this state loads, added to as each tile's
    /// loader starts.
    /// </summary>
    protected int m_totalAssetCount;
    /// <summary>
    /// Subclasses set this once their loader reports every asset as loaded or failed, and their
    /// Advance returns null until then.
    /// </summary>
    protected bool m_isLoaded;
    protected bool m_isReadyToMoveToNextState;
	protected bool m_isNewCauldron;
    protected bool m_isLastDay;
    protected bool m_isReadyToCollect;
    protected bool m_isAnimFinished;
    /// <summary>
    /// Set by onPurchasePotionClick and read later by PurchasePotion, including after the one-frame
    /// wait in ShowAdWhenReady.
    /// </summary>
    protected string m_productId = string.Empty;

    /// <summary>
    /// Frame numbers on the witch movie's timeline. Each START/END pair bounds a clip passed to
    /// PlayWitchAnimation, and the sound entries mark frames where a frame handler can trigger
    /// audio. SUMMON_POTION_SUBSEQ_END and AWARD_FINISHED_START share frame 390, so a comparison
    /// against either one matches the same frame.
    /// </summary>
    protected enum WitchFrames {
        CAULDRON_EMPTY_IDLE_START       = 0,
        CAULDRON_EMPTY_IDLE_END         = 80,
        SUMMON_POTION_START             = 81,
        FINGERSNAP_SOUND                = 110, //Summoning Potion Animation
        FILL_CAULDRON_START             = 112,
        CAULDRON_FIRE_SOUND             = 115,
        CAULDRON_BUBBLING_START         = 190,
        SUMMON_POTION_END               = 208,
        STIRRING_START                  = 209,
        STIRRING_END                    = 308,
        SUMMON_POTION_SUBSEQ_START      = 309,
        SUBSEQ_FINGERSNAP_SOUND         = 338, //Summoning Potion Animation Subsequent Days
        SUMMON_POTION_SUBSEQ_END        = 390,
        AWARD_FINISHED_START            = 390,
        DRAIN_CAULDRON_START            = 391,
        DRAIN_CAULDRON_END              = 434
    }

    /// <summary>
    /// Frames of the potion movie that PlayPotionSoundsWhenReady compares against. Only the appear,
    /// open, pouring and close frames are matched there.
    /// </summary>
    protected enum PotionFrames {
        POTION_APPEAR           = 2,
        POTION_OPEN             = 25,
        POTION_POURING          = 45,
        POTION_CLOSE            = 67,
        SPINNING_COIN_SOUND     = 88
    }

    /// <summary>
    /// UPDATE_MP and DING_SOUND are both frame 88, so a single frame check covers both.
    /// </summary>
    protected enum DailyAwardFrames {
        SHOW_MP_BIG_DISPLAY     = 70,
        UPDATE_MP               = 88,
        DING_SOUND              = 88
    }

    protected enum CauldronAwardFrames {
        SMOKE_SOUND     = 1,
        SHOW_AWARD      = 55,
        FANFARE         = 70
    }

    /// <summary>
    /// Signature of the load and fail callbacks that InitializeLoader attaches to a loader.
    /// </summary>
    protected delegate void HandleProgressDelegate(XmlAssetLoader.XmlAssetEventData e);

    public BaseCauldronState(CauldronViewController controller, CauldronStateContext context) {

        // m_cauldron keeps the cauldron that was current at construction time.
        m_cauldron = GlobalServiceLocator.CauldronService.CurrentCauldron;
        m_controller = controller;
        m_context = context;
        m_FSM = m_controller.cauldronFSM;
        m_innerPanel = m_controller.innerPanel;
        // The day is Progress plus one. Progress 0 gives day 1 (new cauldron), Progress 6 gives
        // day 7 (last day), and Progress 7 or more gives day 8 or later, which marks it ready to
        // collect. These flags are set only here.
        m_day = m_cauldron.Progress + 1;
        m_isNewCauldron = m_day == 1;
        m_isLastDay = m_day == 7;
        m_isReadyToCollect = m_day > 7;
    }

    public virtual void Enter() {
        Reset();
    }

    /// <summary>
    /// Returning null keeps the state machine in this state; subclasses return a new state to move
    /// on.
    /// </summary>
    public virtual IState Advance(double time) {
        return null;
    }

    protected IState AdvanceToStateOnCooldownExpResponseReceived(bool resetCooldownFlag = false) {
        // Moves to WarmupState only when no cooldown time remains and the cauldron's update flag
        // is VALID; otherwise returns null. The flag is reset to DEFAULT so the next poll does not
        // trigger the switch again.
        if (GlobalServiceLocator.CauldronService.CooldownTimeRemaining <= 0 && m_cauldron.DataUpdatedByCooldownExpFlag == CauldronDataUpdatedCodes.VALID) {
            GlobalServiceLocator.CauldronService.CurrentCauldron.DataUpdatedByCooldownExpFlag = CauldronDataUpdatedCodes.DEFAULT;
            // This stops coroutines started on the controller, such as the outer pop-in and
            // pop-out sequences. Tweens started directly on a pop controller keep running.
            m_controller.StopAllCoroutines();
            IState nextState = new WarmupState(m_controller, m_context);
            Debug.LogFormat("Cauldron Cooldown Expired - advancing to {0}", GetStateName(nextState));
            if (resetCooldownFlag) {
                m_cauldron.DataUpdatedByCooldownExpFlag = CauldronDataUpdatedCodes.DEFAULT;
            }
            return nextState;
        }

        return null;
    }

    /// <summary>
    /// Interrupt data of any type is compared through ToString(). Anything other than the kill
    /// token returns null and leaves the current state running.
    /// </summary>
    public virtual IState Interrupt<T>(T interruptData) {
        if (interruptData.ToString() == KILL_CAULDRON_TOKEN) {
            return new ShutdownState(m_controller, m_context);
        }

        return null;
    }

    public virtual void Exit() {
        // Both helpers skip null, so a state that never built a loader or a panel exits without
        // error.
        RemoveLoaders(m_loader);
        DestroyObjects(m_balloonPanel);
    }

    public virtual bool IsLoaded() {
        return m_isLoaded;
    }

    protected void Reset () {
    }

	public virtual string GetStateName(IState state) {
		return state.GetType().Name;
	}
	
	/// <summary>
	/// Looks up a tile definition by id, and an empty id returns null. With a filter, the last
	/// definition having both that id and that filter wins, for example id "Balloon" with filter
	/// "Collect". Without a filter, the last definition with the id wins whatever its filter.
	/// </summary>
	protected CauldronXml.CauldronTile GetTile (string id, string filter = "") {
        if (id.Length < 1) { return null; }

        if (filter.Length > 0) { 
            return m_context.Tiles.CauldronTileDefinition.FindAll(a => a.Id == id).FindLast(a => a.Filter == filter).CauldronTile;
        }

        return m_context.Tiles.CauldronTileDefinition.FindLast(a => a.Id == id).CauldronTile;
    }

    protected SalemLWF GetMovieClipFromLoader (XmlAssetLoader loader) {
        // Passing true includes inactive children, so the movie is found even while the loader's
        // target is hidden.
        return loader.targetTransform.gameObject.GetComponentInChildren<SalemLWF>(true);
    }

    protected virtual void PlayOneShotAnimation(XmlAssetLoader loader) {
        // If the target is not active in the hierarchy, it is switched on before its assets are
        // shown and the movie plays once from frame 0.
        if (!loader.targetTransform.gameObject.activeInHierarchy) {
            loader.targetTransform.gameObject.SetActive(true);
        }
        
        loader.ShowAllAssets();
        SalemLWF movie = GetMovieClipFromLoader(loader);
        PlayClip(movie, 0, -1, 0, false);
    }

    /// <summary>
    /// Uses the same activation steps as PlayOneShotAnimation, but passes the given frame range and
    /// loop frame to PlayClip with looping on.
    /// </summary>
    protected virtual void PlayLoopingAnimation(XmlAssetLoader loader, int startFrame = 0, int endFrame = -1, int loopFrame = 0) {
        if (!loader.targetTransform.gameObject.activeInHierarchy) {
            loader.targetTransform.gameObject.SetActive(true);
        }
        
        loader.ShowAllAssets();
        SalemLWF movie = GetMovieClipFromLoader(loader);
        PlayClip(movie, startFrame, endFrame, loopFrame, true);
    }

    /// <summary>
    /// Always plays on the shared witch movie held in the context, switching its loader's target on
    /// first if needed.
    /// </summary>
    protected virtual void PlayWitchAnimation(int startFrame, int endFrame, int loopFrame, bool looping) {
        Debug.LogFormat("Playing Witch Animation: startFrame({0}) endFrame({1}) loopFrame({2}) looping({3})", startFrame, endFrame, loopFrame, looping);
        if (!m_context.XmlAssetLoaderWitch.targetTransform.gameObject.activeInHierarchy) {
            m_context.XmlAssetLoaderWitch.targetTransform.gameObject.SetActive(true);
        }
        PlayClip(m_context.WitchLwf, startFrame, endFrame, loopFrame, looping);
    }

    protected virtual void PlayWitchIdleAnimation() {
        // A new or completed cauldron shows the empty idle loop (frames 0 to 80). Any other day
        // shows the stirring loop, frames 209 to 308, with 209 as the loop frame.
        if (m_isNewCauldron || m_cauldron.IsComplete) {
            PlayWitchEmptyIdleAnimation();
        } else {
            Debug.Log("Playing Witch Idle animation subsequent day");
            PlayWitchAnimation((int)WitchFrames.STIRRING_START, (int)WitchFrames.STIRRING_END, (int)WitchFrames.STIRRING_START, true);
        }
    }

    protected virtual void PlayWitchEmptyIdleAnimation() {
        Debug.Log("Playing Witch Idle animation empty cauldron");
        PlayWitchAnimation((int)WitchFrames.CAULDRON_EMPTY_IDLE_START, (int)WitchFrames.CAULDRON_EMPTY_IDLE_END, (int)WitchFrames.CAULDRON_EMPTY_IDLE_START, true);
    }

    protected virtual void PlayWitchSummoningWhileStirringAnimation() {
        Debug.Log("Playing witch summoning while stirring animation");
        // Plays the later-day summoning clip, frames 309 to 390, once and without looping.
        PlayWitchAnimation((int)WitchFrames.SUMMON_POTION_SUBSEQ_START, (int)WitchFrames.SUMMON_POTION_SUBSEQ_END, 0, false);
    }

    protected void PlayDazzleAnimation() {
        Debug.Log("Playing wait dazzle animation");
        PlayLoopingAnimation(m_context.XmlAssetLoaderPresummonDazzle, 0, -1, 0);
       
        Debug.Log("Playing dazzle sound looping");
        // The sound is started as looping music on the effect channel, and StopDazzleAnimation
        // stops it by the same path.
        m_controller.PlayMusic("Sound/Cauldron/PotionAppear", true, AudioController.AudioChannel.Effect);
    }

    protected void StopDazzleAnimation() {
        Debug.Log("Stopping wait dazzle animation");
        HideAnimation(m_context.XmlAssetLoaderPresummonDazzle);

        Debug.Log("Stopping dazzle sound looping");
        m_controller.StopMusic("Sound/Cauldron/PotionAppear");
    }

    protected void PlayClip(SalemLWF lwf, int startFrame = 0, int endFrame = -1, int loopFrame = 0,
                            bool looping = false) {
        // A null movie is skipped without error, so callers need not check whether the witch or
        // loader movie exists.
        if (lwf != null) {
            Debug.LogFormat("Playing clip: {0} | startFrame({1}) endFrame({2}) loopFrame({3}) looping({4})", lwf.name, startFrame, endFrame, loopFrame, looping);
            lwf.Play(startFrame, endFrame, loopFrame, looping);
        }
    }

    /// <summary>
    /// Takes the movie passed to a frame handler and plays at most one sound per call. A cue fires
    /// only when playback lands exactly on its frame, so a skipped frame plays nothing.
    /// </summary>
    protected void PlayPotionSoundsWhenReady(LWF.Movie movieClip) {
        if (movieClip.currentFrame == (int)PotionFrames.POTION_APPEAR) {
            Debug.Log("Playing potion appearing sound");
            m_controller.PlaySound("Sound/Cauldron/PotionAppear");
        } else if (movieClip.currentFrame == (int)PotionFrames.POTION_OPEN) {
            Debug.Log("Playing potion opening sound");
            m_controller.PlaySound("Sound/Cauldron/PotionOpen");
        } else if (movieClip.currentFrame == (int)PotionFrames.POTION_POURING) {
            Debug.Log("Playing potion pouring sound");
            m_controller.PlaySound("Sound/Cauldron/PotionPouring");
        } else if (movieClip.currentFrame == (int)PotionFrames.POTION_CLOSE) {
            Debug.Log("Playing potion closing sound");
            m_controller.PlaySound("Sound/Cauldron/PotionClose");
        }
    }

    protected void PlayCauldronBubblingSound() {
        Debug.Log("Playing cauldron bubbling sound");
        // Started as looping music, so the bubbling continues until a state stops this path, as
        // ComeBackAllDoneState does while draining.
        m_controller.PlayMusic("Sound/Cauldron/CauldronBubbling", true, AudioController.AudioChannel.Effect);
    }

    protected virtual void HideAnimation(XmlAssetLoader loader) {
        // Hides the animation by deactivating the target object; the Play helpers switch it back
        // on.
        loader.targetTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks up the panel by name among the direct children of the loader's own object; if it is
    /// missing, the coroutine ends at once and plays no sound. A pop controller is added on first
    /// use and reused after that. delayTimeAtEnd defaults to NaN, meaning no trailing delay, while
    /// any real value, even 0, adds a TweenDelay.
    /// </summary>
    public IEnumerator PopInPanel(XmlAssetLoader loader, string panelName, float lerpTime = 0.2f, float delayTimeAtEnd = float.NaN, string sound = "") {
        Transform panel = loader.gameObject.transform.Find(panelName);
        if (panel != null) {
            CauldronBalloonPopController popController;
            if (panel.gameObject.GetComponent<CauldronBalloonPopController>() == null) {
                popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();
            } else {
                popController = panel.gameObject.GetComponent<CauldronBalloonPopController>();
            }

            loader.ShowAllAssets();

            if (sound.Length > 0) {
                Debug.LogFormat("Playing sound {0}", sound);
                m_controller.PlaySound(sound);
            }

            // The tween runs on the pop controller itself, not on m_controller, so stopping the
            // controller's coroutines does not stop it.
            yield return popController.StartCoroutine(popController.TweenIn(panelName, lerpTime));

            if (!float.IsNaN(delayTimeAtEnd)) {
                yield return m_controller.StartCoroutine(popController.TweenDelay(delayTimeAtEnd));
            }
        }
    }

    /// <summary>
    /// Unlike PopInPanel, this never adds a pop controller. A panel that was never popped in still
    /// plays the sound but does not tween.
    /// </summary>
    public IEnumerator PopOutPanel(XmlAssetLoader loader, string panelName, float lerpTime = 0.3f, float delayTimeAtEnd = float.NaN, string sound = "") {
        Transform panel = loader.gameObject.transform.Find(panelName);
        if (panel != null) {
            if (sound.Length > 0) {
                Debug.LogFormat("Playing sound {0}", sound);
                m_controller.PlaySound(sound);
            }

            CauldronBalloonPopController popController = panel.gameObject.GetComponent<CauldronBalloonPopController>();
            if (popController != null) {
                // This tween runs on m_controller, so the controller's StopAllCoroutines can cut
                // it short.
                yield return m_controller.StartCoroutine(popController.TweenOut(panelName, lerpTime));

                if (!float.IsNaN(delayTimeAtEnd)) {
                    yield return m_controller.StartCoroutine(popController.TweenDelay(delayTimeAtEnd));
                }
            }
        }
    }

    /// <summary>
    /// Waits the given number of seconds through the panel's pop controller, adding one if it is
    /// missing. A missing panel means no wait at all.
    /// </summary>
    public IEnumerator Delay(XmlAssetLoader loader, string panelName, float delay = 0.3f) {
        Transform panel = loader.gameObject.transform.Find(panelName);
        if (panel != null) {
            CauldronBalloonPopController popController;
            if (panel.gameObject.GetComponent<CauldronBalloonPopController>() == null) {
                popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();
            } else {
                popController = panel.gameObject.GetComponent<CauldronBalloonPopController>();
            }

            if (popController != null) {
                yield return m_controller.StartCoroutine(popController.TweenDelay(delay));
            }
        }
    }

    /// <summary>
    /// Follows the same flow as PopInPanel, but for a transform supplied directly. It activates the
    /// object instead of showing loader assets, and passes the transform's own name to TweenIn.
    /// </summary>
    public IEnumerator PopInPrefab(Transform panel, float lerpTime = 0.2f, float delayTimeAtEnd = float.NaN, string sound = "") {
        if (panel != null) {
            CauldronBalloonPopController popController;
            if (panel.gameObject.GetComponent<CauldronBalloonPopController>() == null) {
                popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();
            } else {
                popController = panel.gameObject.GetComponent<CauldronBalloonPopController>();
            }

            panel.gameObject.SetActive(true);

            if (sound.Length > 0) {
                Debug.LogFormat("Playing sound {0}", sound);
                m_controller.PlaySound(sound);
            }

            yield return popController.StartCoroutine(popController.TweenIn(panel.name, lerpTime));

            if (!float.IsNaN(delayTimeAtEnd)) {
                yield return m_controller.StartCoroutine(popController.TweenDelay(delayTimeAtEnd));
            }
        }
    }

    /// <summary>
    /// Mirrors PopOutPanel for a transform supplied directly. A null transform, or one without a
    /// pop controller, gets no tween.
    /// </summary>
    public IEnumerator PopOutPrefab(Transform panel, float lerpTime = 0.2f, float delayTimeAtEnd = float.NaN, string sound = "") {
        if (panel != null) {
            if (sound.Length > 0) {
                Debug.LogFormat("Playing sound {0}", sound);
                m_controller.PlaySound(sound);
            }

            CauldronBalloonPopController popController = panel.gameObject.GetComponent<CauldronBalloonPopController>();
            if (popController != null) {
                yield return m_controller.StartCoroutine(popController.TweenOut(panel.name, lerpTime));

                if (!float.IsNaN(delayTimeAtEnd)) {
                    yield return m_controller.StartCoroutine(popController.TweenDelay(delayTimeAtEnd));
                }
            }
        }
    }

    /// <summary>
    /// Every loader built by InitializeLoader calls this when a tile asset is activated. The
    /// event's action picks the handler and its data string is passed through; unlisted actions
    /// only produce the log line.
    /// </summary>
    public void HandleXmlAssetActivation(XmlAssetLoader.XmlAssetEventData eventData) {
        string scriptId = eventData.assetEvent.action;
        string data = eventData.assetEvent.data;
        Debug.LogFormat("Cauldron : Handle event '{0}'", scriptId); 

        switch (scriptId) {
        case "PurchasePotion":
            onPurchasePotionClick(data);
            break;
        case "PurchasePotionConfirmation":
            onPurchasePotionConfirmationClick(data);
            break;
        case "PurchasePotionConfirmationCancel":
            onPurchasePotionConfirmationCancelClick(data);
            break;
        case "Collect":
            onCollectClick(data);
            break;
        }
    }

    /// <summary>
    /// Expects the product id, potion id and bucket id joined by commas; for example, "P1,5,B2"
    /// gives product "P1", potion "5" and bucket "B2". An empty string is rejected, and the product
    /// id is stored before the other parts are checked.
    /// </summary>
    public void onPurchasePotionClick(string eventData) {
        Debug.Log("onPurchasePotionClick eventData: " + eventData);

        if (eventData.Length < 1) {
            Debug.Log("Bad data in eventData passed to onPurchasePotionClick()");
            return;
        }

        string[] itemData = eventData.Split(',');

        m_productId = itemData[0];
        string potionId = itemData[1];
        string bucketId = itemData[2];

        if (potionId.Length < 1) {
            Debug.LogWarning("Bad PotionId in eventData passed to onPurchasePotionClick()");
            return;
        }
        if (bucketId.Length < 1) {
            Debug.LogWarning("Bad BucketId in eventData passed to onPurchasePotionClick()");
            return;
        }
        // For any potion id other than the half potion's, the id is parsed with Convert.ToInt32
        // and looked up in the current cauldron's Potions. When it is not in that list, the error
        // sound and an auto-closing warning are shown and nothing is bought.
        if (potionId != Convert.ToString((int)Item.Half_Potion) && !GlobalServiceLocator.CauldronService.CurrentCauldron.Potions.Contains(Convert.ToInt32(potionId))) {
            // Player already owns this potion
            m_controller.PlaySound("Sound/Common/Error");

            string message = m_controller.l10n("GUI_CAULDRON_ALREADY_OWNED");
            m_controller.ShowDialog(message, DialogDetails.IconType.WARNING, DialogDetails.Preset.OK).AutoClose();
            return;
        }

        m_controller.PlaySound("Sound/Common/ClickSound2");

        // This one product id skips the confirmation step. Premium or coven-owning users buy at
        // once, and everyone else goes through ShowAdWhenReady, which buys a frame later.
        if (m_productId == "12600200") {
            if (GlobalServiceLocator.UserService.IsPremiumUser() || GlobalServiceLocator.UserService.AccountFlags.OwnsCoven) {
                PurchasePotion();
            } else {
                m_controller.StartCoroutine(ShowAdWhenReady());
            }
            return;
        }

        // Restricted Steam accounts get the Steam link popup instead of a pending purchase.
        if (ApplicationController.ApplicationContext.IsSteamPlatform() && GlobalServiceLocator.UserService.AccountFlags.IsRestricted) {
            GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
            return;
        }

        // Stores the pending purchase on the current cauldron without buying anything. The
        // confirmation handler later buys with the product id it receives, and cancel overwrites
        // the product id with "Cancel".
        GlobalServiceLocator.CauldronService.CurrentCauldron.PurchaseConfirmationProductId = m_productId;
        GlobalServiceLocator.CauldronService.CurrentCauldron.PurchaseConfirmationPotionId = potionId;
        GlobalServiceLocator.CauldronService.CurrentCauldron.PurchaseConfirmationBucketId = bucketId;
    }

    /// <summary>
    /// Yields one frame, then buys with the product id held in m_productId.
    /// </summary>
    private IEnumerator ShowAdWhenReady() {
        yield return null;
        PurchasePotion();
    }

    private void AdFinished(ShowResult result) {
        if (result == ShowResult.Finished || result == ShowResult.Failed ||
                result == ShowResult.Skipped) {
            PurchasePotion();
        }
    }

    /// <summary>
    /// Sends the product id most recently stored by onPurchasePotionClick to the cauldron service.
    /// </summary>
    private void PurchasePotion() {
        GlobalServiceLocator.CauldronService.PurchasePotion(m_productId);
    }

    /// <summary>
    /// The data is the paid product id itself. The click sound plays before validation, so an empty
    /// or unknown id still clicks.
    /// </summary>
    public void onPurchasePotionConfirmationClick(string eventData) {
        m_controller.PlaySound("Sound/Common/ClickSound2");

        if (eventData.Length < 1) {
            Debug.LogError("Missing data in eventData passed to onPurchasePotionConfirmationClick()");
            return;
        }

        string productId = eventData;
        int potionId = -1;

        // find potion that corresponds to the purchased product
        foreach (Shop.CommonItemData item in GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Potion).Values) {
            if (item.PaidProductId == productId) {
                potionId = item.id;
                break;
            }
        }

        if (potionId == -1) {
            Debug.LogErrorFormat("Unable to find a matching potion in Shop for product ID: {0}", productId);
            return;
        }

        Shop.CommonItemData itemData = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Potion).GetValue(potionId, null);
        // Checks the price in town points for a quantity of one.
        if (GlobalServiceLocator.UserService.HasEnoughCurrencyForPurchase(itemData, CurrencyType.TownPoints, 1)) {
            GlobalServiceLocator.CauldronService.PurchasePotion(productId);
        } else {
            int curBalance = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[CurrencyType.TownPoints];
            // The shortfall is the paid price minus the current balance; for example, a price of
            // 120 with 45 town points gives 75, shown in yellow in place of %amount%.
            int ammountShort = itemData.PaidCurrency - curBalance;
            string ammountLack = string.Format("<color=yellow>{0}</color>", ammountShort);

            string message = m_controller.l10n("GUI_NOT_ENOUGH_TOWN_POINTS_EXT").Replace("%amount%", ammountLack);
            m_controller.ShowDialog(
                m_controller.l10n("GUI_NOT_ENOUGH_TOWN_POINTS"),
                message,
                DialogDetails.IconType.DEFAULT,
                DialogDetails.Preset.YES_NO
            ).AutoClose().OnButtonActivated += (button) => {
                // Only the YES button leads to the shop.
                if (button == DialogDetails.Button.YES) {
                    m_controller.NavigateToShop();
                }
            };
        }
    }

    public void onPurchasePotionConfirmationCancelClick(string eventData) {
        m_controller.PlaySound("Sound/Common/ClickSound2");
        // Marks the pending purchase as cancelled by replacing its product id with the literal
        // "Cancel"; the potion and bucket ids are left unchanged.
        GlobalServiceLocator.CauldronService.CurrentCauldron.PurchaseConfirmationProductId = "Cancel";
    }

    public void onCollectClick(string eventData) {
        m_controller.PlaySound("Sound/Common/ClickSound2");
        // Notifies the cauldron service that the brew is collected; the event data is not used.
        GlobalServiceLocator.CauldronService.CauldronComplete();
    }

    /// <summary>
    /// Every call adds a new XmlAssetLoader component to the context's background object. The
    /// target transform is go, scaled and placed for the tile by the controller. Fresh event
    /// objects are created, load and fail go to the given delegates, and activation always goes to
    /// HandleXmlAssetActivation.
    /// </summary>
    protected XmlAssetLoader InitializeLoader(GameObject go, CauldronXml.CauldronTile tile, HandleProgressDelegate onLoad, HandleProgressDelegate onFail) {
        var loaderNew = m_context.Background.gameObject.AddComponent<XmlAssetLoader>();
        loaderNew.referenceTransform = m_context.Background;
        RectTransform rectTrans = m_controller.ScaleAndPositionInParent(go, tile);
        loaderNew.targetTransform = rectTrans;
        loaderNew.OnLoad = new XmlAssetLoader.AssetEvent();
        loaderNew.OnFail = new XmlAssetLoader.AssetEvent();
        loaderNew.OnActivate = new XmlAssetLoader.AssetEvent();
        loaderNew.OnLoad.AddListener((e) => { onLoad(e); });
        loaderNew.OnFail.AddListener((e) => { onFail(e); });
        loaderNew.OnActivate.AddListener(HandleXmlAssetActivation);

        return loaderNew;
    }

    protected virtual bool IsLoaderComplete(XmlAssetLoader loader) {
        // Failed assets count as finished: for example, 3 loaded and 1 failed out of 4 counts as
        // complete, so a state can be marked loaded with some assets missing.
        return (loader.LoadedCount + loader.FailedCount == loader.TotalCount);
    }

    /// <summary>
    /// Cleans up in reverse order of the arguments, and CleanupLoader skips null entries.
    /// </summary>
    protected virtual void RemoveLoaders(params XmlAssetLoader[] loaders) {
        for (int i = loaders.Length-1; i >= 0; --i) {
            CleanupLoader(loaders[i]);
        }
    }

    protected virtual void CleanupLoader(XmlAssetLoader loader) {
        if (loader == null) { return; }

        // Stops the loader's coroutines, then destroys the assets it loaded; the loader component
        // itself stays on the background object.
        loader.StopAllCoroutines();
        loader.DestroyAllAssets();
    }

    /// <summary>
    /// Unity's Destroy removes each object at the end of the current frame, so it still exists for
    /// the rest of this frame. Null entries are skipped.
    /// </summary>
    protected virtual void DestroyObjects(params GameObject[] gos) {
        for (int i = gos.Length-1; i >= 0; --i)
        {
            if (gos[i] != null)
            {
                UnityEngine.Object.Destroy(gos[i]);
            }
        }
    }

    protected virtual void PrintDebugMessage(string loaderName, XmlAssetLoader loader) {
        Debug.LogFormat("{0} Loaded {1} of {2} assets ({3} Failed)", loaderName, loader.LoadedCount, loader.TotalCount, loader.FailedCount);
    }
}
