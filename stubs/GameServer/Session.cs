// Stand-in for the game server's handling of one client connection: it reads the client's messages
// ([id][payload][0x00], Client.BaseMessage) and answers with server messages ([id][payload][0x00], as the
// client's Server.* parsers read them). Each flow is a partial file beside this one (Session.Login.cs, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClientMessage = Client.BaseMessage.MessageType;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private readonly Listener server_;
        private readonly TcpClient client_;
        private readonly NetworkStream stream_;

        public Session(Listener server, TcpClient client)
        {
            server_ = server;
            client_ = client;
            stream_ = client.GetStream();
        }

        public void Start()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close()
        {
            client_.Close();
        }

        private void Run()
        {
            try
            {
                List<byte> message = new List<byte>();
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream_.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] != 0)
                        {
                            message.Add(buffer[i]);
                        }
                        else if (message.Count > 0)
                        {
                            Handle(message.ToArray());
                            message.Clear();
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
            server_.Remove(this);
        }

        /// One client message: its id, then its payload. Later flows add their cases here.
        private void Handle(byte[] message)
        {
            switch ((ClientMessage)message[0])
            {
                case ClientMessage.Login:
                    Login(message);
                    break;
                case ClientMessage.RegisterAccount:
                    Register(message);
                    break;
                case ClientMessage.SteamLinkAccount:
                    LinkSteamAccount(message);
                    break;
                case ClientMessage.Ping:
                    break;
                case ClientMessage.JoinGame:
                case ClientMessage.RequestRankedGame:
                    JoinGame(message, (ClientMessage)message[0] == ClientMessage.RequestRankedGame);
                    break;
                case ClientMessage.RankedQueueAccept:
                    AcceptRankedMatch();
                    break;
                case ClientMessage.RankedQueueLeave:
                    LeaveRankedQueue();
                    break;
                case ClientMessage.CheckUsername:
                    CheckUsername(message);
                    break;
                case ClientMessage.NameChange:
                    ChangeName(message);
                    break;
                case ClientMessage.CaptchaAnswer:
                    AnswerCaptcha(message);
                    break;
                case ClientMessage.AccountSetting:
                    AccountSetting(message);
                    break;
                case ClientMessage.SystemCommand:
                    SystemCommand(message);
                    break;
                case ClientMessage.FriendAdd:
                    AddFriend(message);
                    break;
                case ClientMessage.FriendConfirm:
                    ConfirmFriend(message);
                    break;
                case ClientMessage.FriendDecline:
                    DeclineFriend(message);
                    break;
                case ClientMessage.FriendRemove:
                    RemoveFriend(message);
                    break;
                case ClientMessage.FriendMessage:
                    FriendChat(message);
                    break;
                case ClientMessage.RequestCodes:
                    RequestCodes();
                    break;
                case ClientMessage.SendReferralCode:
                    SendReferralCode(message);
                    break;
                case ClientMessage.PartyCreate:
                    CreateParty();
                    break;
                case ClientMessage.PartyInvite:
                    InviteToParty(message);
                    break;
                case ClientMessage.PartyResponse:
                    AnswerPartyInvite(message);
                    break;
                case ClientMessage.PartyLeave:
                    LeaveParty(true);
                    break;
                case ClientMessage.PartyMessage:
                    PartyChat(message);
                    break;
                case ClientMessage.PartyChangeHost:
                case ClientMessage.PartyGiveInvitePrivileges:
                case ClientMessage.PartyKick:
                    PartyHostAction(message);
                    break;
                case ClientMessage.HostSetPartyConfig:
                    SetPartyConfig(message);
                    break;
                case ClientMessage.PartyStart:
                    StartParty(message);
                    break;
                case ClientMessage.VoteTarget:
                case ClientMessage.VoteGuilty:
                case ClientMessage.VoteInnocent:
                case ClientMessage.DayTarget:
                case ClientMessage.NightTarget:
                case ClientMessage.MafiaTarget:
                case ClientMessage.SendLastWill:
                case ClientMessage.SendDeathNote:
                case ClientMessage.SendJailorDeathNote:
                case ClientMessage.PrivateMessage:
                case ClientMessage.PirateDuelSelection:
                case ClientMessage.TauntTarget:
                    GameAction(message);
                    break;
                case ClientMessage.NightTargetSecond:
                case ClientMessage.SendForgedWill:
                case ClientMessage.PotionChosen:
                case ClientMessage.HypnotistChoice:
                    break;
                case ClientMessage.ChatMessage:
                    if (!EndGameChat(message)) LobbyChat(message);
                    break;
                case ClientMessage.LeaveGame:
                    LeaveEndGame();
                    break;
                case ClientMessage.SendReport:
                    Report(message);
                    break;
                case ClientMessage.AddRole:
                case ClientMessage.RemoveRole:
                case ClientMessage.StartGame:
                case ClientMessage.Repick:
                    LobbyCommand(message);
                    break;
                case ClientMessage.ReturnHome:
                    ReturnHome();
                    break;
                case ClientMessage.RequestName:
                    RequestName(message);
                    break;
                case ClientMessage.PurchaseProduct:
                    PurchaseProduct(message);
                    break;
                case ClientMessage.RedeemCode:
                    RedeemCode(message);
                    break;
                case ClientMessage.SendCustomizationSettings:
                    SaveCustomization(message);
                    break;
                case ClientMessage.RequestCauldronStatus:
                    RequestCauldronStatus();
                    break;
                case ClientMessage.CauldronComplete:
                    CompleteCauldron();
                    break;
                default:
                    Console.WriteLine("Not handled: client message {0}", (ClientMessage)message[0]);
                    break;
            }
        }

        /// The text fields of a client message: after `start`, split on Client.BaseMessage.FieldSeparator.
        private static string[] Texts(byte[] message, int start)
        {
            return Encoding.UTF8.GetString(message, start, message.Length - start).Split((char)Client.BaseMessage.FieldSeparator);
        }

        private void Send(ServerMessage type, params byte[] payload)
        {
            byte[] data = new byte[payload.Length + 2];
            data[0] = (byte)type;
            payload.CopyTo(data, 1);
            lock (stream_)
            {
                stream_.Write(data, 0, data.Length);
            }
        }

        private void Send(ServerMessage type, string text)
        {
            Send(type, Encoding.UTF8.GetBytes(text));
        }
    }
}
