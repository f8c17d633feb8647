/*
 * Keeps the target menu's rows filtered and ordered. Each filter property clears all filters
 * before applying itself, so at most one filter is on at a time, and switching one off leaves none
 * on. Every change reruns RefreshList, which shows or hides each row by tags, faction and
 * targetability. RefreshList then sorts by death order under the dead filter, or by seat
 * otherwise. Rows are created through AddItem, which wires the list's OnTargetEvent subscribers
 * into each row before that row's Start runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseTargetMenuListController : ListController<Target>
{
    public BaseTargetMenuItemController TargetListItemPrefab;

    /// <summary>
    /// Both sorters work on the same listItems collection, each with its own comparer.
    /// </summary>
    private DisplayListSorter<ListItem<Target>> m_deathListItemSorter;
    private DisplayListSorter<ListItem<Target>> m_positionListItemSorter;

    private bool filterByAlive_;
    private bool filterTargetable_;
    private bool filterByFaction_;
    private bool filterByDead_;
    /// <summary>
    /// FilterByDead puts Graveyard in allTagFilter_ and FilterByAlive puts it in noneTagFilter_;
    /// these are passed as the first and third arguments of Tags.Matches.
    /// </summary>
    private HashSet<PlayerTag> allTagFilter_ = new HashSet<PlayerTag>();
    private HashSet<PlayerTag> noneTagFilter_ = new HashSet<PlayerTag>();

    public BaseTargetMenuListController()
    {
        m_deathListItemSorter = new DisplayListSorter<ListItem<Target>>(this.listItems,
            DeathTargetListItemComparer);

        m_positionListItemSorter = new DisplayListSorter<ListItem<Target>>(this.listItems,
            PositionTargetListItemComparer);
    }

    public event Action<TargetEvent> OnTargetEvent;

    public bool FilterByAlive
    {
        get
        {
            return filterByAlive_;
        }
        set
        {
            if (filterByAlive_ != value)
            {
                // Clears every other filter first, which is why setting any filter to false also
                // leaves all filters off.
                ResetFilter();

                filterByAlive_ = value;

                if (value)
                {
                    noneTagFilter_.Add(PlayerTag.Graveyard);
                }
                else
                {                    
                    noneTagFilter_.Remove(PlayerTag.Graveyard);
                }

                RefreshList();
            }
        }
    }

    public bool FilterTargetable
    {
        get
        {
            return filterTargetable_;
        }
        set
        {
            if (filterTargetable_ != value)
            {
                ResetFilter();

                filterTargetable_ = value;

                RefreshList();
            }
        }
    }

    public bool FilterByFaction
    {
        get
        {
            return filterByFaction_;
        }
        set
        {
            if (filterByFaction_ != value)
            {
                ResetFilter();

                filterByFaction_ = value;

                RefreshList();
            }
        }
    }

    public bool FilterByDead
    {
        get
        {
            return filterByDead_;
        }
        set
        {
            if (filterByDead_ != value)
            {
                // With Alive on, setting Dead to true first clears Alive and its Graveyard entry
                // in noneTagFilter_, then adds Graveyard to allTagFilter_.
                ResetFilter();

                filterByDead_ = value;

                if (value)
                {
                    allTagFilter_.Add(PlayerTag.Graveyard);
                }
                else
                {
                    allTagFilter_.Remove(PlayerTag.Graveyard);
                }

                RefreshList();
            }
        }
    }

    void Start()
    {
        // set alive filter to true by default
        this.FilterByAlive = true;
    }

    /// <summary>
    /// Clears both tag sets and all four flags, then refreshes; every filter setter calls this
    /// before setting its own flag.
    /// </summary>
    public void ResetFilter()
    {
        allTagFilter_.Clear();
        noneTagFilter_.Clear();
        
        filterByDead_ = false;
        filterByFaction_ = false;
        filterTargetable_ = false;
        filterByAlive_ = false;

        RefreshList();
    }

    public void AddItem(BaseActionPanelController actionPanelPrefab, Target data, BaseActionPanelController inlineActionPanelPrefab = null)
    {
        BaseTargetMenuItemController item = GameObject.Instantiate(TargetListItemPrefab);
        // Explicit cast: a panel prefab that is not an ActionPanelController throws
        // InvalidCastException, and the same holds for the inline prefab.
        item.ActionPanelPrefab = (ActionPanelController)actionPanelPrefab;

        // Binds a slightly different prefab, if it exists
        if (inlineActionPanelPrefab != null)
        {
            item.InlineActionPanelPrefab = (ActionPanelController)inlineActionPanelPrefab;
        }

        // Copies the list event's current subscribers into the row; handlers added to the list
        // after this call do not reach this row, and nothing is added if the event has none.
        item.OnTargetEvent += this.OnTargetEvent;
        ListItem<Target> targetMenuListItem = item.GetComponent<ListItem<Target>>();

        AddListItem(targetMenuListItem, data);
    }

    public void RefreshList()
    {
        // Every row is re-evaluated, including rows currently hidden, so changing a filter can
        // bring them back.
        foreach (ListItem<Target> listItem in listItems)
        {
            RefreshListItem(listItem);
        }

        if (filterByDead_)
        {
            this.SortByDeathOrder();
        }
        else
        {
            this.SortByPosition();
        }
    }

    /// <summary>
    /// Deactivates every row but leaves the filters untouched; the next RefreshList shows matching
    /// rows again.
    /// </summary>
    public void HideList()
    {
        foreach (ListItem<Target> listItem in listItems)
        {
            this.HideListItem(listItem);
        }
    }

    public void RefreshTarget(int position)
    {
        // Takes the first row whose player has this seat; with no match nothing changes.
        ListItem<Target> listItem = listItems.Find((item) => {
            return item.Data.Player.Position == position;
        });
        if (listItem != null)
        {
            RefreshListItem(listItem);
        }
    }

    void RefreshListItem(ListItem<Target> item)
    {
        if (item != null)
        {
            BaseTargetMenuItemController menuItem = (BaseTargetMenuItemController)item;
            if (menuItem != null)
            {
                // Starts from the tag filters; each later check can only narrow visibility.
                bool isVisible = menuItem.Data.Player.Tags.Matches(allTagFilter_, null, noneTagFilter_);
                bool isADisguisedDisguiser = false; // for card state display. default = false 

                // The DISGUISER is special. He sees players of 2 alignments at the same time:
                if (menuItem.Data.GameState.Me.IsADisguisedDisguiser())
                {
                    // ... The screw up player, because it "looks like" a NEUTRAL_EVIL and !filterByFaction_ (meaning --> no Matches() hit)
                    // to show him in "pending state" we need to use the "special state" instead.
                    if (menuItem.Data.Player.Position == menuItem.Data.GameState.Me.Position && filterByFaction_)
                    {
                        // The state looks inverted on the UI panel, because we are also telling him "that's your own choice".
                        isADisguisedDisguiser = true;
                    }
                    // ... And people of the mafia alignment
                    else
                    {
                        // if the target display panel is filtered per faction, the Disguiser needs the mafia combo for his screw up.
                        var mafiosoRole = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[18];

                        // For a disguised disguiser's other rows under the faction filter, only
                        // players whose known role shares mafiosoRole's faction stay visible, and
                        // a null role hides the row. The disguiser's own row skips this check and
                        // is flagged true only when the faction filter is on.
                        isVisible = isVisible && (!filterByFaction_ || (menuItem.Data.Player.CurrentRole != null &&
                            menuItem.Data.Player.CurrentRole.Faction == mafiosoRole.Faction));
                    }
                }
                else
                {
                    // Under the faction filter, everyone else sees only players whose known role
                    // matches their own role's faction; players with no role set are hidden.
                    isVisible = isVisible && (!filterByFaction_ || (menuItem.Data.Player.CurrentRole != null &&
                        menuItem.Data.Player.CurrentRole.Faction == menuItem.Data.GameState.Me.CurrentRole.Faction));
                }

                // The targetable filter keeps a row if that player is already among Me's ability
                // targets or CanTarget accepts them, so current picks stay listed.
                isVisible = isVisible && (!this.filterTargetable_ || menuItem.Data.GameState.Me.AbilityTargets.Contains(menuItem.Data.Player) ||
                    menuItem.Data.GameState.Me.CanTarget(menuItem.Data.GameState, menuItem.Data.Player));

                
                if (isVisible)
                {
                    if (menuItem.gameObject != null)
                    {
                        menuItem.gameObject.SetActive(true);
                    }

                    // Only visible rows are refreshed; hidden ones keep their last content until
                    // shown again.
                    menuItem.UpdateItem(isADisguisedDisguiser);
                }
                else
                {
                    if (menuItem.gameObject != null)
                    {
                        menuItem.gameObject.SetActive(false);
                    }
                }
            }
        }        
    }

    void HideListItem(ListItem<Target> item)
    {
        if (item != null)
        {
            BaseTargetMenuItemController menuItem = (BaseTargetMenuItemController)item;
            if (menuItem != null)
            {
                menuItem.gameObject.SetActive(false);
            }
        }
    }

    public void SortList()
    {
        if (filterByDead_)
        {
            this.SortByDeathOrder();
        }
        else
        {
            this.SortByPosition();
        }
    }

    public void SortByPosition()
    {
        this.m_positionListItemSorter.Sort();
    }

    public void SortByDeathOrder()
    {
        this.m_deathListItemSorter.Sort();
    }

    int PositionTargetListItemComparer(ListItem<Target> x, ListItem<Target> y)
    {
        var xTarget = x.Data;
        var yTarget = y.Data;

        // Ascending seat order.
        return xTarget.Player.Position.CompareTo(yTarget.Player.Position);
    }

    int DeathTargetListItemComparer(ListItem<Target> x, ListItem<Target> y)
    {
        var xTarget = x.Data;
        var yTarget = y.Data;

        // Ascending DeathOrder.
        return xTarget.Player.DeathOrder.CompareTo(yTarget.Player.DeathOrder);
    }

}
