/*
 * Builds a paged carousel of live tiles for one definition id, keeping only tiles whose filter tag
 * matches the platform, the account flags and the active special events. InitializeTiles runs on
 * enable and again on each special-event or account-flag notification; it filters the service
 * data, rebuilds one pip toggle per tile and reselects currentPage. Turning a pip on calls
 * ShowLiveTile, which swaps in a new LiveTilesXmlLoader to render that tile and keeps the 1-based
 * currentPage in step. CycleLiveTiles advances pips on a timer until OnToggleClick,
 * HandleClickNextPage or HandleClickPreviousPage sets stopLooping. Actions raised by the rendered
 * tile open URLs, store pages, the premium popup or a purchase dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

using TMPro;

public class LiveTilesController : UIController
{
	[Header("Live Tiles")]
	public string LiveTileDefinitionId;

	public RectTransform LiveTileContainer;
	public TextMeshProUGUI TitleText;
	public LiveTilesXmlLoader LiveTilesXmlLoaderPrefab;

	public Image ExternalBackgroundImage;
	public SpriteAtlas imageAtlas;

	[Header("Paging")]
	public RectTransform PagingContainer;
	public RectTransform PipContainer;
	public ToggleCustomClick PipPrefab;
	public Button PipLeft;
	public Button PipRight;

	
	[Header("Purchase")]
	public PurchaseProductController purchasePrefab;
	
	/// <summary>
	/// Pip toggles in page order; pip i shows tile i, so pips_[currentPage - 1] is the selected
	/// one. Stays empty when there is at most one tile.
	/// </summary>
	private List<ToggleCustomClick> pips_ = new List<ToggleCustomClick>();
	/// <summary>
	/// 1-based number of the shown tile, set by ShowLiveTile to tileIndex + 1; it survives
	/// InitializeTiles rebuilds, which reselect it.
	/// </summary>
	private int currentPage = 1;
	private int totalPages;
	/// <summary>
	/// Fallback seconds per tile when a tile's Duration is 0.1 or less.
	/// </summary>
	private const float displayTimeSeconds = 12f;

	/// <summary>
	/// CycleLiveTiles checks this before and after its wait, so a pending cycle ends without
	/// advancing; InitializeTiles clears it again.
	/// </summary>
	private bool stopLooping;
	/// <summary>
	/// Latest link of the self-restarting CycleLiveTiles chain, so StartLooping can stop whichever
	/// pass is pending.
	/// </summary>
	private Coroutine loopCoroutine_;

	/// <summary>
	/// Renders the shown tile; destroyed and replaced on every ShowLiveTile.
	/// </summary>
	private LiveTilesXmlLoader loader_;
	/// <summary>
	/// Result of GetFilteredData: a new LiveTilesData holding at most the one matching definition.
	/// </summary>
	private LiveTilesData liveTilesData_;

	private Color TRANSPARENT = new Color(1f,1f,1f,0f);
	private Color OPAQUE = new Color(1f,1f,1f,1f);




	public IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
	}

	protected void OnEnable()
	{
		// Before services are ready nothing is built or subscribed; the handlers stay detached
		// until a later OnEnable.
		if (!GlobalServiceLocator.IsReady)
		{
			return;
		}

		InitializeTiles();

		// Detaching first stops a handler from being added twice when OnEnable runs again;
		// removing a handler that is not attached does nothing.
		RemoveListeners();
		GlobalServiceLocator.ApplicationService.OnActiveSpecialEvents += HandleOnActiveSpecialEvents;
		GlobalServiceLocator.UserService.OnAccountFlagsChanged += HandleOnAccountFlagsChanged;
		GlobalServiceLocator.ShopService.OnProductPurchaseResult += HandleOnProductPurchaseResult;
	}

	protected void OnDisable()
	{
		RemoveListeners();
	}

	protected void OnDestroy()
	{
		RemoveListeners();
	}

	private void RemoveListeners()
	{
		GlobalServiceLocator.ApplicationService.OnActiveSpecialEvents -= HandleOnActiveSpecialEvents;
		GlobalServiceLocator.UserService.OnAccountFlagsChanged -= HandleOnAccountFlagsChanged;
		GlobalServiceLocator.ShopService.OnProductPurchaseResult -= HandleOnProductPurchaseResult;
	}

	void Update()
	{
	}
	
	public void HandleOnActiveSpecialEvents(List<SpecialEvent> specialEvents)
	{
		InitializeTiles();
	}
	
	private void HandleOnAccountFlagsChanged(UserAccountFlags flags)
	{
		InitializeTiles();
	}
	
	/// <summary>
	/// Needs both special events and account flags, so whichever of the two handlers runs second
	/// does the build. A tile with an empty Filter always shows; any other tile needs its Filter
	/// among the tags gathered here.
	/// </summary>
	private void InitializeTiles()
	{
		if (GlobalServiceLocator.ApplicationService.IsSpecialEventsReceived && GlobalServiceLocator.UserService.IsAccountFlagsReceived)
		{
			// A rebuild turns auto-cycling back on even after a click stopped it.
			stopLooping = false;

			var sEvents = GlobalServiceLocator.ApplicationService.GetSpecialEvents();
			var filters = new List<string>();
			
			// Each special event's non-empty Data string becomes a tag, so tiles can target
			// running events.
			foreach (var sEvent in sEvents)
			{
				if (!String.IsNullOrEmpty(sEvent.Data))
				{
					filters.Add(sEvent.Data);
				}
			}

			// Example: an unrestricted desktop user outside Steam, owning Coven but with
			// IsWebPremiumUser() and OwnsWebPremium false, gets needs_web_premium,
			// needs_web_premium_or_coven and is_unrestricted, plus show_steam when OwnsSteam is
			// false.
			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
				&& !ApplicationController.ApplicationContext.IsSteamPlatform()
				&& !GlobalServiceLocator.UserService.IsRestrictedUser()
				&& !GlobalServiceLocator.UserService.IsWebPremiumUser()
			)
			{
				filters.Add("needs_web_premium");
			}
			
			if (GlobalServiceLocator.ApplicationService.IsMobilePlatform
				&& !GlobalServiceLocator.UserService.IsRestrictedUser() 
				&& !GlobalServiceLocator.UserService.IsMobilePremiumUser()
			)
			{
				filters.Add("needs_mobile_premium");
			}
			
			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
				&& !GlobalServiceLocator.UserService.AccountFlags.OwnsCoven
				&& !GlobalServiceLocator.UserService.IsRestrictedUser()
				&& !ApplicationController.ApplicationContext.IsSteamPlatform()
			)
			{
				filters.Add("needs_coven");
			}

			// The three Steam-only tags below do not test IsRestrictedUser.
			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
			    && !GlobalServiceLocator.UserService.AccountFlags.OwnsCoven
			    && ApplicationController.ApplicationContext.IsSteamPlatform()
			)
			{
				filters.Add("needs_steam_coven");
			}
			
			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
				&& !GlobalServiceLocator.UserService.AccountFlags.OwnsWebPremium
				&& ApplicationController.ApplicationContext.IsSteamPlatform()
			)
			{
				filters.Add("steam_web_promo");
			}
			
			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
				&& !GlobalServiceLocator.UserService.AccountFlags.OwnsMobilePremium
				&& ApplicationController.ApplicationContext.IsSteamPlatform()
			)
			{
				filters.Add("steam_mobile_promo");
			}

			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
			    && !GlobalServiceLocator.UserService.IsRestrictedUser()
			    && !GlobalServiceLocator.UserService.AccountFlags.OwnsSteam
			    && !ApplicationController.ApplicationContext.IsSteamPlatform()
			   )
			{
				filters.Add("show_steam");
			}

			if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform
			    && !ApplicationController.ApplicationContext.IsSteamPlatform()
			)
			{
				if (!GlobalServiceLocator.UserService.AccountFlags.OwnsCoven 
				    || !GlobalServiceLocator.UserService.AccountFlags.OwnsWebPremium)
				{
					filters.Add("needs_web_premium_or_coven");
				}
			}
			
			if (GlobalServiceLocator.ApplicationService.IsMobilePlatform
			    && !ApplicationController.ApplicationContext.IsSteamPlatform()
			)
			{
				if (!GlobalServiceLocator.UserService.AccountFlags.OwnsCoven 
				    || !GlobalServiceLocator.UserService.AccountFlags.OwnsMobilePremium)
				{
					filters.Add("needs_mobile_premium_or_coven");
				}
			}
			
			if (!GlobalServiceLocator.UserService.IsRestrictedUser())
			{
				filters.Add("is_unrestricted");
			}
		
			liveTilesData_ = GetFilteredData(filters);
			if (liveTilesData_ != null)
			{
				// With zero tiles, or no service data, nothing below runs and the previous pips
				// and loader stay in place.
				totalPages = GetLiveTileCount();
				if (totalPages > 0)
				{
					// Pips are rebuilt before currentPage is selected so HandleOnPageChanged
					// indexes the new list; a pip switched from off to on fires its listener,
					// which calls ShowLiveTile.
					HandleOnPageCountChanged(totalPages);
					
					HandleOnPageChanged(currentPage);
					// The first timer uses tile 0's duration, whatever page was reselected.
					var delay = GetLiveTileDuration(0);
					StartLooping(delay);
				}
			}
		}
	}

	/// <summary>
	/// Hiding the background first means a tile without ExternalBackground does not keep the
	/// previous tile's image.
	/// </summary>
	public void ShowLiveTile(int tileIndex)
	{
		if (ExternalBackgroundImage != null)
		{
			ExternalBackgroundImage.gameObject.SetActive(false);
		}

		if (loader_ != null)
		{
			// The previous tile's loader is destroyed before a new one is created, so rendered
			// tiles do not pile up in the container.
			loader_.Remove();
		}
		
		if (LiveTileContainer != null)
		{
			loader_ = Instantiate(LiveTilesXmlLoaderPrefab);
			if (loader_ != null)
			{
				loader_.loader.referenceTransform = LiveTileContainer;

				// worldPositionStays false keeps the prefab's local layout under the container.
				loader_.GetComponent<RectTransform>().SetParent(LiveTileContainer, false);
				loader_.loader.OnActivate.AddListener(HandleXmlAssetActivation);
				loader_.gameObject.SetActive(true);

				// Selecting a pip that is already on raises no further value event, so the
				// HandleOnPageChanged call made from within a pip listener does not re-enter
				// ShowLiveTile.
				currentPage = tileIndex + 1;
				HandleOnPageChanged(currentPage);
				
				// Null when the tile cannot be found; the title then keeps its previous text and
				// the external background stays hidden.
				var tileData = loader_.LoadLiveTile(liveTilesData_, LiveTileDefinitionId, tileIndex);
				if (tileData != null)
				{
					if (TitleText != null)
					{
						if (!String.IsNullOrEmpty(tileData.Title))
						{
							TitleText.SetText(tileData.Title);
						}
						else
						{
							TitleText.SetText(string.Empty);
						}
					}

					if (!String.IsNullOrEmpty(tileData.ExternalBackground) && ExternalBackgroundImage != null)
					{
						// A name not in imageAtlas gives no sprite and leaves the background
						// hidden.
						Sprite bgSprite = imageAtlas.GetSprite(tileData.ExternalBackground);
						if (bgSprite != null)
						{
							ExternalBackgroundImage.sprite = bgSprite;
							ExternalBackgroundImage.gameObject.SetActive(true);
						}
					}
				}
				
				loader_.gameObject.SetActive(true);
			}
			else
			{
				Debug.LogWarning("Unable to instantiate LiveTileXmlLoader.");
			}
		}
		else
		{
			Debug.LogWarning("Unable to get reference to LiveTileContainer gameObject.");
		}
	}

	/// <summary>
	/// Takes the last definition whose id equals LiveTileDefinitionId, puts only that one in a new
	/// LiveTilesData, and drops tiles whose non-empty Filter is not in filters. Example: with
	/// filters {is_unrestricted}, tiles filtered '' and 'is_unrestricted' stay and one filtered
	/// 'needs_coven' is dropped. Returns null only when the service has no data.
	/// </summary>
	private LiveTilesData GetFilteredData(List<String> filters)
	{
		var liveTilesData = GlobalServiceLocator.LiveTilesService.GetLiveTilesData();
		if (liveTilesData != null)
		{
			// Define the return Object here
			LiveTilesData filteredData = new LiveTilesData();
			
			// Find LiveTilesDefinition object we need
			var ltDefinition = liveTilesData.liveTileDefinitions.FindLast((f) => f.id == LiveTileDefinitionId);
			if (ltDefinition != null)
			{
				// Create a collection to make sure we only return one data element
				filteredData.liveTileDefinitions = new List<LiveTileDefinition>(0);
				filteredData.liveTileDefinitions.Add(ltDefinition);
				
				filteredData.liveTileDefinitions[0].liveTiles.RemoveAll((LiveTile data) => !String.IsNullOrEmpty(data.Filter) && !filters.Contains(data.Filter));
			}

			return filteredData;
		}
		
		return null;
	}

	/// <summary>
	/// Tile count of the single kept definition, or 0 when none was kept.
	/// </summary>
	private int GetLiveTileCount()
	{
		if (liveTilesData_ != null && liveTilesData_.liveTileDefinitions.Count > 0)
		{
			return liveTilesData_.liveTileDefinitions[0].liveTiles.Count;
		}

		return 0;
	}

	#region Paging

	/// <summary>
	/// page is 1-based. When there are pips it selects pips_[page - 1]. Each arrow is shown only if
	/// a page exists in its direction: with totalPages 3, page 1 hides the left arrow and enables
	/// the right one, and page 3 does the reverse.
	/// </summary>
	protected void HandleOnPageChanged(int page)
	{
		if (pips_.Count > 1 && pips_.Count >= page -1)
		{
			try
			{
				if (pips_[page - 1] != null)
				{
					pips_[page - 1].isOn = true;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarningFormat("Warning. Live Tiles page count has changed. Reverting to default page: " + e.Message, new object[0]);
				// Revert to default state
				page = 1;
				currentPage = 0;
				if (pips_[page - 1] != null)
				{
					pips_[page - 1].isOn = true;
				}
			}
		}
		
		if (totalPages > 1)
		{
			if (PipLeft != null)
			{
				PipLeft.image.color = page > 1 ? OPAQUE : TRANSPARENT;
				PipLeft.interactable = page > 1 ? true: false;
			}

			if (PipRight != null)
			{
				PipRight.image.color = page < totalPages ? OPAQUE : TRANSPARENT;
				PipRight.interactable = page < totalPages ? true: false;
			}
		}
		else
		{
			if (PipLeft != null)
			{
				PipLeft.image.color = TRANSPARENT;
				PipLeft.interactable = false;
			}

			if (PipRight != null)
			{
				PipRight.image.color = TRANSPARENT;
				PipRight.interactable = false;
			}
		}
	}

	/// <summary>
	/// Old pips are destroyed at the end of the frame, but pips_ is cleared at once. The new pips
	/// share the container's ToggleGroup, so turning one on turns the others off. With one tile no
	/// pips are made and the tile is shown directly; the paging bar appears only for two or more.
	/// </summary>
	protected void HandleOnPageCountChanged(int count)
	{
		foreach (Transform child in PipContainer)
		{
			GameObject.Destroy(child.gameObject);
		}
		pips_.Clear();

		if (count > 1)
		{
			for (var i = 0; i < count; i++)
			{
				var pipToggle = Instantiate(PipPrefab);
				pipToggle.GetComponent<RectTransform>().SetParent(PipContainer, false);
				pipToggle.group = PipContainer.GetComponent<ToggleGroup>();

				// A fresh variable per iteration, so each listener captures its own 0-based index
				// rather than the shared loop counter.
				int pageNum = i;
				pipToggle.OnToggleClicked += OnToggleClick;
				// Only the switch to on shows a tile; the off events from the group's other pips
				// are ignored.
				pipToggle.onValueChanged.AddListener(delegate(bool isOn) {
					if (isOn)
					{
						ShowLiveTile(pageNum);
					}
				});

				pips_.Add(pipToggle);
			}
		}
		else if (totalPages == 1)
		{
			ShowLiveTile(0);
		}

		PagingContainer.gameObject.SetActive((count > 1));
	}

	/// <summary>
	/// As a 0-based pip index, the 1-based currentPage names the next page: from page 2,
	/// GoToPage(2) shows the third tile.
	/// </summary>
	public void HandleClickNextPage()
	{
		PlaySound("Sound/Common/ClickSound");
		stopLooping = true;
		if (pips_[currentPage] != null)
		{
			GoToPage(currentPage);
		}
	}

	/// <summary>
	/// currentPage - 2 is the previous page's 0-based index: from page 3, index 1 shows page 2.
	/// </summary>
	public void HandleClickPreviousPage()
	{
		PlaySound("Sound/Common/ClickSound");
		stopLooping = true;
		if (pips_[currentPage - 2] != null)
		{
			GoToPage(currentPage - 2);
		}
	}

	/// <summary>
	/// Turning the pip on fires its listener, which runs ShowLiveTile and updates currentPage
	/// before this returns.
	/// </summary>
	private void GoToPage(int page)
	{
		if (pips_[page] != null)
		{
			pips_[page].isOn = true;
		}
	}

	/// <summary>
	/// Any running chain is stopped first, so only one timer advances pages.
	/// </summary>
	public void StartLooping(float duration)
	{
		if (loopCoroutine_ != null)
		{
			StopCoroutine(loopCoroutine_);
		}
		loopCoroutine_ = StartCoroutine(CycleLiveTiles(duration));
	}

	/// <summary>
	/// Each pass waits, moves one page on (from the last page back to the first), then starts a new
	/// pass. Ends at once with fewer than two pages, or as soon as stopLooping is set.
	/// </summary>
	protected IEnumerator CycleLiveTiles(float duration)
	{
		if (totalPages < 2 || stopLooping)
		{
			yield break;
		}

		yield return new WaitForSeconds(duration);
		if (stopLooping)
		{
			yield break;
		}
	
		if (currentPage >= totalPages)
		{
			GoToPage(0);
		}
		else
		{
			GoToPage(currentPage);
		}
		
		// GoToPage has already run ShowLiveTile, so currentPage is the page just shown.
		var nextTileIndex = GetNextTileIndex(currentPage);
		var delay = GetLiveTileDuration(nextTileIndex);
		
		loopCoroutine_ = StartCoroutine(CycleLiveTiles(delay));
	}
	
	/// <summary>
	/// Maps the shown 1-based page to the tile whose duration times the next wait. With 3 pages,
	/// page 1 gives 0 and page 2 gives 1; page 3 also gives 0.
	/// </summary>
	private int GetNextTileIndex(int page)
	{
		// Current page IS the index of the next one :-(
		if (page >= totalPages)
		{
			return 0;
		}

		return page - 1;	// Want the previous in this case
	}

	/// <summary>
	/// Duration 0 gives 12 seconds and Duration 5 gives 5, since only values above 0.1 are used.
	/// </summary>
	private float GetLiveTileDuration(int liveTileIndex)
	{
		var ltDefinition = liveTilesData_.liveTileDefinitions.FindLast((f) => f.id == LiveTileDefinitionId);
		if (ltDefinition != null)
		{
			var liveTile = ltDefinition.liveTiles[liveTileIndex];
			if (liveTile != null && liveTile.Duration > 0.1f)
			{
				return liveTile.Duration;
			}
		}

		return displayTimeSeconds;
	}

	#endregion
	
	#region Button Events

	/// <summary>
	/// Attached to every pip's OnToggleClicked; it only stops auto-cycling, while the pip's value
	/// listener shows the tile.
	/// </summary>
	public void OnToggleClick(ToggleCustomClick toggle)
	{
		PlaySound("Sound/Common/ClickSound");
		stopLooping = true;
	}
	
	/// <summary>
	/// Actions come from the rendered tile's loader; any action not listed is only logged. For
	/// navigateToSteamUrl, two specific data values open the store app page or the DLC page, and
	/// any other value is logged.
	/// </summary>
	public void HandleXmlAssetActivation(XmlAssetLoader.XmlAssetEventData eventData)
	{
		string action = eventData.assetEvent.action;
		string data = eventData.assetEvent.data;
		Debug.LogFormat("LiveTiles : Handle event '{0}'", action);
		switch (action)
		{
			case "navigateToUrl":
				PlaySound("Sound/Common/ClickSound");
				NavigateToUrl(data);
				break;
			case "navigateToSteamUrl":
				PlaySound("Sound/Common/ClickSound");
				switch (data)
				{
					case "334230":
						GlobalServiceLocator.SteamService.ShowSteamStoreAppPage();
						break;
					case "626470":
						GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage();
						break;
					default:
						Debug.LogFormat("Bad data in navigateToSteamUrl call in LiveTiles. Data: {0}", data);
						break;
				}
				break;
			case "openFeaturedItem":
				PlaySound("Sound/Common/ClickSound");
				OpenFeaturedItem(data);
				break;
			case "openPremiumPopup":
				PlaySound("Sound/Common/ClickSound");
				OpenPremiumPopup();
				break;
		}
	}

	/// <summary>
	/// Restricted users on Steam get the Steam link popup instead of the premium popup;
	/// OpenFeaturedItem applies the same rule.
	/// </summary>
	private void OpenPremiumPopup()
	{
		if (ApplicationController.ApplicationContext.IsSteamPlatform() &&
			GlobalServiceLocator.UserService.AccountFlags.IsRestricted)
		{
			GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
		}
		else
		{
			GlobalServiceLocator.ShopService.ShowPremiumPopup();
		}
	}

	private void NavigateToUrl(String url)
	{
		if (!String.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Expects three '_'-separated parts: the first is ignored, the second is the shop category
	/// number and the third the item id, so 'x_4_17' means category 4, item 17. Any other part
	/// count does nothing, silently; a non-numeric part or an unknown item logs a warning.
	/// </summary>
	private void OpenFeaturedItem(String data)
	{
		if (!String.IsNullOrEmpty(data))
		{
			if (ApplicationController.ApplicationContext.IsSteamPlatform() &&
			    GlobalServiceLocator.UserService.AccountFlags.IsRestricted)
			{
				GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
				return;
			}
			
			String[] assetIds = data.Split('_');
			if (assetIds.Length == 3)
			{
				String type = assetIds[1];
				String id = assetIds[2];

				int categoryType = 0;
				int itemId = 0;
				bool parseTypeSuccess = Int32.TryParse(type, out categoryType);
				bool parseIdSuccess = Int32.TryParse(id, out itemId);

				if (parseTypeSuccess && parseIdSuccess)
				{
					Shop.CategoryType catType = (Shop.CategoryType)categoryType;
					Shop.CommonItemData itemData = GlobalServiceLocator.ShopService.GetCommonData(catType, itemId);
					if (itemData != null)
					{
						ShowPurchasePrefab(itemData);
					}
					else
					{
						Debug.LogWarningFormat("Unrecognized shop item - CategoryType: {0} Id: {1}", catType, itemId);
					}
				}
				else
				{
					Debug.LogWarningFormat("Unrecognized shop item - CategoryType: {0} Id: {1}", type, id);
				}
			}
		}
	}
	
	/// <summary>
	/// The dialog goes under the nearest enclosing Canvas and is set up from the item's shop
	/// category and the user's owned count; its purchase click goes to HandlePurchaseClicked. An
	/// item whose category maps to no UserItemType gets no dialog.
	/// </summary>
	private void ShowPurchasePrefab(Shop.CommonItemData data)
	{
		var category = GlobalServiceLocator.ShopService.GetCategory(data.ItemCategoryType);
		UserItemType userItemType = GlobalServiceLocator.UserService.ConvertShopCategoryTypeToUserItemType(data.ItemCategoryType);
		if (userItemType != UserItemType.Undefined)
		{
			var quantity = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(userItemType, data.id);
			var canvas = GetComponentInParent<Canvas>();
			var dialog = Instantiate(purchasePrefab);
			dialog.GetComponent<RectTransform>().SetParent(canvas.transform, false);
			dialog.LWFFitBehavior = category.PreviewFitBehavior;
			dialog.MaxQuantity = category.MaxQuantity;
			dialog.ItemScale = category.ItemScale;
			dialog.CurrentQuantity = quantity;
			dialog.SetData(data);
			dialog.OnPurchaseClicked.AddListener(HandlePurchaseClicked);
		}
		else
		{
			Debug.LogErrorFormat("Unable to convert Shop CategoryType {0} to UserItemType.", data.ItemCategoryType);
		}
	}

	public void HandlePurchaseClicked(string productId, int quantity)
	{
		// Without a verified connection nothing is sent.
		if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
		{
			GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, quantity);
		}
	}

	/// <summary>
	/// Closes the first PurchaseProductController found under this canvas, and only on an Eligible
	/// result; other result codes leave the dialog open.
	/// </summary>
	private void HandleOnProductPurchaseResult(ProductPurchaseResult result)
	{
		var canvas = GetComponentInParent<Canvas>();
		if (canvas != null)
		{
			var controller = canvas.GetComponentInChildren<PurchaseProductController>();
			if (controller != null)
			{
				if (result.Code == ProductPurchaseResult.ResultCode.Eligible)
				{
					controller.Close();
				}
			}
		}
	}

	#endregion
}
