/*
 * Runs the cauldron screen's load-then-play cycle. On enable, once services are ready, it
 * subscribes to currency and cauldron status events, requests the status and starts the music; the
 * first non-null status loads the background tile into innerPanel. When every background asset has
 * loaded or failed, the Witch and PresummonDazzle tiles are loaded under that background by two
 * more loaders. Update polls until both finish, then starts the state machine at WarmupState with
 * a copy of the shared context and advances it every frame. On disable everything is torn down and
 * reset so the next enable starts over.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;



public class CauldronViewController : HomeViewController
{
	/// <summary>
	/// Signature for the per-loader progress callbacks given to InitializeLoader for both load and
	/// fail.
	/// </summary>
	protected delegate void HandleProgressDelegate(XmlAssetLoader.XmlAssetEventData e);

	public PreloadBar preloadBar;

	public GameObject innerPanel;

	// AwardDisplayController prefab
	public CauldronAwardDisplayController awardPanelPrefab;

	public HomeScenePopupController popupsController;
	public BaseHomeSceneController homeSceneController;

	public StateMachine cauldronFSM;

	/// <summary>
	/// Filled step by step during loading; StartStateMachine passes this struct by value, so
	/// WarmupState sees only what was set before both loaders finished.
	/// </summary>
	protected CauldronStateContext context;

	// Divide progress for each loader
	protected HandleProgressDelegate m_handleProgressWitch;
	protected HandleProgressDelegate m_handleProgressPresummonDazzle;

	protected XmlAssetLoader m_xmlAssetLoaderBackground;
	protected XmlAssetLoader m_xmlAssetLoaderWitch;
	protected XmlAssetLoader m_xmlAssetLoaderPresummonDazzle;

	const string MUSIC_FILENAME = "Sound/Cauldron/CauldronMusic";
	const string BUBBLING_SOUND = "Sound/Cauldron/CauldronBubbling";

	/// <summary>
	/// Sum of the witch and dazzle asset counts; it is added to, so CleanupCauldron must zero it
	/// before the next load.
	/// </summary>
	int m_totalAssetCount = 0;
    bool m_isLoadedWitch = false;
    bool m_isLoadedPresummonDazzle = false;
    bool m_isStateMachineStarted = false;

	public override void SetActive(bool show)
	{
		Debug.LogFormat("Setting CauldronViewController active to: {0}", show);
		base.SetActive(show);
	}

	IEnumerator Start () {
	  Debug.Log("Starting CauldronViewController");
	  yield return new WaitForServiceInitialization();
	  PreloadCauldronSounds();
	}

	/// <summary>
	/// Nothing starts here while services are not ready, and Start only preloads sounds, so the
	/// cauldron starts on an enable that happens after initialization.
	/// </summary>
	void OnEnable()
	{
	  if(GlobalServiceLocator.IsReady)
	  {
		Debug.Log("Enabling CauldronViewController.");
		RestartCauldron();
	  }
	}

	void OnDisable()
	{
		Debug.Log("Disabling CauldronViewController.");
		CleanupCauldron();
	}

	void OnDestroy()
	{
		Debug.Log("Destroying CauldronViewController.");
        RemoveListeners();
	}

	void PreloadCauldronSounds()
	{
		string[] preload = {
			MUSIC_FILENAME,
			BUBBLING_SOUND
		};

		PreloadSounds(preload);
	}

	private void RestartCauldron()
	{
		Debug.Log("Starting Cauldron. Requesting Cauldron Status.");

		context = new CauldronStateContext();

        // Removing before adding keeps repeated enables from attaching the handlers twice;
        // removing an absent handler does nothing.
        GlobalServiceLocator.UserService.OnCurrencyUpdated -= HandleOnCurrencyUpdated;
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleCauldronDataInitialized;

		GlobalServiceLocator.UserService.OnCurrencyUpdated += HandleOnCurrencyUpdated;
		GlobalServiceLocator.CauldronService.OnCauldronStatus += HandleCauldronDataInitialized;
		GlobalServiceLocator.CauldronService.RequestCauldronStatus(false);

		StopMusic();
		PlayMusic(MUSIC_FILENAME, true, AudioController.AudioChannel.Music);
	}

	private void CleanupCauldron()
	{
		Debug.Log("Cleaning up Cauldron.");

		StopMusic();

		if(cauldronFSM != null)
		{
			// Tells the running state to end before the machine reference is dropped below.
			cauldronFSM.SendInterrupt(BaseCauldronState.KILL_CAULDRON_TOKEN);
		}

        RemoveListeners();
		if (preloadBar != null)
		{
			preloadBar.gameObject.SetActive(false);
		}

		StopAllCoroutines();
		Destroy(m_xmlAssetLoaderWitch);
		Destroy(m_xmlAssetLoaderPresummonDazzle);
		Destroy(m_xmlAssetLoaderBackground);

		cauldronFSM = null;

        // Walks backwards over innerPanel's children, destroying the loaded background and the
        // Witch and PresummonDazzle objects parented under it.
        for (int i = innerPanel.transform.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(innerPanel.transform.GetChild(i).gameObject);
        }

	    // Resetting the flags makes Update poll again and the counts start from zero on the next
	    // load.
	    m_totalAssetCount = 0;
	    m_isStateMachineStarted = false;
	    m_isLoadedWitch = false;
	    m_isLoadedPresummonDazzle = false;
	}

    private void RemoveListeners()
    {
        GlobalServiceLocator.UserService.OnCurrencyUpdated -= HandleOnCurrencyUpdated;
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleCauldronDataInitialized;
        // HandleUpdateCauldronData is removed too, since HandleCauldronDataInitialized swaps
        // itself for it after the first status.
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleUpdateCauldronData;
    }

	private void StartStateMachineIfReady()
	{
		if (m_isLoadedWitch && m_isLoadedPresummonDazzle) {
			StartStateMachine();
		}
	}

	private void StartStateMachine()
	{
		// Turn off preload bar
		preloadBar.gameObject.SetActive(false);

		// An existing machine is kept; a new one is built only after CleanupCauldron has cleared
		// the field.
		if(cauldronFSM != null)
		{
			return;
		}
		// Start CauldronFSM
		cauldronFSM = new StateMachine();
		IState initialState = new WarmupState(this, context);
		cauldronFSM.Start(initialState);

		m_isStateMachineStarted = true;
	}

	/// <summary>
	/// Polls each frame until both loaders are done, then drives the machine one step per frame.
	/// </summary>
	private void Update () {
		if( !m_isStateMachineStarted ){
			StartStateMachineIfReady();
		}

		if(cauldronFSM != null)
			cauldronFSM.Advance();
	}

	public void HandleUpdateCauldronData(Cauldron cauldron)
	{
		Debug.Log("HandleUpdateCauldronData: " + cauldron.CauldronType);
		// Reads CurrentCauldron rather than the argument and only moves the flag from 1 to 2; any
		// other value is left alone.
		if(GlobalServiceLocator.CauldronService.CurrentCauldron.DataUpdatedByCooldownExpFlag == 1)
		{
			GlobalServiceLocator.CauldronService.CurrentCauldron.DataUpdatedByCooldownExpFlag = 2;
		}
	}

	private void HandleOnCurrencyUpdated(CurrencyType currencyType, int currencyAmount)
	{
		if(currencyType == CurrencyType.TownPoints)
		{
			UpdateCurrencyTotal(currencyType);
		}
	}

	private void HandleCauldronDataInitialized(Cauldron cauldron)
	{
		Debug.Log("Handling Cauldron data initialization.");
		// A null status leaves the subscription in place, so the handler keeps waiting for real
		// data.
		if(cauldron != null)
		{
			Debug.Log("Cauldron data received.");

			// After the first real status, later ones go to HandleUpdateCauldronData instead, so
			// the background loads only once per enable.
			GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleCauldronDataInitialized;
			GlobalServiceLocator.CauldronService.OnCauldronStatus += HandleUpdateCauldronData;

			// Load Background XML
			context.Tiles = GlobalServiceLocator.CauldronService.CauldronXml;
			CauldronXml.CauldronTile backgroundTile = context.Tiles.CauldronTileDefinition.FindLast(a => a.Id == "Background").CauldronTile;
			if(backgroundTile != null)
			{
				Debug.Log("Loading Cauldron background.");
                if (preloadBar != null && preloadBar.gameObject != null)
                {
                    preloadBar.gameObject.SetActive(true);
                    preloadBar.SetProgress(0, 1, false);
                }

				// Background loader
				m_xmlAssetLoaderBackground = gameObject.AddComponent<XmlAssetLoader>();
				m_xmlAssetLoaderBackground.referenceTransform = GetComponent<RectTransform>();
				m_xmlAssetLoaderBackground.targetTransform = innerPanel.GetComponent<RectTransform>();

				m_xmlAssetLoaderBackground.OnLoad = new XmlAssetLoader.AssetEvent();
				m_xmlAssetLoaderBackground.OnFail = new XmlAssetLoader.AssetEvent();
				m_xmlAssetLoaderBackground.OnActivate = new XmlAssetLoader.AssetEvent();

				// Load and fail share one handler, so a failed asset still counts towards
				// finishing.
				m_xmlAssetLoaderBackground.OnLoad.AddListener(HandleOnLoad);
				m_xmlAssetLoaderBackground.OnFail.AddListener(HandleOnFail);
				m_xmlAssetLoaderBackground.OnActivate.AddListener(HandleXmlAssetActivation);

				m_xmlAssetLoaderBackground.Load(backgroundTile);
			}
			else
			{
				Debug.LogWarning("Cauldron tile background was null.");
			}
		}
		else
		{
			Debug.LogWarning("Cauldron data was null.");
		}
	}

	private XmlAssetLoader InitializeLoader(GameObject obj, CauldronXml.CauldronTile tile, HandleProgressDelegate onLoad, HandleProgressDelegate onFail)
	{
		// Requires context.Background, which is set once the background finishes; the loader lives
		// on the background object and targets obj after ScaleAndPositionInParent has parented and
		// scaled it.
		XmlAssetLoader loader = context.Background.gameObject.AddComponent<XmlAssetLoader>();
		loader.referenceTransform = context.Background;

		RectTransform panelRT = ScaleAndPositionInParent(obj, tile);

		loader.targetTransform = panelRT;

		loader.OnLoad = new XmlAssetLoader.AssetEvent();
		loader.OnFail = new XmlAssetLoader.AssetEvent();
		loader.OnActivate = new XmlAssetLoader.AssetEvent();

		loader.OnLoad.AddListener(e => { onLoad(e); });
		loader.OnFail.AddListener(e => { onFail(e); });
		loader.OnActivate.AddListener(HandleXmlAssetActivation);

		return loader;
	}

	private void HandleOnLoad(XmlAssetLoader.XmlAssetEventData loadEventData)
	{
		HandleAssetProgress();
	}

	private void HandleOnFail(XmlAssetLoader.XmlAssetEventData loadEventData)
	{
		HandleAssetProgress();
	}

	private void HandleAssetProgress()
	{
		Debug.LogFormat("Loaded {0} of {1} assets ({2} Failed)", m_xmlAssetLoaderBackground.LoadedCount, m_xmlAssetLoaderBackground.TotalCount, m_xmlAssetLoaderBackground.FailedCount);

		// The bar shows only loaded assets; e.g. 10 total with 8 loaded and 2 failed shows 8 of 10
		// but still counts as complete below.
		preloadBar.SetProgress(m_xmlAssetLoaderBackground.LoadedCount, m_xmlAssetLoaderBackground.TotalCount, true);

		if(m_xmlAssetLoaderBackground.LoadedCount + m_xmlAssetLoaderBackground.FailedCount == m_xmlAssetLoaderBackground.TotalCount)
		{
			// removing listeners
			m_xmlAssetLoaderBackground.OnLoad.RemoveListener(HandleOnLoad);
			m_xmlAssetLoaderBackground.OnFail.RemoveListener(HandleOnFail);

            // reset the scale factor to 1 to make sure the element keeps pixci scaling
            m_xmlAssetLoaderBackground.ShowAllAssets();
			m_xmlAssetLoaderBackground.ScaleAndPositionElements(1f,false);
			// The background tile must produce a child named Background directly under innerPanel;
			// the witch and dazzle objects are parented to it.
			context.Background = innerPanel.transform.Find("Background").GetComponent<RectTransform>();

			// Load Witch XML
			CauldronXml.CauldronTile witchTile = context.Tiles.CauldronTileDefinition.FindAll(a => a.Id == "Witch").FindLast(a => a.Filter == "CauldronEmptyIdle").CauldronTile;

			// Load PreSummonDazzle XML
			CauldronXml.CauldronTile preSummonDazzleTile = context.Tiles.CauldronTileDefinition.FindLast(a => a.Id == "PreSummonDazzle").CauldronTile;

			context.Witch = new GameObject("Witch");
			context.Witch.AddComponent<RectTransform>();
			context.PresummonDazzle = new GameObject("PresummonDazzle");
			context.PresummonDazzle.AddComponent<RectTransform>();

			m_handleProgressWitch = HandleAssetProgressWitch;
			m_handleProgressPresummonDazzle = HandleAssetProgressPresummonDazzle;
		
			m_xmlAssetLoaderWitch 			= InitializeLoader(context.Witch, witchTile, m_handleProgressWitch, m_handleProgressWitch);
			m_xmlAssetLoaderPresummonDazzle	= InitializeLoader(context.PresummonDazzle, preSummonDazzleTile, m_handleProgressPresummonDazzle, m_handleProgressPresummonDazzle);

			// The bar restarts on the combined count, e.g. 12 witch and 3 dazzle assets give a bar
			// of 0 of 15.
			m_totalAssetCount += witchTile.Assets.Count;
			m_totalAssetCount += preSummonDazzleTile.Assets.Count;
			preloadBar.SetProgress(0, m_totalAssetCount, false);

			// Either loader may finish first; Update waits for both flags before starting the
			// machine.
			m_xmlAssetLoaderWitch.Load(witchTile);
			m_xmlAssetLoaderPresummonDazzle.Load(preSummonDazzleTile);
		}
	}

	private void HandleOnLoadWitch(XmlAssetLoader.XmlAssetEventData loadEventData)
	{
		HandleAssetProgressWitch(loadEventData);
	}

	private void HandleOnFailWitch(XmlAssetLoader.XmlAssetEventData loadEventData)
	{
		HandleAssetProgressWitch(loadEventData);
	}

	private void HandleOnLoadPresummonDazzle(XmlAssetLoader.XmlAssetEventData loadEventData)
	{
		HandleAssetProgressPresummonDazzle(loadEventData);
	}

	private void HandleOnFailPresummonDazzle(XmlAssetLoader.XmlAssetEventData loadEventData)
	{
		HandleAssetProgressPresummonDazzle(loadEventData);
	}

	private void HandleAssetProgressWitch(XmlAssetLoader.XmlAssetEventData e)
	{
		PrintDebugMessage("CauldronViewController.Witch", m_xmlAssetLoaderWitch);

		// Update loading bar
		UpdatePreloaderBar();

		// Done when loaded plus failed reaches the total, so failed assets do not block the start.
		if(m_xmlAssetLoaderWitch.LoadedCount + m_xmlAssetLoaderWitch.FailedCount == m_xmlAssetLoaderWitch.TotalCount)
		{
		    m_isLoadedWitch = true;

			// removing listeners
			m_xmlAssetLoaderWitch.OnLoad.RemoveListener(HandleOnLoadWitch);
			m_xmlAssetLoaderWitch.OnFail.RemoveListener(HandleOnFailWitch);

			// Set in the same callback as the flag, so the loader is in context before Update
			// copies context into WarmupState.
			context.XmlAssetLoaderWitch = m_xmlAssetLoaderWitch;

            m_xmlAssetLoaderWitch.ShowAllAssets();

			// Turn off witch art asset until ritual is casted
			m_xmlAssetLoaderWitch.targetTransform.gameObject.SetActive(false);
		}
	}

	public void HandleAssetProgressPresummonDazzle(XmlAssetLoader.XmlAssetEventData e)
	{
		PrintDebugMessage("CauldronViewController.PreSummonDazzle", m_xmlAssetLoaderPresummonDazzle);

		// Update loading bar
		UpdatePreloaderBar();

		if (m_xmlAssetLoaderPresummonDazzle.LoadedCount + m_xmlAssetLoaderPresummonDazzle.FailedCount == m_xmlAssetLoaderPresummonDazzle.TotalCount)
		{
		    // Same completion rule as the witch; the loader reaches context before
		    // StartStateMachine copies it.
		    m_isLoadedPresummonDazzle = true;

            // removing listeners
            m_xmlAssetLoaderPresummonDazzle.OnLoad.RemoveListener(HandleAssetProgressPresummonDazzle);
			m_xmlAssetLoaderPresummonDazzle.OnFail.RemoveListener(HandleAssetProgressPresummonDazzle);

			context.XmlAssetLoaderPresummonDazzle = m_xmlAssetLoaderPresummonDazzle;
		}
	}

	private int GetLoadProgress()
	{
		return m_xmlAssetLoaderWitch.FailedCount + m_xmlAssetLoaderWitch.LoadedCount + m_xmlAssetLoaderPresummonDazzle.FailedCount + m_xmlAssetLoaderPresummonDazzle.LoadedCount;
	}

	/// <summary>
	/// Handle XML Asset event such as button
	/// To add new events, you would add to this function and decide what action
	/// to take when that event is fired
	/// </summary>
	/// <param name="eventData"></param>
	public void HandleXmlAssetActivation(XmlAssetLoader.XmlAssetEventData eventData)
	{
		// Only the Help action does anything; other actions are logged and ignored.
		string eventName = eventData.assetEvent.action;
		
		Debug.LogFormat("Cauldron : Handle event '{0}'", eventName);

		switch(eventName)
		{
			case "Help": 
				onHelpClick();
				break;
			default:
				break;
		}
	}

	protected virtual void PrintDebugMessage(string loaderName, XmlAssetLoader loader)
	{
		Debug.LogFormat("{0} Loaded {1} of {2} assets ({3} Failed)", loaderName, loader.LoadedCount, loader.TotalCount, loader.FailedCount);
	}

	public RectTransform ScaleAndPositionInParent(GameObject go, CauldronXml.CauldronTile tile)
	{
		Transform goTransform = go.transform;

		// X and Y, when both present, are parsed with the invariant culture so a dot is always the
		// decimal sign; an unparsable string throws FormatException.
		if(tile.X != null && tile.Y != null)
		{
			goTransform.position = new Vector3(float.Parse(tile.X, CultureInfo.InvariantCulture), float.Parse(tile.Y, CultureInfo.InvariantCulture));
		}

		// Layer Ordering
		goTransform.SetParent(context.Background, false);

		// Scaling
		RectTransform goRectTransform = go.GetComponent<RectTransform>();

		float scaleX = tile.ScaleX != null ? float.Parse(tile.ScaleX, CultureInfo.InvariantCulture) : 1f;
		float scaleY = tile.ScaleY != null ? float.Parse(tile.ScaleY, CultureInfo.InvariantCulture) : 1f;

		// Dividing by the background's scale makes the tile's net scale match the XML, e.g. ScaleX
		// 2 under a background scaled 0.5 gives a local 4; a missing scale counts as 1.
		goRectTransform.localScale = new Vector3(scaleX / context.Background.localScale.x, scaleY / context.Background.localScale.y);

		// Move pivot to top left instead of center
		goRectTransform.anchorMin = goRectTransform.anchorMax = goRectTransform.pivot = new Vector2 (0f, 1f);
		// The position is multiplied by the new scale and Y is negated so positive XML Y runs
		// downward from the top-left pivot, e.g. X 100, Y 50 at scale 4 becomes (400, -200).
		goRectTransform.localPosition = new Vector3(goRectTransform.localPosition.x * goRectTransform.localScale.x, goRectTransform.localPosition.y * goRectTransform.localScale.y * -1);

		return goRectTransform;
	}

	public void AddPanelToBackground(GameObject go)
	{
		go.transform.SetParent( context.Background, false );
	}

	public int GetLastCurrencyAward(CurrencyType currencyType)
	{
		// Sums every award in the current cauldron that is currency of the given type, e.g. awards
		// of 50 and 25 give 75, none give 0.
		int currencyAmt = 0;
		List<ProductItem> awards = GlobalServiceLocator.CauldronService.CurrentCauldron.Awards;

		foreach(ProductItem award in awards)
		{
			if(award.Type == (int)(ProductItem.ItemType.Currency) && award.Id == (int)currencyType)
			{
				currencyAmt += award.Quantity;
			}
		}

		return currencyAmt;
	}

	public string GetAwardTitleName()
	{
		// The type is appended without a separator, unlike the GUI_BREW_NAME_ key built in
		// GetCauldronName.
		string titleName = "GUI_CAULDRON_TITLE" + GlobalServiceLocator.CauldronService.CurrentCauldron.CauldronType.ToString();

		Debug.Log("Award Title Requested: " + titleName);
		return l10n( titleName );
	}

	public string GetAwardTypeName( ProductItem award )
	{
		string typeName = "GUI_PRODUCT_TYPE_NAME_" + award.Type.ToString();

		Debug.Log("Award Type Requested: " + typeName);
		return l10n( typeName );
	}

    public string GetProductName(ProductItem award)
    {
        // For example, an award with Type 2 and Id 15 looks up ITEM_2_15.
        string id = string.Format("ITEM_{0}_{1}", award.Type, award.Id);

        Debug.Log("Award Product Name Requested: " + id);
        return l10n(id);
    }

    public string GetCauldronName()
    {
        string cauldronName = string.Format("GUI_BREW_NAME_{0}", GlobalServiceLocator.CauldronService.CurrentCauldron.CauldronType);

        return l10n(cauldronName);
    }

	public void UpdateCurrencyTotal(CurrencyType currencyType)
	{
		// Read into a float and converted with Convert.ToInt32, which rounds rather than
		// truncates.
		float currencyAmt = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[currencyType];
		
		// Listeners hear of the change when the last award included this currency, or whenever the
		// currency is TownPoints; other currencies with no award are not announced.
		if(GetLastCurrencyAward(currencyType) > 0) // Animate update
		{
			OnCurrencyChanged(currencyType, Convert.ToInt32(currencyAmt));
		}
		else // Instantaneous Update
		{
			if(currencyType == CurrencyType.TownPoints)
			{
				OnCurrencyChanged(currencyType, Convert.ToInt32(currencyAmt));
			}
		}
	}

	public System.Action<CurrencyType, int> OnCurrencyChanged = (a, b) => {};

	private void UpdatePreloaderBar()
	{
		int loadProgress = m_xmlAssetLoaderWitch.LoadedCount + m_xmlAssetLoaderWitch.FailedCount + m_xmlAssetLoaderPresummonDazzle.LoadedCount + m_xmlAssetLoaderPresummonDazzle.FailedCount;

		// Hides the bar once every asset of both loaders is loaded or failed, e.g. at 15 of 15.
		if(loadProgress == m_totalAssetCount)
		{
			preloadBar.gameObject.SetActive(false);
			return;
		}
	
		preloadBar.SetProgress(loadProgress, m_totalAssetCount, true);
	}

	public void onHelpClick()
	{
		popupsController.ShowCauldronHelpPopup();
	}

	public void NavigateToShop()
	{
		homeSceneController.ShowView(BaseHomeSceneController.View.Shop);
	}
}
