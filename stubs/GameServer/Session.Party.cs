// Stand-in for the game server's parties: the creator hosts; the host (or a member given the power)
// invites connected users, who answer; the host gives host or invite power, kicks, sets the brand and
// game mode and starts, which opens a lobby for every member. Members chat and leave; a host that leaves
// hands the party to the next member.
using System;
using System.Collections.Generic;
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        // PartyMemberInviteStatus and PartyResponse, as the client numbers them
        private const char InvitePending = (char)1, InviteLoading = (char)2, InviteAccepted = (char)3, InviteDenied = (char)4;
        private const byte InviteFailed = 6;
        private const int ResponseLoading = 0, ResponseAccept = 1, ResponseDeny = 2;

        /// Each connected member of the party (but `except`) gets the message.
        private void ToParty(Party party, string except, ServerMessage type, params byte[] payload)
        {
            List<string> members;
            lock (server_.FriendsLock) members = new List<string>(party.Members);
            foreach (string member in members)
            {
                if (member != except) Tell(member, type, payload);
            }
        }

        private void ToParty(Party party, string except, ServerMessage type, string text)
        {
            ToParty(party, except, type, Encoding.UTF8.GetBytes(text));
        }

        /// The user's party when the user hosts it, else null.
        private Party HostedParty()
        {
            lock (server_.FriendsLock)
            {
                Party party = server_.PartyOf(Username);
                return party != null && party.Host == Username ? party : null;
            }
        }

        /// [PartyCreate]
        private void CreateParty()
        {
            LeaveParty(false);
            Party party;
            lock (server_.FriendsLock) party = server_.NewParty(Username);
            Send(ServerMessage.CreatePartyLobby, (byte)(party.Brand + 1));
        }

        /// [PartyInvite] username: refused unless the user may invite and the invitee is connected and in no party.
        private void InviteToParty(byte[] message)
        {
            string asked = Texts(message, 1)[0];
            string name = server_.KnownName(asked);
            Party party;
            lock (server_.FriendsLock)
            {
                party = server_.PartyOf(Username);
                if (party == null || (party.Host != Username && !party.InvitePower.Contains(Username)) || name == null
                    || server_.Online(name) == null || server_.PartyOf(name) != null)
                {
                    party = null;
                }
                else
                {
                    party.Invited.Add(name);
                }
            }
            if (party == null)
            {
                Send(ServerMessage.PartyInviteFailed, (char)(InviteFailed + 1) + asked);
                return;
            }
            Tell(name, ServerMessage.PartyInviteNotification, party.Id + "," + party.Host);
            ToParty(party, null, ServerMessage.PendingPartyInviteStatus, name + "*" + InvitePending);
        }

        /// [PartyResponse][response+1] partyId
        private void AnswerPartyInvite(byte[] message)
        {
            int response = message[1] - 1;
            Party party;
            List<string> members = null;
            lock (server_.FriendsLock)
            {
                party = server_.FindParty(int.Parse(Texts(message, 2)[0]));
                if (party == null || !party.Invited.Contains(Username))
                {
                    party = null;
                }
                else if (response != ResponseLoading)
                {
                    party.Invited.Remove(Username);
                    if (response == ResponseAccept)
                    {
                        party.Members.Add(Username);
                        members = new List<string>(party.Members);
                    }
                }
            }
            if (party == null)
            {
                Send(ServerMessage.AcceptedPartyInvite, (byte)(InviteFailed + 1));
                return;
            }
            if (response == ResponseDeny)
            {
                ToParty(party, null, ServerMessage.PendingPartyInviteStatus, Username + "*" + InviteDenied);
                return;
            }
            bool accepted = response == ResponseAccept;
            Send(ServerMessage.AcceptedPartyInvite, (byte)((accepted ? InviteAccepted : InviteLoading) + 1));
            ToParty(party, Username, ServerMessage.PendingPartyInviteStatus, Username + "*" + (accepted ? InviteAccepted : InviteLoading));
            if (!accepted)
            {
                // The joiner hears who hosts before any member's status, so that a client that hosted a party
                // before no longer acts as its host; once it accepts, it hears it again after the statuses, so
                // that the host among the members is marked.
                Send(ServerMessage.NewPartyHostNotification, party.Host);
                return;
            }
            foreach (string member in members)
            {
                Send(ServerMessage.PendingPartyInviteStatus, member + "*" + InviteAccepted);
            }
            Send(ServerMessage.NewPartyHostNotification, party.Host);
        }

        /// [PartyLeave] (answered); also before creating another party.
        private void LeaveParty(bool answer)
        {
            Party party;
            string newHost = null;
            if (answer) Send(ServerMessage.LeaveParty);
            lock (server_.FriendsLock)
            {
                party = server_.PartyOf(Username);
                if (party == null) return;
                party.Members.RemoveAll(m => m == Username);
                party.InvitePower.Remove(Username);
                if (party.Members.Count == 0)
                {
                    server_.EndParty(party);
                }
                else if (party.Host == Username)
                {
                    party.Host = newHost = party.Members[0];
                }
            }
            ToParty(party, null, ServerMessage.PartyMemberLeft, Username);
            if (newHost != null) GiveHost(party, newHost);
        }

        /// The members hear of the new host before the host does, so that it is not taken for the old one.
        private void GiveHost(Party party, string host)
        {
            ToParty(party, null, ServerMessage.NewPartyHostNotification, host);
            Tell(host, ServerMessage.YouArePartyHost);
        }

        /// [PartyMessage] text
        private void PartyChat(byte[] message)
        {
            Party party;
            lock (server_.FriendsLock) party = server_.PartyOf(Username);
            if (party != null) ToParty(party, null, ServerMessage.PartyChatMessage, Username + "," + Texts(message, 1)[0]);
        }

        /// [PartyChangeHost] username, [PartyGiveInvitePrivileges] username, [PartyKick] username: the host's.
        private void PartyHostAction(byte[] message)
        {
            Party party = HostedParty();
            string asked = Texts(message, 1)[0];
            string name;
            lock (server_.FriendsLock)
            {
                name = party == null ? null : party.Members.Find(m => m.Equals(asked, StringComparison.OrdinalIgnoreCase));
            }
            if (name == null || name == Username) return;
            switch ((Client.BaseMessage.MessageType)message[0])
            {
                case Client.BaseMessage.MessageType.PartyChangeHost:
                    lock (server_.FriendsLock) party.Host = name;
                    GiveHost(party, name);
                    break;
                case Client.BaseMessage.MessageType.PartyGiveInvitePrivileges:
                    lock (server_.FriendsLock) party.InvitePower.Add(name);
                    ToParty(party, null, ServerMessage.PartyInvitePowerNotification, name);
                    Tell(name, ServerMessage.YouHavePartyInvitePower);
                    break;
                default:
                    lock (server_.FriendsLock)
                    {
                        party.Members.Remove(name);
                        party.InvitePower.Remove(name);
                    }
                    Tell(name, ServerMessage.KickedMeFromParty);
                    ToParty(party, null, ServerMessage.PartyMemberKicked, name);
                    break;
            }
        }

        /// [HostSetPartyConfig][brand+1][gameMode+1]: every member hears it (result 0); refused (result 2) to others.
        private void SetPartyConfig(byte[] message)
        {
            Party party = HostedParty();
            if (party == null)
            {
                Send(ServerMessage.HostSetPartyConfigs, message[1], message[2], 3);
                return;
            }
            lock (server_.FriendsLock)
            {
                party.Brand = message[1] - 1;
                party.GameMode = message[2] - 1;
            }
            ToParty(party, null, ServerMessage.HostSetPartyConfigs, message[1], message[2], 1);
        }

        /// [PartyStart][gameMode+1]: the host's; every member gets the lobby, the host as its host.
        private void StartParty(byte[] message)
        {
            Party party = HostedParty();
            if (party == null) return;
            int mode = message[1] - 1;
            List<string> members;
            lock (server_.FriendsLock)
            {
                members = new List<string>(party.Members);
                server_.EndParty(party);
            }
            foreach (string member in members)
            {
                bool isHost = member == party.Host;
                Tell(member, ServerMessage.CreateLobby, isHost ? Yes : No, (byte)(mode + 1));
                server_.Online(member)?.LobbyCreated(mode, isHost);
            }
        }
    }
}
