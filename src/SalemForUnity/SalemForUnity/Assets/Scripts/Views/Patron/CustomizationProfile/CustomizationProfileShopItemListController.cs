/*
 * Fills a scrolling list with customization entries of one item type, chosen by itemType in the
 * inspector. Each enable reads that type's common data from the customization service, keeps
 * entries with non-negative ids, sorts them, and passes them with the row template to SetListData.
 * It then subscribes to purchase results. Each disable stops coroutines, unsubscribes and clears
 * the list, so the next enable rebuilds it from fresh data. An eligible purchase containing a
 * scroll or taunt of the displayed type refreshes the matching row through InvalidateListItemData.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CustomizationProfileShopItemListController : ListController<ICustomizationData>
{
    public CustomizationProfileShopListItem CustomizationProfileShopListItemTemplate;

    public UserItemType itemType = UserItemType.Scroll;

    private List<ICustomizationData> data_ = new List<ICustomizationData>();
    private UserItemType selectedItemType;

    /// <summary>
    /// Only waits for initialization. OnEnable reads the services directly.
    /// </summary>
    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }

    void OnEnable()
    {
        switch (itemType)
        {
            case UserItemType.Scroll:
                selectedItemType = UserItemType.Scroll;
                break;
            case UserItemType.Taunt:
                selectedItemType = UserItemType.Taunt;
                break;
            case UserItemType.Ticket:
                selectedItemType = UserItemType.Ticket;
                break;
            default:
                UnityEngine.Debug.LogFormat("Unrecognized UserItemType: {0}", selectedItemType);
                break;
        }

        Dictionary<int, ICustomizationData> commonItemData = GlobalServiceLocator.CustomizationService.GetCommonData(selectedItemType);
        BuildScrollingList(commonItemData);

        // Removing before adding leaves exactly one subscription from this list, even if OnEnable
        // runs again.
        RemoveListeners();
        GlobalServiceLocator.ShopService.OnProductPurchaseResult += HandleOnProductPurchaseResult;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        RemoveListeners();
        // Empties the base list's rows. They are rebuilt on the next enable.
        Clear();
    }

    private void OnDestroy()
    {
        RemoveListeners();
    }

    void RemoveListeners()
    {
        // Guards the unsubscribe for the case where the shop service is null.
        if (GlobalServiceLocator.ShopService != null)
        {
            GlobalServiceLocator.ShopService.OnProductPurchaseResult -= HandleOnProductPurchaseResult;
        }
    }

    void BuildScrollingList(Dictionary<int, ICustomizationData> commonItemData)
    {
        // Cleared first so entries from an earlier enable don't accumulate.
        data_.Clear();
        foreach (var entry in commonItemData)
        {
            // Server should not have control over default (-1) scrolls and taunts.
            if (entry.Value.id >= 0)
            {
                data_.Add(entry.Value);
            }
        }

        SortData();

        SetListData(data_, CustomizationProfileShopListItemTemplate);

        // Resets the scroll position after every rebuild.
        scrollBar.value = 1f;
    }

    void SortData()
    {
        // Orders shop-available items first, then by name A–Z ignoring case, then by ascending id.
        // For example, an unavailable "Apple" sorts after an available "zebra", and two available
        // "Rose" entries with ids 7 and 3 come out as 3, then 7.
        data_.Sort((a, b) =>
        {
            bool a_exists = GlobalServiceLocator.ShopService.ItemExists(a.ShopCategoryType, a.id);
            bool b_exists = GlobalServiceLocator.ShopService.ItemExists(b.ShopCategoryType, b.id);

            // Sort first by whether the item exists in the shop (True > False).
            int comparison = b_exists.CompareTo(a_exists);
            if (comparison != 0)
            {
                return comparison;
            }

            // Sort alphabetically ignoring case.
            comparison = string.Compare(a.Name, b.Name, true);
            if (comparison != 0)
            {
                return comparison;
            }

            // Sort finally by id.
            return (a.id - b.id);
        });
    }

    


    // Shop Stuff
    private void HandleOnProductPurchaseResult(ProductPurchaseResult result)
    {
        // Only Eligible results are examined, and only scroll or taunt items matching
        // selectedItemType refresh a row.
        ProductPurchaseResult.ResultCode resultCode = result.Code;
        if (resultCode == ProductPurchaseResult.ResultCode.Eligible)
        {
            foreach (var item in result.Items)
            {
                // Purchased Scroll
                if (item.Type == (int)UserItemType.Scroll && selectedItemType == UserItemType.Scroll)
                {                
                    // If the purchased id has no row, the loop stops. Otherwise the first matching
                    // row is refreshed and the handler returns, so later items in the same result
                    // are not examined.
                    ICustomizationData itemData = data_.Find((f) => f.id == item.Id);
                    if (itemData == null) break;
                    InvalidateListItemData(itemData);
                    return;
                }

                // Purchased Taunt
                if (item.Type == (int)UserItemType.Taunt && selectedItemType == UserItemType.Taunt)
                {
                    ICustomizationData itemData = data_.Find((f) => f.id == item.Id);
                    if (itemData == null) break;
                    InvalidateListItemData(itemData);
                    return;
                }
            }
        }
    }
}
