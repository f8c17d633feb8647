/*
 * Plain data types for party chat messages, party invites and invites to party members; a chat
 * message cannot be changed after its public constructor builds it.
 */
using System;

public class PartyChatMessageData
{
    public string Message { get; private set; }
    public string From { get; private set; }
    public DateTime At { get; private set; }

    private PartyChatMessageData()
    {

    }

    public PartyChatMessageData(string username, string message, DateTime time)
    {
        Message = message;
        From = username;
        At = time;
    }
}

public class PartyInvite
{
    public int PartyId;
    public string HostUsername = "";
    public bool IsValid;

    public PartyInvite()
    {

    }

    public PartyInvite(int partyId, string hostUsername)
    {
        PartyId = partyId;
        HostUsername = hostUsername;
        // Only this constructor marks the invite valid; an invite built with the parameterless
        // constructor keeps IsValid false.
        IsValid = true;
    }
}

public class PartyMemberInvite
{
    public PartyMemberInviteStatus Status;
    public string Username = "";

    public PartyMemberInvite() { }
}
