/// The kinds of free ticket a user collects (UserService.CurrentPopupTicketInfo).
public enum TicketCollectionTypes
{
    ClassicFree = 1,
    CovenFree = 2
}
