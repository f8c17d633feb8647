/*
 * Drives a popup where the user moves scroll items between an inventory grid and an equipped grid.
 * On enable it reads the scroll quantities and a copy of the saved scroll selections from the user
 * service. It then builds one list-item renderer per equipped slot and one per owned scroll.
 * Turning on an item in either grid clears the other grid's toggles, records the selected id, and
 * sets the instruction text and action button. The action button equips into, or unequips from,
 * the local copy and the shared selections object together, saves, and rebuilds the equipped grid.
 * Slots holding -2 are treated as open throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static SalemLWF;

public class CustomizationScrollPopupController : UIController
{
    [Header("Group")]
    public AutoExpandGridLayoutGroup    inventoryItemLayoutGroup;
    public AutoExpandGridLayoutGroup    equippedItemLayoutGroup;
    public ToggleGroup                  inventoryToggleGroup;
    public ToggleGroup                  equippedToggleGroup;

    [Header("Grid")]
    public CustomizationSelectionListItem gridRendererPrefab;
    public Scrollbar                      inventoryScrollbar;

    [Header("UI")]
    public Button                       actionButton;
    public TextMeshProUGUI              buttonText;
    public TextMeshProUGUI              instructionText;
    public GameObject                   noScrollsNoticePanel;

    [Header("Pop In")]
    public GameObject                   DialogPanel;

    /// <summary>
    /// Cached from the user service in OnEnable. Equipping and unequipping write
    /// selections_.scrolls directly, so that is the object SaveSelections persists.
    /// </summary>
    private UserInventory               inventory_;
    private UserSelections              selections_;

    /// <summary>
    /// Only entries with a quantity above zero get a renderer in BuildInventoryDisplay.
    /// </summary>
    private Dictionary<int, int>        inventoryItems_;        // {key = id, value = quantity}
    /// <summary>
    /// Copy of selections_.scrolls, kept index-aligned with it by EquipScroll and UnequipScroll.
    /// Entries of -2 are open slots, and each still gets a renderer in the equipped grid.
    /// </summary>
    private List<int>                   equippedScrolls_;

    /// <summary>
    /// Renderers currently parented under each grid, kept so handlers can find one by toggle or id
    /// and so rebuilds and OnDisable can destroy them.
    /// </summary>
    private List<CustomizationSelectionListItem> ownedItems 	= new List<CustomizationSelectionListItem>();
    private List<CustomizationSelectionListItem> equippedItems	= new List<CustomizationSelectionListItem>();

    /// <summary>
    /// Id of the last item turned on in either grid. OnActionButtonClick chooses unequip or equip
    /// by whether this id is in equippedScrolls_.
    /// </summary>
    private int                         selectedId_;

    /// <summary>
    /// Invoked by OnClickClose just before the popup destroys itself; the empty default delegate
    /// lets it run with no subscribers.
    /// </summary>
    public Action OnScrollSelectionPopupClose                   = delegate { };

    /// <summary>
    /// Only waits for service initialization and does no setup itself; all view setup happens in
    /// OnEnable.
    /// </summary>
    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }
    
    private void OnEnable()
    {
        // While services are not ready the cached fields stay unset, and InvalidateView would skip
        // both grids because inventoryItems_ is null.
        if (!GlobalServiceLocator.IsReady)
        {
            return;
        }

        inventory_ = GlobalServiceLocator.UserService.Inventory;
        selections_ = GlobalServiceLocator.UserService.Selections;

        inventoryItems_ = inventory_[UserItemType.Scroll];
        // Copied into a new list rather than aliased, so each change is written to both lists
        // explicitly.
        equippedScrolls_ = new List<int>(selections_.scrolls);
        
        InvalidateView();
    }

    private void OnDisable()
    {
        // Destroys every renderer on disable, so the next OnEnable rebuilds both grids from
        // current service state.
        StopAllCoroutines();
        ClearInventoryGridItems();
        ClearEquippedGridItems();
    }

    public void ShowPopup()
    {
        gameObject.SetActive(true);
    }

    private void OnValidate()
    {
        // Lets inspector edits during play trigger a full rebuild, but only once selections have
        // been loaded.
        if (Application.isPlaying && selections_ != null)
        {
            InvalidateView();
        }
    }

    /// <summary>
    /// Always hides the action button and resets the instruction, since any earlier selection no
    /// longer applies. The equipped grid is rebuilt on every call. The inventory grid is rebuilt
    /// only on a full rebuild, because after an action UpdateInventoryItemDisplay has already shown
    /// or hidden the one affected item.
    /// </summary>
    private void InvalidateView(bool isFullRebuild = true)
    {
        actionButton.gameObject.SetActive(false);

        if (inventoryItems_ != null)
        {
            Debug.Log("owned # items = " + inventoryItems_.Count);
            ShowEquippedScrolls();
            if (isFullRebuild) 
            { 
                BuildInventoryDisplay();
            }
        }

        instructionText.SetText(l10n("GUI_SCROLL_SELECTION_SELECT_SCROLL"));
    }

    /// <summary>
    /// Owned scrolls that are already equipped still get a renderer, but start hidden so
    /// unequipping can reveal them without a rebuild. showList becomes true only if some owned
    /// scroll is not equipped. For example, owning ids 5 and 7 with both equipped shows the
    /// no-scrolls notice.
    /// </summary>
    private void BuildInventoryDisplay()
    {
        noScrollsNoticePanel.SetActive(false);
        ClearInventoryGridItems();

        bool showList = false;
        foreach (var item in inventoryItems_)
        {
            if (item.Value > 0)
            {
                var equipped = equippedScrolls_.Contains(item.Key);
                CreateInventoryScrollRenderer(item.Key, equipped);
                showList |= !equipped;
            }
        }

        inventoryScrollbar.value = 1.0f;
        noScrollsNoticePanel.SetActive(!showList);
    }

    /// <summary>
    /// Hides the item once it is equipped and shows it once it is unequipped. When it reappears,
    /// inventory toggles are cleared so no stale selection stays on. An id with no inventory
    /// renderer changes nothing.
    /// </summary>
    private void UpdateInventoryItemDisplay(int id)
    {
        var item = ownedItems.Find(f => f.data.id == id);
        if (item != null)
        {
            var showItem = !equippedScrolls_.Contains(id);
            item.gameObject.SetActive(showItem);

            if (showItem && inventoryToggleGroup.AnyTogglesOn())
            {
                inventoryToggleGroup.SetAllTogglesOff(true);
            }
        }
    }

    private void ShowEquippedScrolls()
    {
        ClearEquippedGridItems();

        // Open slots (-2) get a renderer too, so the grid always shows one cell per slot.
        foreach (var id in equippedScrolls_)
        {
            CreateEquippedScrollRenderer(id);
        }
    }

    /// <summary>
    /// Unlike equipped renderers, an inventory renderer can start hidden. The listener closure
    /// captures itemRenderer so the handler can look the item up by its toggle.
    /// </summary>
    private void CreateInventoryScrollRenderer(int id, bool hideRenderer = false)
    {
        var itemRenderer                    = GameObject.Instantiate(gridRendererPrefab) as CustomizationSelectionListItem;
        itemRenderer.gameObject.SetActive(true);

        itemRenderer.transform.SetParent(inventoryItemLayoutGroup.transform, false);
        var data = GlobalServiceLocator.CustomizationService.GetScrollData(id);

        itemRenderer.data               = data;
        itemRenderer.toggle.group       = inventoryToggleGroup;
        // The bool argument is ignored; the handler rereads toggle.isOn, so a toggle turning off
        // does nothing.
        itemRenderer.toggle.onValueChanged.AddListener((bool a) => OnInventoryToggleSelect(itemRenderer.toggle));

        itemRenderer.gameObject.SetActive(!hideRenderer);

        ownedItems.Add(itemRenderer);
    }

    private void CreateEquippedScrollRenderer(int id)
    {
        var itemRenderer                    = GameObject.Instantiate(gridRendererPrefab) as CustomizationSelectionListItem;
        itemRenderer.gameObject.SetActive(true);

        itemRenderer.transform.SetParent(equippedItemLayoutGroup.transform, false);
        var data = GlobalServiceLocator.CustomizationService.GetScrollData(id);

        itemRenderer.data               = data;
        itemRenderer.toggle.group       = equippedToggleGroup;
        itemRenderer.toggle.onValueChanged.AddListener((bool a) => OnEquippedToggleSelect(itemRenderer.toggle));

        equippedItems.Add(itemRenderer);
    }

    /// <summary>
    /// Reacts only to a toggle turning on. Clearing the equipped group keeps at most one item
    /// selected across both grids. The turn-off notifications this sends stop at the isOn check.
    /// </summary>
    private void OnInventoryToggleSelect(Toggle toggle)
    {
        if (toggle.isOn)
        {
            PlaySound("Sound/Common/ClickSound");
            var toggleItem          = ownedItems.Find(f => f.toggle == toggle);
            if (toggleItem != null)
            {
                SelectInventoryData(toggleItem.data);   
            }

            if (equippedToggleGroup.AnyTogglesOn())
            {
                equippedToggleGroup.SetAllTogglesOff(true);
            }
        }
    }

    private void OnEquippedToggleSelect(Toggle toggle)
    {
        if (toggle.isOn)
        {
            PlaySound("Sound/Common/ClickSound");
            var toggleItem          = equippedItems.Find(f => f.toggle == toggle);
            if (toggleItem != null)
            {
                SelectEquippedData(toggleItem.data);
            }

            if (inventoryToggleGroup.AnyTogglesOn())
            {
                inventoryToggleGroup.SetAllTogglesOff(true);
            }
        }
    }

	/// <summary>
	/// With no -2 slot left, the max-equipped message shows and no action is offered. Otherwise
	/// CanEquip chooses between the equip prompt and the too-similar message, with %scroll%
	/// replaced by the item name.
	/// </summary>
	private void SelectInventoryData(ICustomizationData data)
	{
        selectedId_ = data.id;
        if (equippedScrolls_.Contains(-2))
        {
            var scrollData = GlobalServiceLocator.CustomizationService.GetScrollData(selectedId_);
            if (CanEquip(scrollData))
            {
                actionButton.gameObject.SetActive(true);
                instructionText.SetText(l10n("GUI_SCROLL_SELECTION_EQUIP_SCROLL").Replace("%scroll%", data.Name));
                buttonText.SetText(l10n("GUI_SCROLL_SELECTION_EQUIP_LABEL"));
            }
            else
            {
                actionButton.gameObject.SetActive(false);
                instructionText.SetText(l10n("GUI_SCROLL_SELECTION_TOO_SIMILAR_SCROLL").Replace("%scroll%", data.Name));    
            }
        }
        else
        {
            actionButton.gameObject.SetActive(false);
            instructionText.SetText(l10n("GUI_SCROLL_SELECTION_MAX_EQUIPPED"));
        }
    }

    private void SelectEquippedData(ICustomizationData data)
    {
        selectedId_ = data.id;
        // Selecting an open slot offers no action and restores the default instruction.
        if (data.id == -2)
        {
            actionButton.gameObject.SetActive(false);
            instructionText.SetText(l10n("GUI_SCROLL_SELECTION_SELECT_SCROLL"));
        }
        else
        {
            actionButton.gameObject.SetActive(true);
            instructionText.SetText(l10n("GUI_SCROLL_SELECTION_UNEQUIP_SCROLL").Replace("%scroll%", data.Name));
            buttonText.SetText(l10n("GUI_SCROLL_SELECTION_UNEQUIP_LABEL"));
        }
    }

    /// <summary>
    /// The local list changes first, then selections are saved, then the inventory item's
    /// visibility follows the new state, and only the equipped grid is rebuilt. Example: with slots
    /// [4,-2,-2], choosing owned scroll 7 gives [4,7,-2], saves, and hides scroll 7 in the
    /// inventory.
    /// </summary>
    public void OnActionButtonClick()
	{
        PlaySound("Sound/Common/ClickSound");        
        if (equippedScrolls_.Contains(selectedId_))
        {
            UnequipScroll();
        }
        else
        {
            EquipScroll();
        }
        GlobalServiceLocator.UserService.SaveSelections();
        UpdateInventoryItemDisplay(selectedId_);
        InvalidateView(false);
    }

    /// <summary>
    /// Rechecks CanEquip, then fills the first -2 among indices 0 to 2 in both lists. If none of
    /// those holds -2, nothing changes.
    /// </summary>
    private void EquipScroll()
    {
        var data = GlobalServiceLocator.CustomizationService.GetScrollData(selectedId_);
        if (data != null && CanEquip(data))
        {
            for (var i = 0; i < 3; i++)
            {
                if (equippedScrolls_[i] == -2)
                {
                    equippedScrolls_[i] = data.id;
                    selections_.scrolls[i] = data.id;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the selected id and appends -2, shifting later scrolls left so open slots stay at
    /// the end. The whole list is then copied back into selections_.scrolls by index. Example:
    /// [4,7,9] minus 4 becomes [7,9,-2].
    /// </summary>
    private void UnequipScroll()
    {
        var index = equippedScrolls_.FindIndex(listItem => listItem == selectedId_);
        if (index > -1)
        {
            equippedScrolls_.RemoveAt(index);
            equippedScrolls_.Add(-2);

            var counter = 0;
            foreach (var id in equippedScrolls_)
            {
                selections_.scrolls[counter] = id;
                counter++;
            }
        }
    }

    /// <summary>
    /// Returns false for null data, when no slot is open, for a negative id, for an id already
    /// equipped, or when any equipped scroll has the same Role. Each equipped id's data is fetched
    /// from the customization service for the role comparison.
    /// </summary>
    private bool CanEquip(CustomizationScrollData data)
    {
        var result = true;
        if (data == null)
        {
            result = false;
        }
        else
        {
            var role = data.Role;
            if (equippedScrolls_.Contains(-2) && data.id >= 0)
            {
                if (equippedScrolls_.Contains(data.id))
                {
                    result = false;
                }
                else
                {
                    var service = GlobalServiceLocator.CustomizationService;
                    foreach (var id in equippedScrolls_)
                    {
                        if (id != -2)
                        {
                            var targetData = service.GetScrollData(id);
                            if (targetData.Role == role)
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                result = false;
            }
        }
        return result;
    }

    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        // Raises the close callback before destroying the GameObject; the destruction then runs
        // OnDisable's cleanup.
        OnScrollSelectionPopupClose();
        Destroy(this.gameObject);
    }

    private void ClearInventoryGridItems()
    {
        // Destroy is deferred until the end of the frame, so the list is cleared right away to
        // keep lookups from finding these renderers.
        for (var counter = 0;  counter < ownedItems.Count;  counter++)
        {
            Destroy(ownedItems[counter].gameObject);
        }
        ownedItems.Clear();
    }

    private void ClearEquippedGridItems()
    {
        for (var counter = 0;  counter < equippedItems.Count;  counter++)
        {
            Destroy(equippedItems[counter].gameObject);
        }
        equippedItems.Clear();
    }

    //--------------------------update---------------
	private void Update()
	{
	}
}
