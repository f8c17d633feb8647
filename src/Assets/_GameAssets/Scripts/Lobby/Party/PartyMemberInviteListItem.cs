/// <summary>
/// Concrete invite row that adds nothing to its base type.
/// </summary>
public class PartyMemberInviteListItem : BasePartyMemberInviteListItem
{
}
