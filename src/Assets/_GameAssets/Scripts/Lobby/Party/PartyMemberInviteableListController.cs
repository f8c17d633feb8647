/*
 * List controller typed to Friend, with no added behaviour.
 */
using UnityEngine;

public class PartyMemberInviteableListController : ListController<Friend>
{
}
