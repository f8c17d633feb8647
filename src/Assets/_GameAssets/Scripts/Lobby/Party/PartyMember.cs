/*
 * Plain data for one party member: a name plus host and invite-permission flags. The parameterless
 * constructor leaves the name as "Bob".
 */
using UnityEngine;

public class PartyMember
{
	public string Username = "Bob";

	public bool HasInvitePowers;

	public bool IsHost;

	public PartyMember()
	{
	}

	public PartyMember(string Username, bool HasInvitePowers = false, bool IsHost = false)
	{
		this.Username = Username;
		this.HasInvitePowers = HasInvitePowers;
		this.IsHost = IsHost;
	}
}
