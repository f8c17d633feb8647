/*
 * Drives the cauldron's daily free potion sequence. The constructor creates four panels, starts an
 * XML asset loader for each, and shows a preload bar that the loader callbacks advance. Advance is
 * polled repeatedly and returns null until all four loaders report complete. It then pops in the
 * balloon once and waits until cauldron progress reaches the current day before starting the
 * claim. The claim is a chain driven by movie frame callbacks: balloon pop-out and dazzle, then
 * witch summoning, then potion pouring, and, except on the last day, the spinning coin and merit
 * point label. Whichever step finishes last sets m_isReadyToMoveToNextState, after which Advance
 * picks the next state and returns it once that state has loaded too.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using System;

public class DailyFreePotionState : BaseCauldronState
{
	//
	// Injected/Sub-State Members
	//
	private PreloadBar preloadBar;

	//
	// Private Variables
	//

	// Game Objects
	private GameObject m_dailyFreePotionBalloonPanel;
	private GameObject m_potionPouringPanel;
	private GameObject m_dailySpinningCoinPanel;
	private GameObject m_mpAwardPanel;

	// Delegates
	HandleProgressDelegate m_handleProgressDelegateDailyFreePotionBalloon;
	HandleProgressDelegate m_handleProgressDelegatePotionPouring;
	HandleProgressDelegate m_handleProgressDelegateSpinningCoin;
	HandleProgressDelegate m_handleProgressDelegateMPAward;

	// XML Asset Loaders
	private XmlAssetLoader m_xmlAssetLoaderDailyFreePotionBalloon;
	private XmlAssetLoader m_xmlAssetLoaderPotionPouring;
	private XmlAssetLoader m_xmlAssetLoaderSpinningCoin;
	private XmlAssetLoader m_xmlAssetLoaderMPAward;

	// LWF
	private SalemLWF m_potionPouringLwf;
	private SalemLWF m_spinningCoinLwf;

	// Flags
	private bool m_isLoadedDailyFreePotionBalloon;
	private bool m_isLoadedPotionPouring;
	private bool m_isLoadedSpinningCoin;
	private bool m_isLoadedMPAward;
	private bool m_isAllLoadsProcessed;
	/// <summary>
	/// Guards the claim branch in Advance, so the claim coroutine starts only once even though
	/// Advance keeps being polled.
	/// </summary>
	private bool m_isFreePotionClaimed;
	/// <summary>
	/// Set at the end of PlayClaimAnimations and cleared by the witch frame handler, so the
	/// summoning animation starts at most once per claim, on the first matching frame.
	/// </summary>
	private bool m_isReadyForSummoning;

	/// <summary>
	/// Built from ROOT plus the loaded movie's name once the pouring assets finish; here it is only
	/// logged.
	/// </summary>
	private string m_potionPouringInstanceName = "";
	private string m_spinningCoinInstanceName = "";

	/*****************************************************************************************************************************************/
	public DailyFreePotionState (CauldronViewController controller, CauldronStateContext context) : base(controller, context)
	{
		Debug.LogFormat("Constructing DailyFreePotionState: Day ({0})  Cauldron ({1}): ", m_day, m_controller.GetCauldronName());

		// Panels must exist before their loaders are initialized, because each loader is given its
		// panel.
		InitializeTilesAndPanels();
		PreloadCauldronSounds();
	}

	public override void Enter()
	{
		Debug.Log("Entered DailyFreePotionState");

		base.Enter();

		PlayWitchIdleAnimation();

		// Should never be needed, but a safety check in case something goes awry
		if (m_cauldron.Progress == 0 && m_cauldron.CauldronType != 1)
		{
			// Forcing type 1 here means Advance later chooses ComeBackNonSpecializedState as the
			// next state.
			m_cauldron.CauldronType = 1;
		}
	}

	public override IState Advance(double time)
    {
		// The time argument is unused; each poll does nothing until all four loaders have
		// completed.
		if (!IsLoaded())
		{
			return null;
		}

		if (m_isReadyToMoveToNextState)
		{
			// The next state is constructed once and kept, so later polls only wait on its own
			// loading; Advance keeps returning null until it reports loaded.
			if (m_nextState == null)
			{
				// Type 1 wins regardless of progress; after that, a full cauldron goes to
				// collection. For example, type 2 with Progress 5 and ProgressTarget 5 yields
				// CollectState, while Progress 4 yields ComeBackSpecializedState.
				if (m_cauldron.CauldronType == 1)
				{
					m_nextState = new ComeBackNonSpecializedState(m_controller, m_context, false);
				}
				else if (m_cauldron.Progress == m_cauldron.ProgressTarget)
				{
					m_nextState = new CollectState(m_controller, m_context, false);
				}
				else
				{
					m_nextState = new ComeBackSpecializedState(m_controller, m_context, false);
				}
			}

			if (m_nextState.IsLoaded())
			{
				return m_nextState;
			}
		}
		else if (!m_isAllLoadsProcessed)
		{
			// Runs on the first poll after loading completes; the flag keeps the balloon pop-in
			// from restarting.
			m_isAllLoadsProcessed = true;

			// A new cauldron starts bubbling later instead, from the witch frame handler at frame
			// 190, after the fire sound stops.
			if (!m_isNewCauldron)
			{
				PlayCauldronBubblingSound();
			}

			m_controller.StartCoroutine(PopInPanel(m_xmlAssetLoaderDailyFreePotionBalloon, "DailyFreePotionBalloonPanel", 0.2f));
		}
		else if (m_cauldron.Progress + 1 > m_day && !m_isFreePotionClaimed)
		{
			// Reached when Progress + 1 exceeds the day, that is, when Progress has caught up with
			// it. On day 3, Progress 2 gives 3 > 3, which is false; Progress 3 gives 4 > 3, which
			// is true.
			Debug.Log("Daily free potion has been claimed.");
			m_isFreePotionClaimed = true;
			m_controller.StartCoroutine(PlayClaimAnimations());
		}

		return null;
	}

	public override void Exit()
	{
		Debug.Log("Exiting DailyFreePotionState");

		// Each detach is guarded only by a null check, and removing a handler that was never added
		// leaves a C# event unchanged, so exiting before the claim does not fail.
		DetachMovieFrameHandlers();
		RemoveLoaders(new XmlAssetLoader[]{m_xmlAssetLoaderDailyFreePotionBalloon, m_xmlAssetLoaderPotionPouring, m_xmlAssetLoaderSpinningCoin, m_xmlAssetLoaderMPAward});
		DestroyObjects(new GameObject[]{m_dailyFreePotionBalloonPanel, m_potionPouringPanel, m_dailySpinningCoinPanel, m_mpAwardPanel});
	}

	private void InitializeTilesAndPanels()
	{
		m_dailyFreePotionBalloonPanel = new GameObject("DailyFreePotionBalloonPanel");
		m_dailyFreePotionBalloonPanel.AddComponent(typeof(RectTransform));

		m_potionPouringPanel = new GameObject("PotionPouringPanel");
		m_potionPouringPanel.AddComponent(typeof(RectTransform));

		m_dailySpinningCoinPanel = new GameObject("DailySpinningCoinPanel");
		m_dailySpinningCoinPanel.AddComponent(typeof(RectTransform));

		m_mpAwardPanel = new GameObject("MPAwardPanel");
		m_mpAwardPanel.AddComponent(typeof(RectTransform));

		// Get relevant tiles
		CauldronXml.CauldronTile cauldronTileDailyFreePotionBalloon = GetTile("Balloon", "DailyFreePotion" + m_day.ToString());
		CauldronXml.CauldronTile cauldronTilePotionPouring = GetTile("Pouring", m_day.ToString());
		CauldronXml.CauldronTile cauldronTileMPAward = GetTile("MeritPointReward", "");
		CauldronXml.CauldronTile cauldronTileMPAwardLabel = GetTile("MPAwardLabel", "");

		// Initialize Loaders
		InitializeLoaders(cauldronTileDailyFreePotionBalloon, cauldronTilePotionPouring, cauldronTileMPAward, cauldronTileMPAwardLabel);

		// Destroy Previous Award
		if (m_context.AwardDisplayControllerClone != null)
		{
			Debug.Log("Found existing award from previous Cauldron. Destroying now.");
			DestroyObjects(new GameObject[]{m_context.AwardDisplayControllerClone.gameObject});	
		}
	}

	private void AttachWitchFrameHandler()
	{
		Debug.Log("Attaching Witch Movie Frame Handler");

		if (m_context.WitchLwf != null)
		{
			m_context.WitchLwf.OnMovieFrame += OnWitchMovieFrame;
		}
	}

	private void AttachPotionPouringHandler()
	{
		Debug.Log("Attaching Potion Pouring Movie Frame Handler");

		if (m_potionPouringLwf != null)
		{
			m_potionPouringLwf.OnMovieFrame += OnPotionPouringMovieFrame;
		}
	}

	private void AttachSpinningCoinHandler()
	{
		Debug.Log("Attaching Spinning Coin Movie Frame Handler");

		if (m_spinningCoinLwf != null)
		{
			m_spinningCoinLwf.OnMovieFrame += OnSpinningCoinMovieFrame;
		}
	}

	private void DetachMovieFrameHandlers()
	{
		DetachWitchMovieFrameHandler();
		DetachPotionPouringMovieFrameHandler();
		DetachSpinningCoinMovieFrameHandler();
	}

	private void DetachWitchMovieFrameHandler()
	{
		Debug.Log("Removing Witch Movie Frame Handler");

		if (m_context.WitchLwf != null)
		{
			m_context.WitchLwf.OnMovieFrame -= OnWitchMovieFrame;
		}
	}

	private void DetachPotionPouringMovieFrameHandler()
	{
		Debug.Log("Removing Potion Pouring Movie Frame Handler");

		if (m_potionPouringLwf != null)
		{
			m_potionPouringLwf.OnMovieFrame -= OnPotionPouringMovieFrame;
		}
	}

	private void DetachSpinningCoinMovieFrameHandler()
	{
		Debug.Log("Removing Spinning Coin Movie Frame Handler");

		if (m_spinningCoinLwf != null)
		{
			m_spinningCoinLwf.OnMovieFrame -= OnSpinningCoinMovieFrame;
		}
	}

	public IEnumerator PlayClaimAnimations()
	{
		// Waits for the balloon to pop out, with the purchase sound, before the dazzle starts and
		// the witch handler is attached.
		yield return m_controller.StartCoroutine(PopOutPanel(m_xmlAssetLoaderDailyFreePotionBalloon, "DailyFreePotionBalloonPanel", 0.3f, float.NaN, "Sound/Home/PurchaseSound"));
		PlayDazzleAnimation();
		AttachWitchFrameHandler();
		// Set after attaching; the witch handler ignores its summoning frame until this is true.
		m_isReadyForSummoning = true;
	}

	private void OnWitchMovieFrame(LWF.Movie movieClip)
	{
		// There are two frame scripts. A new cauldron summons at frame 80 and detaches at 308; an
		// existing one summons at 308 and detaches at 390, returning the witch to idle. The other
		// frames fire whether or not the flag is set, each time the witch clip passes them while
		// the handler is attached.
		if (m_isNewCauldron)
		{
			if (m_isReadyForSummoning && movieClip.currentFrame == 80)
			{
				m_isReadyForSummoning = false;

				Debug.Log("Witch is ready for summoning");
				PlayWitchSummoningFirstDayAnimation();
			}
			else if (movieClip.currentFrame == 110)
			{
				Debug.Log("Playing fingersnap sound");
				m_controller.PlaySound("Sound/Cauldron/FingerSnap");

				// The finger snap ends the dazzle and starts pouring, which hands control to the
				// pouring clip's own frame handler.
				StopDazzleAnimation();
				PlayPotionPouringAnimation();
			}
			else if (movieClip.currentFrame == 112)
			{
				Debug.Log("Playing cauldron filling sound");
				m_controller.PlaySound("Sound/Cauldron/PotionPouring");
			}
			else if (movieClip.currentFrame == 115)
			{
				Debug.Log("Playing cauldron fire cracking sound");
				// Fire is started through PlayMusic and runs until frame 190 stops it by the same
				// name.
				m_controller.PlayMusic("Sound/Cauldron/Fire", true, AudioController.AudioChannel.Effect);
			}
			else if (movieClip.currentFrame == 190)
			{
				m_controller.StopMusic("Sound/Cauldron/Fire");
				PlayCauldronBubblingSound();
			}
			else if (movieClip.currentFrame == 308)
			{
				DetachWitchMovieFrameHandler();
			}
		}
		else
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
	}

	private void OnPotionPouringMovieFrame(LWF.Movie movieClip)
	{
		// Runs on every frame of the pouring clip, before the checks below add the award cues.
		PlayPotionSoundsWhenReady(movieClip);

		if (movieClip.currentFrame == 88)
		{
			if (!m_isLastDay)
			{
				Debug.Log("Playing merit point award sound");
				m_controller.PlaySound("Sound/Cauldron/MeritPointAward");
			}
		}
		else if (movieClip.currentFrame == movieClip.totalFrames - 1)
		{
			// The end is detected at totalFrames - 1. On the last day the coin and award are
			// skipped, and the state is ready to leave as soon as pouring ends.
			Debug.Log("End of the Potion Pouring movie clip.");
			DetachPotionPouringMovieFrameHandler();

			if (!m_isLastDay)
			{
				PlaySpinningCoinAnimation();
			}
			else
			{
				m_isReadyToMoveToNextState = true;
			}
		}
	}

	private void OnSpinningCoinMovieFrame(LWF.Movie movieClip)
	{
		// The label appears at frame 70, before the ding at 88 calls UpdateCurrencyTotal for merit
		// points. The end of this clip does not advance the state, which waits on PopOutMPAward
		// instead.
		if (movieClip.currentFrame == 70)
		{
			PlayMPAwardAnimation();
		}
		else if (movieClip.currentFrame == 88)
		{
			Debug.Log("Playing ding sound");
			m_controller.PlaySound("Sound/Cauldron/Ding");
			m_controller.UpdateCurrencyTotal(CurrencyType.MeritPoints);
		}
		else if (movieClip.currentFrame == movieClip.totalFrames - 1)
		{
			Debug.Log("End of the Spinning Coin movie clip.");
			DetachSpinningCoinMovieFrameHandler();
		}
	}

	private void PlayMPAwardAnimation()
	{
		// Builds the "+amount label" text. For example, an award of 10 with a multiplier of 2
		// gives "+10 ", then the localized GUI_MP text, then " (x 2)"; a multiplier of 1 or less
		// adds no suffix.
		int awardAmount = m_controller.GetLastCurrencyAward(CurrencyType.MeritPoints);
		string awardPhrase = "+" + awardAmount + " " + m_controller.l10n("GUI_MP");

		float currencyMultiplier = GlobalServiceLocator.UserService.UserInfo.CurrencyMultiplier[CurrencyType.MeritPoints];
		if (currencyMultiplier > 1f)
		{
			// Convert.ToUInt32 rounds to the nearest whole number with ties to even, so both 1.5
			// and 2.5 show as x 2.
			string currencyMultiplierAsString = Convert.ToUInt32(currencyMultiplier).ToString();
			awardPhrase += " (x " + currencyMultiplierAsString + ")" ;
		}

		Debug.LogFormat("Displaying daily MP award label: {0}", awardPhrase);
		// The panel is activated first because GetComponentInChildren without includeInactive
		// skips inactive objects. If no label is found, the text is left as loaded but the pop
		// still runs.
		m_mpAwardPanel.SetActive(true);

		TextMeshProUGUI mpAwardLabelTMP = m_mpAwardPanel.GetComponentInChildren<TextMeshProUGUI>();
		if (mpAwardLabelTMP != null)
		{
			mpAwardLabelTMP.SetText(awardPhrase);
		}
		m_controller.StartCoroutine(PopInAndOutMPAward());
	}

	private void PlayWitchSummoningFirstDayAnimation()
	{
		Debug.Log("Playing witch summoning first day animation");
		PlayWitchAnimation(81, 308, 209, true);
	}

	private void PlayPotionPouringAnimation()
	{
		Debug.Log("Playing potion pouring animation");
		// Reactivates the object that was hidden when the pouring assets finished loading; the
		// frame handler is attached only after the clip is told to play.
		m_xmlAssetLoaderPotionPouring.targetTransform.gameObject.SetActive(true);
		PlayClip(m_potionPouringLwf, 0, -1, 0, false);
		AttachPotionPouringHandler();
	}

	private void PlaySpinningCoinAnimation()
	{
		Debug.Log("Playing spinning coin animation");
		m_xmlAssetLoaderSpinningCoin.targetTransform.gameObject.SetActive(true);
		PlayClip(m_spinningCoinLwf, 0, -1, 0, false);
		AttachSpinningCoinHandler();
	}

	private void PreloadCauldronSounds()
	{
		// Requested during construction, ahead of the claim sequence that plays these clips from
		// frame callbacks.
		string[] soundsToPreload = new string[]
		{
			"Sound/Cauldron/FingerSnap",
			"Sound/Cauldron/PotionAppear",
			"Sound/Cauldron/PotionOpen",
			"Sound/Cauldron/PotionPouring",
			"Sound/Cauldron/PotionClose",
			"Sound/Cauldron/MeritPointAward",
			"Sound/Cauldron/Ding",
			"Sound/Home/PurchaseSound"
		};
		m_controller.PreloadSounds(soundsToPreload);
	}

	public IEnumerator PopInAndOutMPAward()
	{
		// Runs the pop-in to completion before the pop-out, so the readiness flag in PopOutMPAward
		// is set only after both.
		yield return m_controller.StartCoroutine(PopInMPAward());
		yield return m_controller.StartCoroutine(PopOutMPAward());
	}

	public IEnumerator PopInMPAward()
	{
		Debug.Log("Popping in MP Award");
		yield return m_controller.StartCoroutine(PopInPanel(m_xmlAssetLoaderMPAward, "MPAwardPanel", 0.3f, 1.5f));
	}

	public IEnumerator PopOutMPAward()
	{
		Debug.Log("Popping out MP Award");
		yield return m_controller.StartCoroutine(PopOutPanel(m_xmlAssetLoaderMPAward, "MPAwardPanel", 0.2f));

		// Ends the sequence on days that are not the last; Advance picks up the flag on its next
		// poll.
		m_isReadyToMoveToNextState = true;
	}

	/*****************************************************************************************************************************************/
	public override bool IsLoaded()
	{
		// Requires all four flags; each flag is set only in its own loader's progress handler,
		// once that loader reports complete.
		return m_isLoadedDailyFreePotionBalloon && m_isLoadedPotionPouring && m_isLoadedSpinningCoin && m_isLoadedMPAward;
	}

	private void InitializeLoaders(CauldronXml.CauldronTile cauldronTileDailyFreePotionBalloon, CauldronXml.CauldronTile cauldronTilePotionPouring, CauldronXml.CauldronTile cauldronTileDailySpinningCoin, CauldronXml.CauldronTile cauldronTileMPAward)
	{
		// Initialize Delegates
		m_handleProgressDelegateDailyFreePotionBalloon = HandleAssetProgressDailyFreePotionBalloon;
		m_handleProgressDelegatePotionPouring = HandleAssetProgressPotionPouring;
		m_handleProgressDelegateSpinningCoin = HandleAssetProgressSpinningCoin;
		m_handleProgressDelegateMPAward = HandleAssetProgressMPAward;

		// Init Loaders
		m_xmlAssetLoaderDailyFreePotionBalloon = InitializeLoader(m_dailyFreePotionBalloonPanel, cauldronTileDailyFreePotionBalloon, m_handleProgressDelegateDailyFreePotionBalloon, m_handleProgressDelegateDailyFreePotionBalloon);
		m_xmlAssetLoaderPotionPouring = InitializeLoader(m_potionPouringPanel, cauldronTilePotionPouring, m_handleProgressDelegatePotionPouring, m_handleProgressDelegatePotionPouring);
		m_xmlAssetLoaderSpinningCoin = InitializeLoader(m_dailySpinningCoinPanel, cauldronTileDailySpinningCoin, m_handleProgressDelegateSpinningCoin, m_handleProgressDelegateSpinningCoin);
		m_xmlAssetLoaderMPAward = InitializeLoader(m_mpAwardPanel, cauldronTileMPAward, m_handleProgressDelegateMPAward, m_handleProgressDelegateMPAward);

		// Increment total count
		m_totalAssetCount += cauldronTileDailyFreePotionBalloon.Assets.Count;
		m_totalAssetCount += cauldronTilePotionPouring.Assets.Count;
		m_totalAssetCount += cauldronTileDailySpinningCoin.Assets.Count;
		m_totalAssetCount += cauldronTileMPAward.Assets.Count;

		// Initialize Preload Bar.
		preloadBar = m_controller.preloadBar;
		preloadBar.gameObject.SetActive(true);
		preloadBar.SetProgress(0f, m_totalAssetCount, false);

		// Load Loaders
		m_xmlAssetLoaderDailyFreePotionBalloon.Load(cauldronTileDailyFreePotionBalloon);
		m_xmlAssetLoaderPotionPouring.Load(cauldronTilePotionPouring);
		m_xmlAssetLoaderSpinningCoin.Load(cauldronTileDailySpinningCoin);
		m_xmlAssetLoaderMPAward.Load(cauldronTileMPAward);
	}

	private void HandleAssetProgressDailyFreePotionBalloon(XmlAssetLoader.XmlAssetEventData e)
	{
		// Every event moves the bar. The rest runs only once the loader reports complete, after
		// which both listeners are removed so no further events reach this handler.
		PrintDebugMessage("DailyFreePotionState.DailyFreePotionBalloon", m_xmlAssetLoaderDailyFreePotionBalloon);
		UpdatePreloaderBar();

		if (IsLoaderComplete(m_xmlAssetLoaderDailyFreePotionBalloon))
		{
			m_isLoadedDailyFreePotionBalloon = true;
			m_xmlAssetLoaderDailyFreePotionBalloon.OnLoad.RemoveListener(HandleAssetProgressDailyFreePotionBalloon);
			m_xmlAssetLoaderDailyFreePotionBalloon.OnFail.RemoveListener(HandleAssetProgressDailyFreePotionBalloon);
			// Tokens in the balloon text are filled only after loading, with the daily potions
			// remaining and the cauldron's name.
			m_xmlAssetLoaderDailyFreePotionBalloon.UpdateTextToken("{NUM_DAYS}", m_cauldron.DailyPotionsRemaining.ToString(), false);
			m_xmlAssetLoaderDailyFreePotionBalloon.UpdateTextToken("{BREW_TYPE}", m_controller.GetCauldronName(), false);
		}
	}

	private void HandleAssetProgressPotionPouring(XmlAssetLoader.XmlAssetEventData e)
	{
		PrintDebugMessage("DailyFreePotionState.PotionPouring", m_xmlAssetLoaderPotionPouring);
		UpdatePreloaderBar();

		if (IsLoaderComplete(m_xmlAssetLoaderPotionPouring))
		{
			m_isLoadedPotionPouring = true;
			m_xmlAssetLoaderPotionPouring.OnLoad.RemoveListener(HandleAssetProgressPotionPouring);
			m_xmlAssetLoaderPotionPouring.OnFail.RemoveListener(HandleAssetProgressPotionPouring);

			// Keeps the movie for later playback and for attaching the frame handler. The assets
			// are shown and the target then deactivated, so it stays hidden until
			// PlayPotionPouringAnimation turns it back on.
			m_potionPouringLwf = GetMovieClipFromLoader(m_xmlAssetLoaderPotionPouring);
			m_potionPouringInstanceName = string.Format("{0}{1}", ROOT, m_potionPouringLwf.lwf.name);
			Debug.LogFormat("Potion Pouring instance name: {0}", m_potionPouringInstanceName);

			m_xmlAssetLoaderPotionPouring.ShowAllAssets();
			m_xmlAssetLoaderPotionPouring.targetTransform.gameObject.SetActive(false);
		}
	}

	private void HandleAssetProgressSpinningCoin(XmlAssetLoader.XmlAssetEventData e)
	{
		PrintDebugMessage("DailyFreePotionState.DailySpinningCoin", m_xmlAssetLoaderSpinningCoin);
		UpdatePreloaderBar();

		if (IsLoaderComplete(m_xmlAssetLoaderSpinningCoin))
		{
			m_isLoadedSpinningCoin = true;
			m_xmlAssetLoaderSpinningCoin.OnLoad.RemoveListener(HandleAssetProgressSpinningCoin);
			m_xmlAssetLoaderSpinningCoin.OnFail.RemoveListener(HandleAssetProgressSpinningCoin);
			// As with pouring, the coin stays hidden until PlaySpinningCoinAnimation reactivates
			// its target.
			m_spinningCoinLwf = GetMovieClipFromLoader(m_xmlAssetLoaderSpinningCoin);

			m_spinningCoinInstanceName = string.Format("{0}{1}", ROOT, m_spinningCoinLwf.lwf.name);
			Debug.LogFormat("Spinning Coin instance name: {0}", m_spinningCoinInstanceName);

			m_xmlAssetLoaderSpinningCoin.ShowAllAssets();
			m_xmlAssetLoaderSpinningCoin.targetTransform.gameObject.SetActive(false);
		}
	}

	private void HandleAssetProgressMPAward(XmlAssetLoader.XmlAssetEventData e)
	{
		PrintDebugMessage("DailyFreePotionState.MPAwardLabel", m_xmlAssetLoaderMPAward);
		UpdatePreloaderBar();

		if (IsLoaderComplete(m_xmlAssetLoaderMPAward))
		{
			m_isLoadedMPAward = true;
			m_xmlAssetLoaderMPAward.OnLoad.RemoveListener(HandleAssetProgressMPAward);
			m_xmlAssetLoaderMPAward.OnFail.RemoveListener(HandleAssetProgressMPAward);
			// Hidden until the award is played from the spinning coin's frame handler.
			m_xmlAssetLoaderMPAward.ShowAllAssets();
			m_xmlAssetLoaderMPAward.targetTransform.gameObject.SetActive(false);
		}
	}

	private void UpdatePreloaderBar()
	{
		// Failed assets count as progress alongside loaded ones, so the bar closes even when some
		// assets fail. With a total of 14, nine events show 9 of 14, and the fourteenth hides the
		// bar.
		int currentProgress = m_xmlAssetLoaderDailyFreePotionBalloon.LoadedCount + m_xmlAssetLoaderDailyFreePotionBalloon.FailedCount +
							  m_xmlAssetLoaderPotionPouring.LoadedCount + m_xmlAssetLoaderPotionPouring.FailedCount +
							  m_xmlAssetLoaderSpinningCoin.LoadedCount + m_xmlAssetLoaderSpinningCoin.FailedCount +
							  m_xmlAssetLoaderMPAward.LoadedCount + m_xmlAssetLoaderMPAward.FailedCount;
		if (currentProgress == m_totalAssetCount)
		{
			preloadBar.gameObject.SetActive(false);
		}
		else
		{
			preloadBar.SetProgress(currentProgress, m_totalAssetCount, true);
		}
	}
}
