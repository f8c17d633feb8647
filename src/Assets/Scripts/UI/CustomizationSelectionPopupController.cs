/*
 * Shows the user's owned customization items for one category in a paged grid of toggles, lets the
 * user pick one and saves that pick. ShowPopup sets the category and calls InvalidateView, which
 * starts the ShowInventory coroutine. That coroutine builds filteredData_ from inventory counts,
 * filter text and sort order, waits one frame, resizes the cells, creates one hidden item per
 * entry and shows the page holding the current selection. Changing Sorting or FilterText reruns
 * the same rebuild. The pips, the arrow buttons and LoadPage share currentPage and totalPages.
 * Services are cached in OnEnable, so GlobalServiceLocator must be ready before the popup is
 * shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class CustomizationSelectionPopupController : UIController
{
	#region Fields
	[Header("Customization")]
	public RectTransform filterPanel;
	public TMP_InputField filterTextInput;
	public ToggleGroup toggleGroup;
	public RectTransform gridContainer;
	public CustomizationSelectionListItem gridRendererPrefab;

	public TMP_Text headerText;

	public GridLayoutGroup grid;
	/// <summary>
	/// Columns times Rows is the page size; with the defaults 5 and 2, each page holds 10 items.
	/// </summary>
	public int Columns = 5;

	public int Rows = 2;

	[Header("Paging")]
	public RectTransform PagingContainer;

	public RectTransform PipContainer;

	public ToggleCustomClick PipPrefab;

	public Button PipLeft;

	public Button PipRight;



	/// <summary>
	/// Invoked with the category and chosen id after the selection is stored and saved; it starts
	/// as an empty delegate, so it can be called without a null check.
	/// </summary>
	public Action<Customization.CustomizationType, int> OnSelectCustomizationItem = delegate {};

	private Customization.CustomizationType customizationType_;
	private List<CustomizationSelectionListItem> gridItems = new List<CustomizationSelectionListItem>();
	private List<ToggleCustomClick> pips_ = new List<ToggleCustomClick>();
	/// <summary>
	/// One-based page number, set by LoadPage and stepped by the previous and next handlers.
	/// </summary>
	private int currentPage = 1;

	private ICustomizationService customizationService_;
	private IUserService userService_;
	private UserInventory inventory_;
	private UserSelections selections_;

	private float gridWidth;
	private float gridHeight;
	/// <summary>
	/// Id of the chosen entry, set when renderers are created and when a toggle is picked; LoadPage
	/// compares toggles against it.
	/// </summary>
	private int selectedId_;
	/// <summary>
	/// False while ShowInventory rebuilds and true once the items exist, so Update only resizes a
	/// finished grid.
	/// </summary>
	private bool gridInitialized;
	/// <summary>
	/// Page count for filteredData_, computed at the end of FilterData; it is zero when nothing
	/// matches.
	/// </summary>
	private int totalPages;

	/// <summary>
	/// Applied to the arrow images to hide or show them while their GameObjects stay active.
	/// </summary>
	private Color TRANSPARENT = new Color(1, 1, 1, 0);
	private Color OPAQUE = new Color(1, 1, 1, 1);

	private List<ICustomizationData> filteredData_ = new List<ICustomizationData>();
	private SortOrder sortingOrder_ = SortOrder.Chronological;
	private string filterText_ = string.Empty;
	#endregion

	public enum SortOrder
	{
		Alphabetical = 1,
		Chronological = 2,
	}

	#region Properties
	/// <summary>
	/// A new value rebuilds the whole grid; assigning the current value does nothing, so repeated
	/// toggle events start no extra coroutine.
	/// </summary>
	public SortOrder Sorting
	{
		get
		{
			return sortingOrder_;
		}

		set
		{
			if (value != sortingOrder_)
			{
				sortingOrder_ = value;
				InvalidateView();
			}
		}
	}

	/// <summary>
	/// Compared by ordinary string inequality; any change, including clearing to empty, rebuilds
	/// the grid.
	/// </summary>
	public string FilterText
	{
		get
		{
			return filterText_;
		}
		set
		{
			if (filterText_ != value)
			{
				filterText_ = value;
				InvalidateView();
			}
		}
	}

	#endregion

	#region Public
	public IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
	}

	/// <summary>
	/// Runs every frame once the grid is built, so cell sizes follow any resize of the container.
	/// </summary>
	void Update()
	{
		if (gridInitialized)
		{
			CalculateGridSize();
		}
	}

	/// <summary>
	/// When the locator is not ready, the service and selection fields keep their earlier values,
	/// which are null before the first successful enable.
	/// </summary>
	private void OnEnable()
	{
		if (!GlobalServiceLocator.IsReady)
			return;

		customizationService_ = GlobalServiceLocator.CustomizationService;
		userService_ = GlobalServiceLocator.UserService;
		inventory_ = userService_.Inventory;
		selections_ = userService_.Selections;
	}

	/// <summary>
	/// Stopping coroutines first means a ShowInventory still waiting on its frame yield never
	/// resumes to create items after the old ones are destroyed.
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
		RemoveAllGridItems();
	}

	/// <summary>
	/// The filter is cleared and the filter panel hidden before the grid is rebuilt for the new
	/// category.
	/// </summary>
	public void ShowPopup(Customization.CustomizationType customizationType)
	{
		customizationType_ = customizationType;

		ClearFilterText();

		gameObject.SetActive(true);
		filterPanel.gameObject.SetActive(false);

		InvalidateView();
	}
	#endregion

	#region Private
	/// <summary>
	/// Unity calls this on inspector edits; in play mode, once selections are cached, a change such
	/// as Columns or Rows rebuilds the grid.
	/// </summary>
	private void OnValidate()
	{
		if (Application.isPlaying && selections_ != null)
		{
			InvalidateView();
		}
	}

	private void ShowHeader(string guiEnglishPath)
	{
		headerText.text = GlobalServiceLocator.LocalizationService.GetLocalizedString(guiEnglishPath);
	}

	/// <summary>
	/// Maps each known category to its inventory type, current selection and renderer factory. Each
	/// call starts a new coroutine and does not stop one already running.
	/// </summary>
	private void InvalidateView()
	{
		ShowHeader(customizationType_.GuiTag());

		switch (customizationType_)
		{
			case Customization.CustomizationType.Character:
				StartCoroutine(ShowInventory(UserItemType.Character, selections_.character, CreateCharacterRenderer));
				break;
			case Customization.CustomizationType.Pet:
				StartCoroutine(ShowInventory(UserItemType.Pet, selections_.pet, CreatePetRenderer));
				break;
			case Customization.CustomizationType.DeathAnimation:
				StartCoroutine(ShowInventory(UserItemType.DeathAnimation, selections_.deathAnimation, CreateDeathAnimationRenderer));
				break;
			case Customization.CustomizationType.Background:
				StartCoroutine(ShowInventory(UserItemType.Background, selections_.background, CreateBackgroundRenderer));
				break;
			case Customization.CustomizationType.House:
				StartCoroutine(ShowInventory(UserItemType.House, selections_.house, CreateHouseRenderer));
				break;
			case Customization.CustomizationType.LobbyIcon:
				StartCoroutine(ShowInventory(UserItemType.LobbyIcon, selections_.lobbyIcon, CreateLobbyIconRenderer));
				break;
			default:
				Debug.LogWarningFormat("Unrecognized customization type: {0}", customizationType_);
				break;
		}
	}

	/// <summary>
	/// The old items are removed and the data filtered first, so totalPages and the pips are ready
	/// before any item exists.
	/// </summary>
	private IEnumerator ShowInventory(UserItemType type, int selectedIdx, Action<int> createRendererAction)
	{
		gridInitialized = false;
		RemoveAllGridItems();

		FilterData(type, selectedIdx);

		if (totalPages > 0)
		{
			SetPips(totalPages);
		}

		// Waiting one frame lets layout give gridContainer its size before CalculateGridSize reads
		// its rect.
		yield return null;

		CalculateGridSize();

		foreach (ICustomizationData data in filteredData_)
		{
			// Items are created in filteredData_ order, so gridItems[i] matches filteredData_[i];
			// LoadPage and FindSelectionInPages depend on that.
			createRendererAction.Invoke(data.id);
		}

		int selectedPage = FindSelectionInPages(type, selectedIdx);
		LoadPage(selectedPage);
		// Pages are one-based and pip indices zero-based, hence the minus one.
		SetPip(selectedPage - 1);
		gridInitialized = true;
	}

	/// <summary>
	/// Linear scan of gridItems for the selected id. With 10 slots, a match at index 13 gives 13 /
	/// 10 + 1 = page 2. With no match, it returns page 1.
	/// </summary>
	protected int FindSelectionInPages(UserItemType type, int selectedIdx)
	{
		int pageIndex = 1;
		int index = 0;
		foreach (CustomizationSelectionListItem item in gridItems)
		{
			if (item.data.id == selectedIdx)
			{
				int numGridSlots = Columns * Rows;
				pageIndex = (index / numGridSlots) + 1;
				Debug.LogFormat("Found selection {0} on page {1}", selectedIdx, pageIndex);
				break;
			}

			index++;
		}

		return pageIndex;
	}

	/// <summary>
	/// Hides every item, then shows the slots of the requested page. For page 2 with 10 slots, that
	/// is indices 10 to 19, cut off at filteredData_.Count. With zero pages, everything is hidden;
	/// a page past totalPages changes nothing except currentPage.
	/// </summary>
	protected void LoadPage(int page)
	{
		int numberGridSlots = Columns * Rows;
		currentPage = page;
		if (gridItems != null && gridItems.Count > 0)
		{
			if (totalPages == 0)
			{
				for (int i = 0; i < gridItems.Count; i++)
				{
					gridItems[i].gameObject.SetActive(false);
				}
			}
			else if (page <= totalPages)
			{
				int startingPoint = (page - 1) * numberGridSlots;
				int endingPoint = startingPoint + numberGridSlots;

				for (int i = 0; i < gridItems.Count; i++)
				{
					gridItems[i].gameObject.SetActive(false);
				}

				for (int i = startingPoint; i < endingPoint; i++)
				{
					if (i < filteredData_.Count)
					{
						gridItems[i].gameObject.SetActive(true);
						// A toggle that is on for an id other than selectedId_ has its toggle
						// image made fully transparent.
						if (gridItems[i].toggle.isOn && gridItems[i].data.id != selectedId_)
						{
							gridItems[i].toggleImage.canvasRenderer.SetAlpha(0);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, but the list is emptied at once, so new items
	/// can be added right away.
	/// </summary>
	private void RemoveAllGridItems()
	{
		for (int i = 0; i < gridItems.Count; i++)
		{
			UnityEngine.Object.Destroy(gridItems[i].gameObject);
		}
		gridItems.Clear();
	}

	/// <summary>
	/// Divides the container, minus spacing and padding, into Columns by Rows cells. For example, a
	/// width of 500 with spacing 10 and padding 10 per side gives (500 - 40 - 20) / 5 = 88. A size
	/// of zero or less, as before layout, leaves cellSize unchanged.
	/// </summary>
	private void CalculateGridSize()
	{
		if (grid != null)
		{
			gridWidth = gridContainer.rect.width;
			gridHeight = gridContainer.rect.height;

			float cellWidth = gridWidth / Columns;
			float cellHeight = grid.cellSize.y;

			gridWidth = gridWidth
				- ((Columns - 1) * grid.spacing.x)
				- grid.padding.left
				- grid.padding.right;

			gridHeight = gridHeight
				- (Rows - 1) * grid.spacing.y
				- grid.padding.top
				- grid.padding.bottom;

			cellHeight = gridHeight / Rows;
			cellWidth = gridWidth / Columns;

			if (cellWidth > 0 && cellHeight > 0)
			{
				grid.cellSize = new Vector2(cellWidth, cellHeight);
			}
		}
	}

	/// <summary>
	/// Finds the grid item by toggle reference; toggles not yet in gridItems find nothing and
	/// select nothing.
	/// </summary>
	private void OnToggleSelect(Toggle toggle)
	{
		if (toggle.isOn)
		{
			CustomizationSelectionListItem itemSelected = gridItems.Find((f) => f.toggle == toggle);
			if (itemSelected != null)
			{
				SelectData(itemSelected.data);
			}
		}
	}


	/// <summary>
	/// Maps an item type to its service lookup; an unknown type logs a warning and returns null,
	/// which FilterData skips.
	/// </summary>
	private ICustomizationData GetItemData(UserItemType type, int id)
	{
		ICustomizationData data;

		switch (type)
		{
			case UserItemType.Character:
				data = customizationService_.GetCharacterData(id);
				break;
			case UserItemType.Pet:
				data = customizationService_.GetPetData(id);
				break;
			case UserItemType.DeathAnimation:
				data = customizationService_.GetDeathAnimationData(id, 0);
				break;
			case UserItemType.House:
				data = customizationService_.GetHouseData(id);
				break;
			case UserItemType.Background:
				data = customizationService_.GetBackgroundData(id);
				break;
			case UserItemType.LobbyIcon:
				data = customizationService_.GetLobbyIconData(id);
				break;
			default:
				Debug.LogWarningFormat("Unhandled UserItemType: {0}", type);
				data = null;
				break;
		}

		return data;
	}

	/// <summary>
	/// Stores the id in the field for the current category; an unknown category returns before the
	/// sound, the save and the event.
	/// </summary>
	private void SelectData(ICustomizationData data)
	{
		switch (customizationType_)
		{
			case Customization.CustomizationType.Character:
				selections_.character = data.id;
				break;
			case Customization.CustomizationType.Pet:
				selections_.pet = data.id;
				break;
			case Customization.CustomizationType.DeathAnimation:
				selections_.deathAnimation = data.id;
				break;
			case Customization.CustomizationType.Background:
				selections_.background = data.id;
				break;
			case Customization.CustomizationType.House:
				selections_.house = data.id;
				break;
			case Customization.CustomizationType.LobbyIcon:
				selections_.lobbyIcon = data.id;
				break;
			default:
				Debug.LogWarningFormat("Unhandled customization type: {0}", customizationType_);
				return;
		}

		PlaySound("Sound/Common/ClickSound");

		selectedId_ = data.id;
		userService_.SaveSelections();
		OnSelectCustomizationItem(customizationType_, data.id);
	}

	private void CreateCharacterRenderer(int id)
	{
		CreateRenderer(customizationService_.GetCharacterData(id), selections_.character);
	}

	private void CreatePetRenderer(int id)
	{
		CreateRenderer(customizationService_.GetPetData(id), selections_.pet);
	}

	/// <summary>
	/// Death animation data is looked up with the currently selected character id as its second
	/// argument.
	/// </summary>
	private void CreateDeathAnimationRenderer(int id)
	{
		int characterId = selections_.character;
		CreateRenderer(customizationService_.GetDeathAnimationData(id, characterId), selections_.deathAnimation);
	}

	private void CreateHouseRenderer(int id)
	{
		CreateRenderer(customizationService_.GetHouseData(id), selections_.house);
	}

	private void CreateBackgroundRenderer(int id)
	{
		CreateRenderer(customizationService_.GetBackgroundData(id), selections_.background);
	}

	private void CreateLobbyIconRenderer(int id)
	{
		CreateRenderer(customizationService_.GetLobbyIconData(id), selections_.lobbyIcon);
	}

	/// <summary>
	/// Parents with worldPositionStays false so the grid layout places it. The listener is attached
	/// before isOn is set for the current selection, but the item is added to gridItems only at the
	/// end. So that first change finds no item in OnToggleSelect and does not save again. The item
	/// stays hidden until LoadPage shows its page.
	/// </summary>
	private void CreateRenderer(ICustomizationData data, int selectedId)
	{
		CustomizationSelectionListItem itemRenderer = Instantiate(gridRendererPrefab);
		itemRenderer.gameObject.SetActive(true);
		itemRenderer.transform.SetParent(grid.transform, false);
		itemRenderer.data = data;
		itemRenderer.toggle.group = toggleGroup;

		itemRenderer.toggle.onValueChanged.AddListener(delegate (bool isOn)
		{
			if (isOn)
			{
				OnToggleSelect(itemRenderer.toggle);
			}
		});

		if (data.id == selectedId)
		{
			itemRenderer.toggle.isOn = true;
			selectedId_ = selectedId;
		}

		itemRenderer.gameObject.SetActive(false);
		gridItems.Add(itemRenderer);
	}

	/// <summary>
	/// Keeps owned entries (count above zero) whose data resolves. The filter is a current-culture,
	/// case-insensitive substring match, and entries with an empty name always pass. Chronological
	/// sorts by id descending; Alphabetical sorts by name ignoring case, then by id ascending.
	/// </summary>
	private void FilterData(UserItemType type, int selectedIdx)
	{
		Debug.Log("selected idx = " + selectedIdx);
		int numberGridSlots = Columns * Rows;
		Dictionary<int, int> map = inventory_[type];
		Debug.Log("owned # items = " + map.Count);

		filteredData_.Clear();

		List<ICustomizationData> unfiltered = new List<ICustomizationData>();
		foreach (KeyValuePair<int, int> entry in map)
		{
			if (entry.Value > 0)
			{
				ICustomizationData data = GetItemData(type, entry.Key);
				if (data != null)
				{
					unfiltered.Add(data);
				}
			}
		}

		if (!string.IsNullOrEmpty(filterText_))
		{
			filteredData_ = unfiltered.FindAll(data =>
			{
				int index = string.IsNullOrEmpty(data.Name) ? -1 : data.Name.IndexOf(filterText_, StringComparison.CurrentCultureIgnoreCase);
				return string.IsNullOrEmpty(data.Name) || (index >= 0);
			});
		}
		else
		{
			filteredData_ = unfiltered;
		}

		if (Sorting == SortOrder.Chronological)
		{
			filteredData_.Sort((a, b) => { return b.id.CompareTo(a.id); });
		}
		else if (Sorting == SortOrder.Alphabetical)
		{
			filteredData_.Sort(delegate (ICustomizationData a, ICustomizationData b)
			{
				int compareStringValue = String.Compare(a.Name, b.Name, true);
				if (compareStringValue != 0)
					return compareStringValue;

				return a.id - b.id;
			});
		}

		// Extra entries are appended after sorting, so they stay at the end. Character and House
		// add the id -3 entry when more than one item is owned. Pet always adds the id -2 entry
		// and adds the id -3 entry on the same condition. These extras use an invariant-culture
		// filter match.
		switch (type)
		{
			case UserItemType.Character:
				if (map.Count > 1)
				{
					ICustomizationData random = GetItemData(UserItemType.Character, -3);
					if (string.IsNullOrEmpty(filterText_))
					{
						filteredData_.Add(random);
					}
					else if (random.Name.Contains(filterText_, StringComparison.InvariantCultureIgnoreCase))
					{
						filteredData_.Add(random);
					}
				}
				break;

			case UserItemType.Pet:
				ICustomizationData none = GetItemData(UserItemType.Pet, -2);
				if (string.IsNullOrEmpty(filterText_))
				{
					filteredData_.Add(none);
				}
				else if (none.Name.Contains(filterText_, StringComparison.InvariantCultureIgnoreCase))
				{
					filteredData_.Add(none);
				}

				if (map.Count > 1)
				{
					ICustomizationData randomPet = GetItemData(UserItemType.Pet, -3);
					if (string.IsNullOrEmpty(filterText_))
					{
						filteredData_.Add(randomPet);
					}
					else if (randomPet.Name.Contains(filterText_, StringComparison.InvariantCultureIgnoreCase))
					{
						filteredData_.Add(randomPet);
					}
				}
				break;
			case UserItemType.House:
				if (map.Count > 1)
				{
					ICustomizationData random = GetItemData(UserItemType.House, -3);
					if (string.IsNullOrEmpty(filterText_))
					{
						filteredData_.Add(random);
					}
					else if (random.Name.Contains(filterText_, StringComparison.InvariantCultureIgnoreCase))
					{
						filteredData_.Add(random);
					}
				}
				break;
		}
		// For example, 23 entries with 10 slots give ceil(2.3) = 3 pages.
		totalPages = Mathf.CeilToInt((float)filteredData_.Count / numberGridSlots);
	}

	public void HandleOnButtonClearFilterClick()
	{
		PlaySound("Sound/Common/ClickSound");
		ClearFilterText();
	}

	public void HandleToggleFilter()
	{
		PlaySound("Sound/Common/ClickSound");
		filterPanel.gameObject.SetActive(!filterPanel.gameObject.activeSelf);
	}

	public void HandleToggleSortTypeChronological(bool isSet)
	{
		PlaySound("Sound/Common/ClickSound");
		if (isSet)
		{
			Sorting = SortOrder.Chronological;
		}
	}

	public void HandleToggleSortTypeAlphabetical(bool isSet)
	{
		PlaySound("Sound/Common/ClickSound");
		if (isSet)
		{
			Sorting = SortOrder.Alphabetical;
		}
	}

	/// <summary>
	/// Does nothing when already empty; otherwise it clears the input field and sets the property,
	/// which rebuilds the grid.
	/// </summary>
	private void ClearFilterText()
	{
		if (FilterText != string.Empty)
		{
			filterTextInput.text = string.Empty;
			FilterText = string.Empty;
		}
	}

	/// <summary>
	/// Turning a pip on fires its listener, which loads the page. With one pip or none, only the
	/// arrows are updated.
	/// </summary>
	protected void SwitchPage(int page)
	{
		if (pips_.Count > 1)
		{
			pips_[page - 1].isOn = true;
		}
		SetNavButtons(page);
	}
	/// <summary>
	/// An arrow is visible and clickable only when a page exists in its direction.
	/// </summary>
	private void SetNavButtons(int page)
	{
		if (totalPages > 1)
		{
			PipLeft.image.color = page > 1 ? OPAQUE : TRANSPARENT;
			PipRight.image.color = page < totalPages ? OPAQUE : TRANSPARENT;
			PipLeft.interactable = page > 1;
			PipRight.interactable = page < totalPages;
		}
		else
		{
			PipLeft.image.color = TRANSPARENT;
			PipRight.image.color = TRANSPARENT;
			PipLeft.interactable = false;
			PipRight.interactable = false;
		}
	}

	/// <summary>
	/// Replaces all pip objects; pips are created only for two or more pages, and each captures its
	/// own one-based pageNum. The paging container is hidden for a single page.
	/// </summary>
	protected void SetPips(int count)
	{
		foreach (Transform pipObj in PipContainer)
		{
			Destroy(pipObj.gameObject);
		}
		pips_.Clear();
		if (count > 1)
		{
			for (int pip = 0; pip < count; ++pip)
			{
				ToggleCustomClick newPip = Instantiate(PipPrefab);
				newPip.GetComponent<RectTransform>().SetParent(PipContainer, false);
				newPip.group = PipContainer.GetComponent<ToggleGroup>();
				int pageNum = pip + 1;
				newPip.OnToggleClicked += new Action<ToggleCustomClick>(OnToggleClick);
				newPip.onValueChanged.AddListener(delegate (bool isOn)
				{
					if (isOn)
					{
						LoadPage(pageNum);
						SetNavButtons(pageNum);
					}
				});
				pips_.Add(newPip);
			}
		}
		PagingContainer.gameObject.SetActive(count > 1);
	}

	/// <summary>
	/// The bounds check makes this do nothing when no pips exist.
	/// </summary>
	private void SetPip(int pipIndex)
	{
		Debug.LogFormat("SetPip: {0}", pipIndex);
		if (pips_.Count > pipIndex && pips_[pipIndex] != null)
		{
			pips_[pipIndex].isOn = true;
		}
	}
	/// <summary>
	/// Since pips are zero-based, pips_[currentPage] is the next page's pip.
	/// </summary>
	public void HandleClickNextPage()
	{
		PlaySound("Sound/Common/ClickSound");
		if (pips_[currentPage] != null)
			SwitchPage(++currentPage);
	}
	/// <summary>
	/// pips_[currentPage - 2] is the previous page's pip.
	/// </summary>
	public void HandleClickPreviousPage()
	{
		PlaySound("Sound/Common/ClickSound");
		if (pips_[currentPage - 2] != null)
			SwitchPage(--currentPage);
	}

	/// <summary>
	/// Subscribed to each pip's OnToggleClicked; it only plays the click sound.
	/// </summary>
	public void OnToggleClick(ToggleCustomClick toggle)
	{
		PlaySound("Sound/Common/ClickSound");
	}

	/// <summary>
	/// Destroying the popup object runs OnDisable first, which stops coroutines and destroys the
	/// grid items.
	/// </summary>
	public void OnClickClose()
	{
		PlaySound("Sound/Common/ClickSound");
		Destroy(gameObject);
	}
	#endregion
}
