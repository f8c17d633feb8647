/*
 * Shows one category's common items in a paged grid of Columns × Rows reusable item slots. Load
 * fetches the category's items and drops promotion types that do not belong on the current
 * platform. ApplyFilter then filters, sorts and counts pages, after which LayoutGrid builds the
 * slots and SetPage fills them. LoadPage binds each visible slot's click to OnItemSelected, so the
 * hosting view learns which item was picked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopCommonCategoryController : ShopCategoryController
{
	public RectTransform ItemContainer;
	public ShopItemController ItemPrefab;

	private List<ShopItemController> itemControllers_ = new List<ShopItemController>();

	private List<Shop.CommonItemData> data_;
	private List<Shop.CommonItemData> filteredData_;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
	}

	public override void Load(Shop.Category category, int page = 1)
	{
		Category = category;
		Dictionary<int, Shop.CommonItemData> collection = GlobalServiceLocator.ShopService.GetCommonData(category.Type);
		data_ = new List<Shop.CommonItemData>(collection.Values);

		// Mobile hides the mobile and Steam product promos; other platforms hide only the Steam
		// DLC promo.
		if (GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			data_ = data_.FindAll(delegate (Shop.CommonItemData data)
			{
				return ((data.PromotionalItemType != (int) Shop.CommonItemData.PromotionType.MOBILE_PRODUCT_PROMO)
					&& (data.PromotionalItemType != (int) Shop.CommonItemData.PromotionType.STEAM_PRODUCT_PROMO));
			});
		}

		else
		{
			data_ = data_.FindAll(delegate (Shop.CommonItemData data)
			{
				return (data.PromotionalItemType != (int) Shop.CommonItemData.PromotionType.STEAM_DLC_PROMO);
			});
		}

		filteredData_ = new List<Shop.CommonItemData>(data_);

		ApplyFilter();
		LayoutGrid();

		// Min bound for the page is 1.
		if (page > TotalPages && TotalPages > 0)
		{
			page = TotalPages;
		}
		else if (page < 1)
		{
			page = 1;
		}

		// A request past the last page lands on the last one. With zero pages the page is left as
		// given, and LoadPage then hides every slot.
		SetPage(page);
	}

	public override void LayoutGrid()
	{
		int itemCount = Columns * Rows;

		// Old slots are destroyed and new ones created, so a change to Columns or Rows takes
		// effect only after this runs.
		itemControllers_.Clear();

		foreach (RectTransform child in ItemContainer)
		{
			Destroy(child.gameObject);
		}

		for (int i = 0; i < itemCount; ++i)
		{
			ShopItemController instance = Instantiate(ItemPrefab);
			instance.GetComponent<RectTransform>().SetParent(ItemContainer, false);
			itemControllers_.Add(instance);
		}
	}

	protected override void ApplyFilter()
	{
		int itemCount = Columns * Rows;

		if (!string.IsNullOrEmpty(Filter))
		{
			// Case-insensitive substring match under the current culture; items with an empty or
			// null name always pass.
			filteredData_ = data_.FindAll(delegate (Shop.CommonItemData data)
			{
				int index = string.IsNullOrEmpty(data.Name) ? -1 : data.Name.IndexOf(Filter, StringComparison.CurrentCultureIgnoreCase);
				return (string.IsNullOrEmpty(data.Name) || (index >= 0));
			});
		}
		else
		{
			filteredData_ = new List<Shop.CommonItemData>(data_);
		}

		if (HideOwned)
		{
			filteredData_ = filteredData_.FindAll(
				delegate (Shop.CommonItemData data)
				{
					return !IsOwned(data);
				});
		}

		// ManualSort takes precedence over the chosen Sorting.
		if (Category.ManualSort)
		{
			filteredData_.Sort((a, b) => a.ManualSortId.CompareTo(b.ManualSortId));
		}
		else if (Sorting == SortOrder.Chronological)
		{
			// Prioritize promotional items at the start of the list.
			// Returns -1 (lower left index) for higher promo values, 1 (higher left index) otherwise. 
			filteredData_.Sort((a, b) =>
			{
				// Higher PromotionalItemType sorts first; among equal types, larger ids come
				// first.
				int value = (a.PromotionalItemType < b.PromotionalItemType) ? 1 :
							(a.PromotionalItemType > b.PromotionalItemType) ? -1 : 0;
				if (value == 0)
				{
					// Descending
					return (b.id.CompareTo(a.id));
				}
				else
				{
					return value;
				}
			});
		}
		else if (Sorting == SortOrder.Alphabetical)
		{
			// Returns -1 (lower left index) for lexicographically lower A in B, 1 otherwise. Case insensitive.
			filteredData_.Sort((a, b) => (String.Compare(a.Name, b.Name, true)));
		}

		// For example, 17 items in a 4 by 2 grid give CeilToInt(17 / 8f) = 3 pages; an empty list
		// gives 0.
		TotalPages = Mathf.CeilToInt(filteredData_.Count / (float)itemCount);
	}

	private bool IsOwned(Shop.CommonItemData data)
	{
		// Ownership is checked against the item's own category, which need not be the one being
		// shown.
		Shop.Category category = GlobalServiceLocator.ShopService.GetCategory(data.ItemCategoryType);
		return GlobalServiceLocator.UserService.IsMaxOwned(category, data.ItemCategoryType, data.id);
	}

	protected override void LoadPage(int page)
	{
		int itemCount = Columns * Rows;

		if (page <= TotalPages)
		{
			// On page 3 of that 8-slot grid, indices run from 16 to 23. Only index 16 exists, so
			// slot 0 shows it and slots 1 to 7 are hidden.
			int firstIndex = (page - 1) * itemCount;
			int secondIndex = firstIndex + itemCount;

			int i, m;

			for (i = firstIndex, m = 0; i < secondIndex; ++i, ++m)
			{
				// Slots are reused across pages, so earlier click listeners are removed before a
				// new one is bound.
				itemControllers_[m].GetComponent<Button>().onClick.RemoveAllListeners();

				if (m < itemControllers_.Count)
				{
					if (i <= filteredData_.Count - 1)
					{
						itemControllers_[m].Show();

						Shop.CommonItemData itemData = filteredData_[i];
						itemControllers_[m].GetComponent<Button>().onClick.AddListener(() =>
						{
							Debug.LogFormat("Clicked on {0}", itemData.Name);
							// Pack items report the Pack category and their PackId instead of
							// their own category and id.
							if (itemData.IsPack)
							{
								OnItemSelected.Invoke(Shop.CategoryType.Pack, itemData.PackId);
							}
							else
							{
								OnItemSelected.Invoke(Category.Type, itemData.id);
							}
						});

						itemControllers_[m].Load(filteredData_[i]);
					}
					else
					{
						itemControllers_[m].Hide();
					}
				}
			}
		}
		else
		{
			if (TotalPages == 0)
			{
				foreach (ShopItemController itemController in itemControllers_)
				{
					itemController.Hide();
				}
			}
		}
	}
}
