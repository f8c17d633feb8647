/*
 * Drives the shop view. Once services are ready it fills the category list. For the chosen
 * category it instantiates the matching controller prefab (or the default one), sizes its grid,
 * passes it the filter text, hide-owned flag and sort order, and loads it. The controller's page
 * and page-count events drive the pip toggles and the paging and no-items panels. Its item
 * selection goes to ShowPopup, which opens a refer-a-friend, store, name-change or purchase popup.
 * Successful purchases and name changes in the shown category rebuild it; disabling the view
 * destroys the controller and enabling rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopController: HomeViewController
{
	public RectTransform SafeZone;

	[SerializeField]
	public ShopCategoryController DefaultCategoryController;
	public ShopCategoryPrefabDictionary CategoryControllers;

	public PurchaseProductController PurchasePrefab;

	public RectTransform FilterPanel;

	public GameObject NoItemsPanelGO;

	[Header("Paging")]
	public RectTransform PagingContainer;
	public RectTransform PipContainer;
	public Toggle PipPrefab;

	[Header("Category List")]
	public RectTransform ShopCategoryContainer;
	public ShopCategoryListController CategoryList;
	public ToggleGroup CategoryToggleGroup;

	public TMP_InputField FilterTextInput;

	public Toggle HideOwnedToggle;

	// UI popup prefabs
	[Header("Popup Prefabs")]
	public XmlAssetPopup xmlAssetPopupPrefab;
	public NameChangePopupController nameChangePrefab;

	/// <summary>
	/// The getter reads the trimmed input field rather than filterText_; the setter only stores and
	/// forwards the value.
	/// </summary>
	public string FilterText
	{
		get
		{
			return FilterTextInput.text.Trim();
		}

		set
		{
			filterText_ = value;

			if (currentCategoryController_ != null)
			{
				currentCategoryController_.Filter = filterText_;
			}
		}
	}

	private string filterText_ = "";

	/// <summary>
	/// The getter reads the toggle's state; the setter forwards to the active controller without
	/// touching the toggle.
	/// </summary>
	public bool HideOwned
	{
		get
		{
			return HideOwnedToggle.isOn;
		}

		set
		{
			if (currentCategoryController_ != null)
			{
				currentCategoryController_.HideOwned = value;
			}
		}
	}

	private ShopCategoryController.SortOrder sortOrder_ = ShopCategoryController.SortOrder.Chronological;

	public ShopCategoryController.SortOrder SortOrder
	{
		get
		{
			return sortOrder_;
		}

		set
		{
			sortOrder_ = value;

			if (currentCategoryController_ != null)
			{
				currentCategoryController_.Sorting = value;
			}
		}
	}

	private Shop.CategoryType defaultCategory = Shop.CategoryType.TownPoints;

	float gridWidth;

	/// <summary>
	/// Only Scroll and Taunt have entries, and GetItemCount indexes this map, so any other category
	/// throws KeyNotFoundException.
	/// </summary>
	Dictionary<Shop.CategoryType, UserItemType> categoryItemTypes_ = new Dictionary<Shop.CategoryType, UserItemType>()
  {
    {Shop.CategoryType.Scroll, UserItemType.Scroll},
    {Shop.CategoryType.Taunt, UserItemType.Taunt}
  };

	List<Toggle> pips_ = new List<Toggle>();

	private Shop.Category currentCategory_;
	private ShopCategoryController currentCategoryController_;
	/// <summary>
	/// Set once Start has built the list; OnEnable checks it so that it does not show a category
	/// before then.
	/// </summary>
	private bool isStarted;
	/// <summary>
	/// False while a category is being rebuilt, which stops Update from resizing the grid of a
	/// controller that is not loaded yet.
	/// </summary>
	private bool gridInitialized;

	public IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();

		CategoryList.OnItemChosen += HandleCategoryChosen;

		foreach (Shop.Category category in GlobalServiceLocator.ShopService.GetCategory())
		{
			ShopCategoryListItemController item = (ShopCategoryListItemController) CategoryList.AddItem(category);
			item.group = CategoryToggleGroup;
			// Only the default category's entry starts selected, matching the category Start
			// shows.
			item.Selected = (category.Type == defaultCategory);
		}

		currentCategory_ = GlobalServiceLocator.ShopService.GetCategory(defaultCategory);
		isStarted = true;
		// If the view was disabled in the meantime, OnEnable shows the category later instead.
		if (enabled)
		{
			ShowCategory(defaultCategory);
		}

		GlobalServiceLocator.UserService.OnInventoryUpdatedWithPurchaseResult += HandleOnInventoryUpdated;
		GlobalServiceLocator.UserService.OnNameChangeResult += HandleOnNameChangeResult;
	}

	private void OnDestroy()
	{
		GlobalServiceLocator.UserService.OnNameChangeResult -= HandleOnNameChangeResult;
		GlobalServiceLocator.UserService.OnInventoryUpdatedWithPurchaseResult -= HandleOnInventoryUpdated;
	}

	public void ShowCategory(Shop.CategoryType category)
	{
		StartCoroutine(InitializeCategoryDisplay(category));
	}

	/// <summary>
	/// Each call destroys the current controller and builds a new one, so page, filter and sort
	/// state survive only through the page argument and this view's own settings.
	/// </summary>
	private IEnumerator InitializeCategoryDisplay(Shop.CategoryType category, int page = 1)
	{
		gridInitialized = false;

		// Clean up any previous controllers.
		if (currentCategoryController_ != null)
		{
			Destroy(currentCategoryController_.gameObject);
		}

		currentCategory_ = GlobalServiceLocator.ShopService.GetCategory(category);

		// Instantiate the appropriate prefab from our category prefabs dictionary.
		if (CategoryControllers.ContainsKey(category))
		{
			currentCategoryController_ = Instantiate(CategoryControllers[category]);
		}
		else
		{
			currentCategoryController_ = Instantiate(DefaultCategoryController);
		}

		currentCategoryController_.GetComponent<RectTransform>().SetParent(ShopCategoryContainer, false);

		currentCategoryController_.OnPageChanged += HandleOnPageChanged;
		currentCategoryController_.OnPageCountChanged += HandleOnPageCountChanged;
		currentCategoryController_.OnItemSelected.AddListener(ShowPopup);

		// Must yield for a frame so the instantiated prefab can register its Awake() dependency.
		yield return null;

		// Runs before Load because Load lays out the grid from the Rows and Columns that this
		// copies from the category.
		CalculateGridSize();

		currentCategoryController_.SetFilterAndHiddenStatusWithoutRefresh(FilterText, HideOwned, SortOrder);
		currentCategoryController_.Load(currentCategory_, page);
		// The pager shows only for paged controllers with more than one page, and the no-items
		// panel only when a paged controller has none.
		PagingContainer.gameObject.SetActive(currentCategoryController_.HasPages && currentCategoryController_.TotalPages > 1);
		NoItemsPanelGO.SetActive(currentCategoryController_.HasPages && currentCategoryController_.TotalPages == 0);

		gridInitialized = true;
	}

	private void ShowPopup(Shop.CategoryType cat, int itemId)
	{
		PlaySound("Sound/Common/ClickSound");

		// Routing order is refer-a-friend first, then the Steam promotions, then the mobile
		// promotion, then the account name change, and otherwise a purchase popup.
		Shop.CommonItemData itemData = GlobalServiceLocator.ShopService.GetCommonData(cat, itemId);

		if (itemData.IsReferAFriend)
		{
			ShowReferAFriendPopup(itemData);
		}
		else if (itemData.PromotionalItemType == (int) Shop.CommonItemData.PromotionType.STEAM_PRODUCT_PROMO ||
			itemData.PromotionalItemType == (int) Shop.CommonItemData.PromotionType.STEAM_DLC_PROMO ||
			itemData.PromotionalItemType == (int) Shop.CommonItemData.PromotionType.STEAM_DLC_PROMO_BUTTON)
		{
			// Off Steam, all three Steam promotion types open the premium popup instead.
			if (!ApplicationController.ApplicationContext.IsSteamPlatform())
			{
				GlobalServiceLocator.ShopService.ShowPremiumPopup();
			}
			else
			{
				switch (itemData.PromotionalItemType)
				{
					// Buy pre-promo game
					case (int) Shop.CommonItemData.PromotionType.STEAM_PRODUCT_PROMO:
						GlobalServiceLocator.SteamService.ShowSteamPrepurchasePopup(1);
						break;
					// Buy Battle Pass Plus
					case (int) Shop.CommonItemData.PromotionType.STEAM_DLC_PROMO:
						GlobalServiceLocator.SteamService.ShowSteamPrepurchasePopup(5);
						break;
					// Buy Battle Pass Plus (Button)
					case (int)Shop.CommonItemData.PromotionType.STEAM_DLC_PROMO_BUTTON:
						GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage();
						break;
					default:
						break;
				}

			}
		}
		else if (itemData.PromotionalItemType == (int) Shop.CommonItemData.PromotionType.MOBILE_PRODUCT_PROMO)
		{
			GlobalServiceLocator.SteamService.ShowSteamPrepurchasePopup(3);
		}
		else
		{
			// Custom name text field for Account
			if (itemData.ItemCategoryType == Shop.CategoryType.Account && itemData.id == 0)
			{
				// Item id 0 in the Account category opens the name change popup rather than a
				// purchase popup.
				ShowNameChangePopup();
			}
			else
			{
				// The popup takes its fit, quantity limit and scale from the shown category, and
				// its purchase button goes to HandlePurchaseClicked.
				PurchaseProductController instance = Instantiate(PurchasePrefab);
				instance.GetComponent<RectTransform>().SetParent(SafeZone, false);
				instance.LWFFitBehavior = currentCategory_.FitBehavior;
				instance.MaxQuantity = currentCategory_.MaxQuantity;
				instance.ItemScale = currentCategory_.ItemScale;
				instance.OnPurchaseClicked.AddListener(HandlePurchaseClicked);

				if (itemData.IsPack)
				{
					// An item whose id equals its PackId is the pack itself. Otherwise the pack's
					// own entry is looked up and shown; if it is missing, the popup stays without
					// data and a warning is logged.
					if (itemData.id == itemData.PackId)
					{
						instance.SetData(itemData);
					}
					else
					{
						Shop.CommonItemData packData = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Pack, itemData.PackId);
						if (packData != null) // Workaround
						{
							instance.SetData(packData);
						}
						else
						{
							Debug.LogWarningFormat("Unrecognized Pack: {0}", itemData.PackId);
						}
					}
				}
				else
				{
					instance.SetData(itemData);
				}
			}
		}
	}

  int GetItemCount(Shop.CategoryType categoryType, int itemId)
  {
    return GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(categoryItemTypes_[categoryType], itemId);
  }

  /// <summary>
  /// Fixes the grid's row count from the category and divides the container, less spacing and
  /// padding, evenly into cells.
  /// </summary>
  void CalculateGridSize()
  {
    if (currentCategoryController_ != null)
    {
      GridLayoutGroup grid = currentCategoryController_.GetComponent<GridLayoutGroup>();

      currentCategoryController_.Rows = currentCategory_.Rows;
      currentCategoryController_.Columns = currentCategory_.Columns;

      if (grid != null)
      {
        grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        grid.constraintCount = currentCategoryController_.Rows;
        // Stored so that Update can tell when the container width changes.
        gridWidth = ShopCategoryContainer.rect.width;

				// The initial cell width and height are replaced below. For example, a 1000 wide
				// container with 4 columns, spacing 10 and padding 20 on each side gives 1000 − 30
				// − 40 = 930, so cells are 232.5 wide.
				float cw = ShopCategoryContainer.rect.width / currentCategory_.Columns;
				float ch = grid.cellSize.y;


				// Calculate column width
				float adjustedWidth = (ShopCategoryContainer.rect.width
															- ((currentCategoryController_.Columns - 1) * grid.spacing.x)
															- grid.padding.left
															- grid.padding.right);

				// Set cell size to shop container height
				ch = (ShopCategoryContainer.rect.height
							- ((currentCategoryController_.Rows - 1) * grid.spacing.y)
							- grid.padding.top
							- grid.padding.bottom) / currentCategoryController_.Rows;

				// Calculate cell width by dividing the column size by the cell count
				cw = adjustedWidth / currentCategoryController_.Columns;

				// Height works the same way: 500 high with 2 rows, spacing 10 and padding 10 each
				// way gives (500 − 10 − 20) / 2 = 235. A container too small for its spacing and
				// padding yields a non-positive size, and the old cell size is then kept.
				if (cw > 0 && ch > 0)
				{
					grid.cellSize = new Vector2(cw, ch);
				}

      }
    }
  }

	private void OnDisable()
	{
		if (currentCategoryController_ != null)
		{
			Destroy(currentCategoryController_.gameObject);
		}

		// Hidden here, so the filter panel is closed when the view returns.
		FilterPanel.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		if (!GlobalServiceLocator.IsReady || !isStarted)
		{
			return;
		}

		// Rebuilds from page 1 with the category that was shown before disabling.
		ShowCategory(currentCategory_.Type);
	}

	private void Update ()
	{
		if (gridInitialized)
		{
			// If the window width of the container hasn't changed, we aren't doing anything.
			if ((int)gridWidth != (int)ShopCategoryContainer.sizeDelta.x)
			{
				// Compares the truncated stored rect width with the container's sizeDelta.x, so
				// only whole-unit changes trigger a resize.
				CalculateGridSize();
			}
		}
	}

	protected void HandleOnPageChanged(int page)
	{
		// Pips exist only when there is more than one page, and the guard skips pages without a
		// pip. Turning one on lets the pip toggle group turn off the previous one.
		if (page <= pips_.Count)
		{
			if (!pips_[page - 1].isOn)
			{
				pips_[page - 1].isOn = true;
			}
		}
	}

	protected void HandleOnPageCountChanged(int count)
	{
		// Old pips are destroyed on every count change; new ones are built only for two or more
		// pages.
		foreach (Transform child in PipContainer)
		{
			Destroy(child.gameObject);
		}

		if (count > 1)
		{
			PagingContainer.gameObject.SetActive(true);

			pips_.Clear();

			for (int i = 0; i < count; ++i)
			{
				Toggle instance = Instantiate(PipPrefab);
				instance.GetComponent<RectTransform>().SetParent(PipContainer, false);
				instance.group = PipContainer.GetComponent<ToggleGroup>();

				// Capture the value of i by encapsulation
				int pageNum = i + 1;
				instance.onValueChanged.AddListener(isOn =>
					{
						if (isOn)
						{
							// This check stops the pip that HandleOnPageChanged turns on from
							// setting the page again.
							if (currentCategoryController_.CurrentPage != pageNum)
							{
								PlaySound("Sound/Common/ClickSound");
								currentCategoryController_.CurrentPage = pageNum;
							}
						}
					});

				pips_.Add(instance);
			}
		}

		// Repeats the panel rules from InitializeCategoryDisplay, so filtering that changes the
		// page count also updates them.
		PagingContainer.gameObject.SetActive(currentCategoryController_.HasPages && count > 1);
		NoItemsPanelGO.SetActive(currentCategoryController_.HasPages && currentCategoryController_.TotalPages == 0);
	}

	public void HandleCategoryChosen(int a, Shop.Category category)
	{
		ShowCategory(category.Type);
	}

	public void HandleClickNextPage()
	{
		PlaySound("Sound/Common/ClickSound");
		currentCategoryController_.NextPage();
	}

	public void HandleClickPreviousPage()
	{
		PlaySound("Sound/Common/ClickSound");
		currentCategoryController_.PreviousPage();
	}

	/// <summary>
	/// Purchases are sent only when the socket connection check passes.
	/// </summary>
	public void HandlePurchaseClicked(string productId, int quantity)
	{
		if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
		{
			GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, quantity);
		}
	}

	public void HandleToggleShopFilter()
	{
		PlaySound("Sound/Common/ClickSound");
		FilterPanel.gameObject.SetActive(!FilterPanel.gameObject.activeSelf);
	}

	/// <summary>
	/// Acts only on the toggle turning on, so a toggle turning off changes nothing.
	/// </summary>
	public void HandleToggleSortTypeChronological(bool isSet)
	{
		if (isSet)
		{
			PlaySound("Sound/Common/ClickSound");
			SortOrder = ShopCategoryController.SortOrder.Chronological;
		}
	}

	public void HandleToggleSortTypeAlphabetical(bool isSet)
	{
		if (isSet)
		{
			PlaySound("Sound/Common/ClickSound");
			SortOrder = ShopCategoryController.SortOrder.Alphabetical;
		}
	}

	public void HandleToggleFilterTypeHideOwned(bool isSet)
	{
		PlaySound("Sound/Common/ClickSound");
		// Goes straight to the controller, bypassing the HideOwned property.
		currentCategoryController_.HideOwned = isSet;
	}

	public void HandleOnButtonClearFilterClick()
	{
		PlaySound("Sound/Common/ClickSound");
		ClearFilterText();
	}

	private void HandleOnInventoryUpdated(ProductPurchaseResult result)
	{

		// Refresh the active category only if the inventory updated was in scope.
		if (result != null &&
			currentCategory_ != null &&
			currentCategory_.Type != Shop.CategoryType.TownPoints &&
			currentCategory_.Type != Shop.CategoryType.Scroll &&
			currentCategory_.Type != Shop.CategoryType.Taunt &&
			result.Code == ProductPurchaseResult.ResultCode.Eligible &&
			result.Items != null &&
			result.Items.Count > 0)
		{
			// The TownPoints, Scroll and Taunt categories are never rebuilt here. The first
			// purchased item that maps to the shown category rebuilds it once at its current page,
			// and then the loop stops.
			foreach (ProductItem item in result.Items)
			{
				Shop.CategoryType cat = GlobalServiceLocator.ShopService.ConvertProductItemTypeToShopCategoryType((ProductItem.ItemType)item.Type);
				if (cat != Shop.CategoryType.Unknown && cat == currentCategory_.Type)
				{
					// Restart the display, but keep the current page only if it was purchased in the current category.
					StartCoroutine(InitializeCategoryDisplay(cat, currentCategoryController_.CurrentPage));
					return;
				}
			}
		}
	}

	private void HandleOnNameChangeResult(NameChangeResultCode resultCode)
	{
		// Refresh the active category only if the inventory updated was in scope.
		if (resultCode == NameChangeResultCode.Success &&
			currentCategory_.Type == Shop.CategoryType.Account)
		{
			// Restart the display
			StartCoroutine(InitializeCategoryDisplay(Shop.CategoryType.Account, currentCategoryController_.CurrentPage));
		}
	}

	private void ShowNameChangePopup()
	{
		PlaySound("Sound/Common/ClickSound");

		// Without a SafeZone, nothing is shown.
		if (SafeZone != null)
		{
			NameChangePopupController popup = CreatePrefab<NameChangePopupController>(nameChangePrefab, SafeZone);
			if (popup != null)
			{
				popup.ShowPopup(false, false);
			}
			else
			{
				Debug.LogError("Unable to instantiate Name Change Popup.");
			}
		}
	}

	public void ShowReferAFriendPopup(Shop.CommonItemData data)
	{
		// Determine friend's name based on item
		string friendsName = string.Empty;

		Shop.CategoryType cat = data.ItemCategoryType;
		int id = data.id;

		// Only these three category and id pairs have a popup; each one selects the XML file whose
		// name ends in the given word.
		if (cat == Shop.CategoryType.Character && id == 34)
		{
			friendsName = "Reaper";
		}
		else if (cat == Shop.CategoryType.Pet && id == 23)
		{
			friendsName = "Fish";
		}
		else if (cat == Shop.CategoryType.LobbyIcon && id == 9)
		{
			friendsName = "Grim";
		}

		if(!string.IsNullOrEmpty(friendsName))
		{
			string xmlFile = string.Format("XMLData/XMLAssetPopups/ReferAFriend{0}.xml", friendsName);

			Canvas canvas = GetComponentInParent<Canvas>();
			if(canvas != null)
			{
				// The popup is parented to the enclosing canvas rather than to SafeZone.
				XmlAssetPopup popup = CreatePrefab<XmlAssetPopup>(xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
				popup.ShowPopup(xmlFile, null, null, null);

				// The close action destroys the popup. The navigateToUrl action opens the info
				// string as a URL, and NavigateToUrl ignores empty strings.
				popup.OnXmlAssetAction += (action, info) =>
				{
					switch(action)
					{
						case "close":
						{
							PlaySound("Sound/Common/ClickSound");
							Destroy(popup.gameObject);
						}
						break;

						case "navigateToUrl":
						{
							PlaySound("Sound/Common/ClickSound");
							NavigateToUrl(info);
						}
						break;

						default:
						{
							Debug.LogWarningFormat("Unrecognized action: {0}", action);
						}
						break;
					}
				};
			}
			else
			{
				Debug.LogError("Unable to get reference to Canvas.");
			}
		}
		else
		{
			Debug.LogWarningFormat("Unrecognized category and item ID: {0} | {1}", cat, id);
		}
	}

	private void NavigateToUrl(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}

	private void ClearFilterText()
	{
		// Clears the input field first, so the FilterText getter, which reads it, matches the
		// cleared value; nothing happens if it is already empty.
		if (FilterText != string.Empty)
		{
			FilterTextInput.text = string.Empty;
			FilterText = string.Empty;
		}
	}
}
