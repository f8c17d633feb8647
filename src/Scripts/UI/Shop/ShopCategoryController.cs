/*
 * Base for a shop category page that holds the filter text, the hide-owned flag, the sort order
 * and the current page, and reacts to each change. Changing the filter, hide-owned or sorting
 * calls the subclass's ApplyFilter and then returns to page 1. Page moves go through SetPage,
 * which loads the page and then raises OnPageChanged. Subclasses report the page count through
 * TotalPages, which raises OnPageCountChanged only when the count differs.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public abstract class ShopCategoryController : UIController
{
	public enum SortOrder { Alphabetical = 1, Chronological = 2 };

	public Shop.Category Category;
	public bool HasPages = true;

	/// <summary>
	/// Both start as empty lambdas, so they can be invoked even when nothing has subscribed.
	/// </summary>
	public Action<int> OnPageChanged = (a) => {};
	public Action<int> OnPageCountChanged = (a) => {};

	public int Columns = 4;
	public int Rows = 2;

	[HideInInspector]
	public OnItemSelectedEvent OnItemSelected = new OnItemSelectedEvent();

	private SortOrder sortingOrder_ = SortOrder.Chronological;
	private bool hideOwned_ = true;
	private string filter_ = "";
	private int page_ = 1;
	private int totalPages_;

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

				ApplyFilter();
				SetPage(1);
			}
		}
	}

	public bool HideOwned
	{
		get
		{
			return hideOwned_;
		}

		set
		{
			if (value != hideOwned_)
			{
				hideOwned_ = value;

				ApplyFilter();
				SetPage(1);
			}
		}
	}

	public int TotalPages
	{
		get
		{
			return totalPages_;
		}

		protected set
		{
			if (totalPages_ != value)
			{
				totalPages_ = value;
				OnPageCountChanged(totalPages_);
			}
		}
	}

	public string Filter
	{
		get
		{
			return filter_;
		}

		set
		{
			if (filter_ != value)
			{
				filter_ = value;

				ApplyFilter();
				SetPage(1);
			}
		}
	}

	public int CurrentPage
	{
		get
		{
			return page_;
		}

		// There is no range check here; NextPage and PreviousPage keep the value within 1 to
		// TotalPages.
		set
		{
			if (page_ != value)
			{
				SetPage(value);
			}
		}
	}

	/// <summary>
	/// Writes the three settings without calling ApplyFilter or SetPage, so they take effect on the
	/// next Load, which applies the filter itself.
	/// </summary>
	public void SetFilterAndHiddenStatusWithoutRefresh(string filter, bool hideOwned, SortOrder sortOrder)
	{
		if (filter_ != filter)
		{
			filter_ = filter;
		}

		if (hideOwned_ != hideOwned)
		{
			hideOwned_ = hideOwned;
		}

		if (sortingOrder_ != sortOrder)
		{
			sortingOrder_ = sortOrder;
		}
	}

	public abstract void Load(Shop.Category category, int page = 1);

	protected abstract void LoadPage(int page);

	protected abstract void ApplyFilter();

	public void NextPage()
	{
		if (CurrentPage < TotalPages)
		{
			CurrentPage++;
		}
	}

	public void PreviousPage()
	{
		if (CurrentPage > 1)
		{
			CurrentPage--;
		}
	}

	public abstract void LayoutGrid();

	protected void SetPage(int page)
	{
		page_ = page;
		LoadPage(page_);
		OnPageChanged(page_);
	}

	[System.Serializable]
	public class OnItemSelectedEvent : UnityEvent<Shop.CategoryType, int>
	{
	}
}
