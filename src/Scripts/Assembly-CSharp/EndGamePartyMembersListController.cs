/*
 * Fills a list of end-game party members from the active end-game data and keeps it ordered by
 * position. Each enable clears old items, loads the member list through SetListData, sorts it, and
 * then subscribes to status-change events from the game service. Disabling or destroying the
 * object unsubscribes. A status event finds a member by position, updates that shared info object
 * and its list item, and sorts again.
 */
using System.Collections.Generic;

public class EndGamePartyMembersListController : ListController<EndGamePartyMemberInfo>
{
    //////////////////////////////// PUBLIC ///////////////////////////////////

    public BaseEndGamePartyMemberListItem EndGamePartyMemberListItemTemplate;

    //////////////////////////////// PRIVATE //////////////////////////////////

    protected    EndGameData                          endGameData_;
    /// <summary>
    /// Sorts listItems with EndGamePartyMemberListItemComparer. It is built in the constructor, so
    /// it exists before OnEnable runs or ActivePartyMember is set.
    /// </summary>
    private      DisplayListSorter<ListItem<EndGamePartyMemberInfo>> listItemSorter;

    private EndGamePartyMemberInfo                    activePartyMember_;

    ////////////////////////// CONSTRUCTOR METHODS //////////////////////////

    private EndGamePartyMembersListController()
    {
        listItemSorter = new DisplayListSorter<ListItem<EndGamePartyMemberInfo>>(listItems, EndGamePartyMemberListItemComparer);
    }

    //////////////////////////////// ACCESSORS //////////////////////////////

    public EndGamePartyMemberInfo ActivePartyMember
    {
        get { return activePartyMember_; }
        set
        {
            // Setting the active member re-sorts the displayed items.
            activePartyMember_ = value;
            listItemSorter.Sort();
        }
    }

    //////////////////////////////// UNITY CALLBACKS //////////////////////////////

    void Start()
    {
    }

    void OnEnable()
    {
        // Clearing first stops a re-enable from adding a second copy of each member.
        Clear();

        endGameData_ = GlobalServiceLocator.GameService.ActiveEndGameData;

        HandleOnEndGamePartyMembersList(endGameData_.PartyMemberList);

        // Listening starts after the initial fill, so updates apply to items that already exist.
        AddListeners();
    }

    void OnDisable()
    {
        RemoveListeners();
    }

    void OnDestroy()
    {
        // Both OnDisable and OnDestroy unsubscribe, and removing a handler that is not subscribed
        // does nothing for a C# event.
        RemoveListeners();
    }

    //////////////////////////////// PRIVATE METHODS //////////////////////////////

    private void AddListeners()
    {
        GlobalServiceLocator.GameService.OnEndGamePartyMemberStatusChanged += HandleOnEndGamePartyMemberUpdated;
    }

    private void RemoveListeners()
    {
        GlobalServiceLocator.GameService.OnEndGamePartyMemberStatusChanged -= HandleOnEndGamePartyMemberUpdated;
    }

    // Event Handler Methods

    private void HandleOnEndGamePartyMembersList(List<EndGamePartyMemberInfo> partyMembers)
    {
        SetListData(partyMembers, EndGamePartyMemberListItemTemplate);
        listItemSorter.Sort();
    }

    private void HandleOnEndGamePartyMemberUpdated(int position, EndGamePartyMemberStatus status)
    {
        // Members are identified by Position, and an update for a position that is not in the list
        // is ignored.
        EndGamePartyMemberInfo partyMemberInfo = GetListData().Find(p => p.Position == position);
        if (partyMemberInfo != null)
        {
            partyMemberInfo.UserStatus = status;

            UpdateListItem(f => f.Position == position, partyMemberInfo);

            listItemSorter.Sort();
        }
    }

    /// <summary>
    /// Orders items by ascending Position, e.g. positions 7, 1, 3 display as 1, 3, 7.
    /// </summary>
    private int EndGamePartyMemberListItemComparer(ListItem<EndGamePartyMemberInfo> x,
                                       ListItem<EndGamePartyMemberInfo> y)
    {
        var first = x.Data;
        var second = y.Data;

        // Compare by Position
        return first.Position.CompareTo(second.Position);
    }
}
