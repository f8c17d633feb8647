/*
 * Holds the graveyard target rows, creates each from a row prefab plus an action panel prefab, and
 * orders them by the players' death order. RefreshList updates every row's visibility and contents
 * and then re-sorts. RefreshTarget does the same for one player's row without sorting. The filter
 * properties and ResetFilter all end in RefreshList, and each row refresh rebuilds the tag sets,
 * so rows are tested only against the Graveyard tag whatever the filter flags hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraveyardTargetMenuListController : ListController<Target>
{
    public GraveyardTargetMenuItemController TargetListItemPrefab;

    /// <summary>
    /// Built over listItems with TargetListItemComparer; SortByDeathOrder runs it.
    /// </summary>
    private DisplayListSorter<ListItem<Target>> listItemSorter;
    /// <summary>
    /// Passed to Tags.Matches as its first and third arguments. RefreshListItem clears and refills
    /// both sets for every row.
    /// </summary>
    private HashSet<PlayerTag> allTagFilter_ = new HashSet<PlayerTag>();
    private HashSet<PlayerTag> noneTagFilter_ = new HashSet<PlayerTag>();

    private bool filterByAlive_;
    private bool filterTargetable_;
    private bool filterByDead_;

    private GraveyardTargetMenuListController()
    {
        listItemSorter = new DisplayListSorter<ListItem<Target>>(listItems, TargetListItemComparer);
    }

    public event Action<TargetEvent> OnTargetEvent;

    /// <summary>
    /// Each filter setter acts only on a real change. It resets all filters, which itself
    /// refreshes, then sets the flag, adjusts the tag sets and refreshes again.
    /// </summary>
    public bool FilterByAlive { 
        get { return filterByAlive_; }
        set {
            if (filterByAlive_ != value) {
                ResetFilter();
                filterByAlive_ = value;
                if (value) {
                    noneTagFilter_.Add(PlayerTag.Graveyard);
                }
                else {
                    noneTagFilter_.Remove(PlayerTag.Graveyard);
                }
                RefreshList();
            }
        }
    }
    public bool FilterTargetable {
        get { return filterTargetable_; }
        set {
            if (filterTargetable_ != value) {
                ResetFilter();
                filterTargetable_ = value;
                RefreshList();
            }
        }
    }
    public bool FilterByDead {
        get { return filterByDead_; }
        set {
            if (filterByDead_ != value) {
                ResetFilter();
                filterByDead_ = value;
                if (value) {
                    allTagFilter_.Add(PlayerTag.Graveyard);
                }
                else {
                    allTagFilter_.Remove(PlayerTag.Graveyard);
                }
                RefreshList();
            }
        }
    }

    private void Start()
    {
        FilterByAlive = false;
    }

    /// <summary>
    /// Restores the default flags, FilterByDead true and FilterByAlive false, by writing the fields
    /// directly. No Graveyard tag is added for them.
    /// </summary>
    public void ResetFilter()
    {
        allTagFilter_.Clear();
        noneTagFilter_.Clear();
        filterByDead_ = true;
        filterByAlive_ = false;
        RefreshList();
    }

    public void AddItem(GraveyardActionPanelController actionPanelPrefab, Target data)
    {
        // ActionPanelPrefab is set here, before the new row's Start runs, so the row can build its
        // action panel.
        GraveyardTargetMenuItemController listItem = Instantiate(TargetListItemPrefab);
        listItem.ActionPanelPrefab = actionPanelPrefab;
        // Copies into the row the handlers subscribed to this list's event at this moment.
        // Handlers added to the list later do not reach rows already created.
        listItem.OnTargetEvent += OnTargetEvent;
        ListItem<Target> newListItem = listItem.GetComponent<ListItem<Target>>();
        AddListItem(newListItem, data);
    }

    public void RefreshList()
    {
        foreach (ListItem<Target> item in listItems) {
            RefreshListItem(item);
        }
        SortByDeathOrder();
    }

    public void HideList()
    {
        foreach (ListItem<Target> item in listItems) {
            HideListItem(item);
        }
    }

    public void RefreshTarget(int position)
    {
        // Matches by zero-based player position. With no match nothing happens, and the list is
        // not re-sorted.
        ListItem<Target> target = listItems.Find(item => item.Data.Player.Position == position);
        if (target != null) {
            RefreshListItem(target);
        }
    }

    private void RefreshListItem(ListItem<Target> item)
    {
        if (item != null) {
            // The cast assumes every row is a GraveyardTargetMenuItemController; any other type
            // throws here rather than giving null.
            GraveyardTargetMenuItemController graveListItem = (GraveyardTargetMenuItemController)item;
            if (graveListItem != null) {
                // Overwrites whatever the filter properties set: the all-set becomes just
                // Graveyard and the none-set empty before the player's tags are tested.
                noneTagFilter_.Clear();
                allTagFilter_.Clear();
                allTagFilter_.Add(PlayerTag.Graveyard);
                // Matching rows are shown and refreshed; other rows are hidden and keep their old
                // contents.
                if (graveListItem.Data.Player.Tags.Matches(allTagFilter_, null, noneTagFilter_)) {
                    if (graveListItem.gameObject != null) {
                        graveListItem.gameObject.SetActive(true);
                    }
                    graveListItem.UpdateItem();
                }
                else {
                    if (graveListItem.gameObject != null) {
                        graveListItem.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void HideListItem(ListItem<Target> item)
    {
        if (item != null) {
            GraveyardTargetMenuItemController graveListItem = (GraveyardTargetMenuItemController)item;
            if (graveListItem != null) {
                graveListItem.gameObject.SetActive(false);
            }
        }
    }

    public void SortByDeathOrder()
    {
        listItemSorter.Sort();
    }

    private int TargetListItemComparer(ListItem<Target> x, ListItem<Target> y)
    {
        Target x_target = (Target)x.Data;
        Target y_target = (Target)y.Data;
        // Sorts by ascending death order: DeathOrder 1 comes before DeathOrder 3.
        return x_target.Player.DeathOrder.CompareTo(y_target.Player.DeathOrder);
    }
}
