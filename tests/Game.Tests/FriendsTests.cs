/*
 * Tests friends, friend chat, referral codes and parties between the booted program, logged in as
 * Alice, and further logged-in clients on an in-process Listener. Remote wraps one client with its
 * own TOSNetworkService and FriendService, and its connection only advances when RunFrames polls
 * it. Run ticks the engine and polls every connected Remote, while Remote.Run polls just that one
 * without ticking, so it also works before the program is booted. UI controllers are made on new
 * GameObjects with Add and act through the global services; Dispose disconnects every Remote and
 * then stops the listener.
 */
extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Listener = GameServer::GameServer.Listener;

namespace Game.Tests
{
    /// Friends and parties: the program's player (its services and the friend and party controllers)
    /// against the game server's stand-in in-process, with other players as bare clients of it.
    [Collection("Engine")]
    public class FriendsTests : IDisposable
    {
        /// Another player: its own connection and FriendService, logged in.
        class Remote
        {
            public readonly TOSNetworkService Network;
            public readonly FriendService Friends;
            /// <summary>
            /// Every message this client receives, in order of arrival, for Got and for later
            /// assertions.
            /// </summary>
            public readonly List<Server.BaseMessage> Received = new List<Server.BaseMessage>();

            /// <summary>
            /// The constructor returns only once the client is logged in: its friend list has
            /// loaded and LoadHomePage has arrived.
            /// </summary>
            public Remote(int port, string name)
            {
                SharedInfoProfile profile = ScriptableObject.CreateInstance<SharedInfoProfile>();
                profile.Host = "127.0.0.1";
                profile.TCPPort = port;
                Network = new TOSNetworkService(profile, new BMG.ServiceLogger(name));
                // This FriendService works over this client's own connection, apart from the
                // program's global services.
                Friends = new FriendService(Network);
                Network.OnAnyMessage += Received.Add;
                // The login goes out as soon as the connection is up; the handlers are set before
                // Connect so nothing is missed.
                Network.OnConnected += () => Network.SendMessage(new Client.Login.LoginMessage(name, "pw", Client.LoginType.Mobile, Client.Platform.WEB, 1, ""));
                Network.Connect();
                Run(() => Friends.Friends != null && Got(Server.MessageType.LoadHomePage));
            }

            public bool Got(Server.MessageType type)
            {
                // Messages are matched by their numeric type.
                return Received.Exists(m => m.MessageType == (int)type);
            }

            public void Run(Func<bool> until)
            {
                // Polls only this client and does not tick the engine.
                Assert.True(RunFrames(until, false, this));
            }
        }

        readonly Listener server_ = new Listener(0);
        readonly List<Remote> remotes_ = new List<Remote>();

        public FriendsTests()
        {
            server_.Start();
        }

        public void Dispose()
        {
            // All Remotes are disconnected, including ones a test has already disconnected.
            remotes_.ForEach(r => r.Network.Disconnect());
            server_.Stop();
        }

        /// <summary>
        /// Gives up after 20 seconds, shorter than Frames.Run's 30; the 5 ms sleep gives socket
        /// traffic time to arrive between polls.
        /// </summary>
        static bool RunFrames(Func<bool> until, bool engine, params Remote[] remotes)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!until())
            {
                if (clock.Elapsed.TotalSeconds > 20) return false;
                if (engine) Engine.Tick(1f / 30f);
                foreach (Remote r in remotes) r.Network.Poll();
                Thread.Sleep(5);
            }
            return true;
        }

        void Run(Func<bool> until)
        {
            // Ticks the engine and polls every Remote connected so far.
            Assert.True(RunFrames(until, true, remotes_.ToArray()));
        }

        /// <summary>
        /// Runs exactly count frames: with count 2 the check sees 2 and then 1 (both false, each
        /// followed by a frame) and stops at 0.
        /// </summary>
        void Frames(int count)
        {
            Run(() => count-- <= 0);
        }

        Remote Connect(string name)
        {
            // Adding the client to remotes_ lets Run poll it.
            Remote remote = new Remote(server_.Port, name);
            remotes_.Add(remote);
            return remote;
        }

        /// The program, started as the player starts it and logged in as Alice: it is at home.
        IFriendService StartAlice()
        {
            // The class is named in full because the Frames method of this class hides it.
            Game.Tests.Frames.Boot(server_.Port.ToString());
            Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete && SceneManager.GetActiveScene().name == "BigLogin");
            GlobalServiceLocator.UserService.Login("Alice", "pw", Client.LoginType.Mobile, 1);
            // Alice counts as home once her friend list has loaded and BigHome is active; two more
            // frames follow.
            Run(() => GlobalServiceLocator.FriendService.Friends != null && SceneManager.GetActiveScene().name == "BigHome");
            Frames(2);
            return GlobalServiceLocator.FriendService;
        }

        static T Add<T>() where T : Component
        {
            // Each component gets a new GameObject named after its type.
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        static DialogController Dialog()
        {
            // Gives null when no dialog is open.
            return UnityEngine.Object.FindObjectsOfType<DialogController>().LastOrDefault();
        }

        /// Alice at home with Bob connected; when `friends`, they are friends already.
        (IFriendService, Remote) AliceAndBob(bool friends)
        {
            // Bob connects before Alice boots, so he is already online when her friend list loads.
            Remote bob = Connect("Bob");
            IFriendService alice = StartAlice();
            if (friends)
            {
                // Friendship is made by Alice's invite and Bob's acceptance, and the test waits
                // until each side lists the other.
                alice.InviteFriend("Bob");
                Run(() => bob.Friends.FriendRequests.Count == 1);
                bob.Friends.AcceptFriendRequest(bob.Friends.FriendRequests[0]);
                Run(() => alice.Friends.Count == 1 && bob.Friends.Friends.Count == 1);
            }
            return (alice, bob);
        }

        [Fact]
        public void AFriendRequestIsAcceptedOrDeclinedAndAFriendIsRemoved()
        {
            (IFriendService alice, Remote bob) = AliceAndBob(false);
            Remote carol = Connect("Carol");
            FriendsPanelController panel = Add<FriendsPanelController>();
            panel.ShowView(1);
            AddFriendPopupController popup = Add<AddFriendPopupController>();
            popup.InputField.text = "Bob";
            popup.OnClickAdd();
            // Typed as "Bob", the name is kept in RecentFriendRequests as "bob".
            Run(() => bob.Friends.FriendRequests.Count == 1 && alice.RecentFriendRequests.Contains("bob"));

            bob.Friends.AcceptFriendRequest(bob.Friends.FriendRequests[0]);
            Run(() => panel.FriendsList.Count == 1);
            Assert.Equal("Alice", bob.Friends.Friends.Single().UserName);
            // Bob is connected, so the panel lists him as online.
            Assert.Equal(ActivityStatus.Online, panel.FriendsList.GetListData()[0].Status);

            carol.Friends.InviteFriend("Alice");
            panel.ShowView(0);
            Run(() => panel.NotificationsList.Count == 1);
            ((BaseNotificationsListItem)panel.NotificationsList.GetListItem(0)).HandleClickDecline();
            Assert.Empty(alice.FriendRequests);
            Assert.Equal(0, panel.NotificationsList.Count);

            // From the friend's chat, the friend-actions button opens a dialog whose first button
            // removes the friend on both sides, and the panel falls back to the Friends view.
            panel.OpenFriendsToChat(alice.Friends[0].AccountId);
            panel.ChatPanel.HandleClickFriendActionsButton();
            Dialog().button1.Press();
            Run(() => alice.Friends.Count == 0 && bob.Friends.Friends.Count == 0);
            Assert.Equal(FriendsPanelController.ViewMode.Friends, panel.viewMode);
            Assert.Equal(0, panel.FriendsList.Count);
        }

        [Fact]
        public void FriendsChatBothWays()
        {
            (IFriendService alice, Remote bob) = AliceAndBob(true);
            FriendsPanelController panel = Add<FriendsPanelController>();
            // Frames before and after opening the chat let the panel set up.
            Frames(3);
            panel.OpenFriendsToChat(alice.Friends[0].AccountId);
            Frames(3);

            panel.ChatPanel.chatInput.text = "hello bob";
            panel.ChatPanel.chatInput.EndEdit();
            // Bob's conversation with Alice only exists once her message has arrived, and from his
            // side it is from Them.
            Run(() => bob.Friends.GetFriendConversation(bob.Friends.Friends[0]) != null);
            FriendChatMessage heard = bob.Friends.GetFriendConversation(bob.Friends.Friends[0]).GetMessages().Single();
            Assert.Equal(("hello bob", FriendChatMessage.Sender.Them), (heard.Message, heard.From));

            bob.Friends.SendFriendMessage(bob.Friends.Friends[0], "hi alice");
            // Alice's own line shows in MyMessage and Bob's in TheirMessage; with the chat open
            // she has no unread messages.
            Run(() => panel.ChatPanel.ListController.Count == 2);
            var items = panel.ChatPanel.ListController.ListItems.Cast<FriendChatMessageListItem>().ToList();
            Assert.Equal("hello bob", items[0].MyMessage.text);
            Assert.Equal("hi alice", items[1].TheirMessage.text);
            Assert.Equal(0, alice.GetTotalNumberOfUnreadMessages());
        }

        [Fact]
        public void RequestsAndInvitesShowInTheHeaderTheNotificationsAndToasts()
        {
            (IFriendService alice, Remote bob) = AliceAndBob(true);
            HeaderFriendsNotificationController header = Add<HeaderFriendsNotificationController>();
            Add<NotificationsToasterMasterController>();
            NotificationsListController notifications = Add<NotificationsListController>();
            Remote carol = Connect("Carol");
            Frames(3);
            // Only Bob is a friend, so one friend is online; Carol is connected but not a friend.
            Assert.Equal(1, header.HeaderFriendsOnlineBubble.Amount);

            carol.Friends.InviteFriend("Alice");
            bob.Friends.CreateParty();
            Run(() => bob.Friends.InParty);
            bob.Friends.InvitePlayerToParty("Alice");
            // Carol's friend request and Bob's party invite make two notifications, with the party
            // invite second, and the header bubble counts both.
            Run(() => alice.PartyInvites.Count == 1 && notifications.Count == 2);

            Assert.Equal(2, header.HeaderNotificationsNotificationBubble.Amount);
            Assert.IsType<PartyInviteNotificationListData>(notifications.GetListData()[1]);
            NotificationToasterController shown = null;
            // A toast mentioning Bob must appear within Run's time.
            Run(() => (shown = UnityEngine.Object.FindObjectsOfType<NotificationToasterController>().FirstOrDefault(t => t.Content.text.Contains("Bob"))) != null);
        }

        [Fact]
        public void ReferralCodesAreRequestedAndListed()
        {
            StartAlice();
            FriendReferralProfileController profile = Add<FriendReferralProfileController>();
            FriendReferralsItemListController codes = profile.GetComponentInChildren<FriendReferralsItemListController>();

            profile.HandleClickRequestCodes();
            // Requesting codes lists five, and the user service holds the same five.
            Run(() => codes.Count == 5);

            Assert.Equal(5, GlobalServiceLocator.UserService.ReferralCodes.Count);
            FriendReferralCodeListItem item = (FriendReferralCodeListItem)codes.GetListItem(0);
            Assert.StartsWith("RAF", item.Code.text);
        }

        /// The codes the stand-in hands that player, as its ReferralCodes message lists them.
        static List<FriendReferral> CodesOf(Remote player)
        {
            // Earlier ReferralCodes replies are removed first so Single sees only the reply to
            // this request.
            player.Received.RemoveAll(m => m is Server.ReferralCodesMessage);
            player.Network.SendMessage(new Client.Home.RequestCodesMessage());
            player.Run(() => player.Got(Server.MessageType.ReferralCodes));
            return player.Received.OfType<Server.ReferralCodesMessage>().Single().referralCodesList;
        }

        [Fact]
        public void AReferralCodeIsRedeemedForItsOwnerOnceAndRefusedWhereItDoesNotApply()
        {
            Remote bob = Connect("Bob");
            Remote carol = Connect("Carol");
            StartAlice();
            // Bob's and Carol's codes are read before Alice redeems anything.
            string bobs = CodesOf(bob)[0].Code, carols = CodesOf(carol)[0].Code;
            // Alice's own codes are loaded so one of them can be tried.
            GlobalServiceLocator.UserService.RequestReferralCodes();
            Run(() => GlobalServiceLocator.UserService.ReferralCodes.Count == 5);
            List<FriendReferralFeedback> feedback = new List<FriendReferralFeedback>();
            GlobalServiceLocator.UserService.OnFriendReferralFeedbackReceived += feedback.Add;
            BaseHomeSceneController home = UnityEngine.Object.FindObjectOfType<BaseHomeSceneController>();
            // The restricted popup holds the referral code field.
            home.ShowRestrictedPopup();
            RestrictedPopupController popup = UnityEngine.Object.FindObjectOfType<RestrictedPopupController>();
            // Fills in the code, raises the value-changed handler that makes the submit button
            // interactable, submits, waits for one more feedback, closes the dialog it opened and
            // returns that feedback's status.
            FriendReferralFeedback.FriendReferralFeedbackStatus Enter(string code)
            {
                popup.ReferralCodeInputField.text = code;
                popup.OnInputFieldValueChanged(code);
                Assert.True(popup.ReferralCodeSubmitButton.interactable);
                int count = feedback.Count;
                popup.ReferralCodeSubmitButton.onClick.Invoke();
                Run(() => feedback.Count > count);
                Dialog().Close();
                return feedback[count].Status;
            }

            // An unknown code and Alice's own code are both invalid; Bob's code succeeds and names
            // Bob as the referrer.
            Assert.Equal(FriendReferralFeedback.FriendReferralFeedbackStatus.INVALID_CODE, Enter("RAF-99999999-0000001"));
            Assert.Equal(FriendReferralFeedback.FriendReferralFeedbackStatus.INVALID_CODE, Enter(GlobalServiceLocator.UserService.ReferralCodes[0].Code));
            Assert.Equal(FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_SUCCESS, Enter(bobs));
            Assert.Equal("Bob", feedback.Last().ReferrerUsername);
            // A successful redeem closes the popup, and the Unity object then compares equal to
            // null, so a new one is opened.
            Run(() => popup == null);
            home.ShowRestrictedPopup();
            popup = UnityEngine.Object.FindObjectOfType<RestrictedPopupController>();
            // Bob's code cannot be used twice, and Carol's code is refused as a mismatch that
            // names both referrers.
            Assert.Equal(FriendReferralFeedback.FriendReferralFeedbackStatus.CODE_USED, Enter(bobs));
            Assert.Equal(FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_MISMATCH, Enter(carols));
            Assert.Equal(("Bob", "Carol"), (feedback.Last().ReferrerMismatchUsername1, feedback.Last().ReferrerMismatchUsername2));

            // With override set, Carol's code replaces Bob's as the referrer, yet Bob's first code
            // still reads as redeemed by Alice.
            popup.overrideExistingRAF = true;
            Assert.Equal(FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_SUCCESS, Enter(carols));
            Assert.Equal("Carol", feedback.Last().ReferrerUsername);
            FriendReferral redeemed = CodesOf(bob)[0];
            Assert.Equal((FriendReferralStatus.Redeemed, "Alice"), (redeemed.Status, redeemed.ReferredUsername));
        }

        /// Alice hosts a party Bob has joined through the invite popup, as the party view answers for him.
        (IFriendService, Remote) PartyOfAliceAndBob()
        {
            (IFriendService alice, Remote bob) = AliceAndBob(true);
            alice.CreateParty();
            Run(() => alice.InParty && alice.IAmPartyHost);
            // Bob is Alice's only friend, so item 0 of the available list is him.
            PartyInvitePopupController invite = Add<PartyInvitePopupController>().Show();
            invite.AvailableToAddList.SelectItem(0);
            invite.HandleButtonInviteClicked();
            Run(() => bob.Friends.PartyInvites.Count == 1);
            // Bob answers first with Loading, then with Accept on PendingPartyInvite, and both
            // sides must list two members.
            bob.Friends.SendPartyInviteResponse(bob.Friends.PartyInvites[0], PartyResponse.Loading);
            bob.Friends.SendPartyInviteResponse(bob.Friends.PendingPartyInvite, PartyResponse.Accept);
            Run(() => alice.PartyMembers.Count == 2 && bob.Friends.PartyMembers.Count == 2);
            return (alice, bob);
        }

        [Fact]
        public void APartyIsJoinedChattedInAndLeft()
        {
            (IFriendService alice, Remote bob) = PartyOfAliceAndBob();
            PartyPlayersList players = Add<PartyPlayersList>();
            PartyChatListener chat = Add<PartyChatListener>();
            // The party list shows both members, and Bob sees Alice as host.
            Run(() => players.Count == 2);
            Assert.True(bob.Friends.InParty);
            Assert.Equal("Alice", bob.Friends.PartyMembers.Single(m => m.IsHost).Username);

            // One line typed in the party chat reaches both members, from Alice.
            chat.HandleOnChatInput("to the party");
            Run(() => alice.PartyChatMessages.Count == 1 && bob.Friends.PartyChatMessages.Count == 1);
            Assert.Equal("Alice", bob.Friends.PartyChatMessages[0].From);

            // After Bob leaves, his side is out of the party, Alice's list drops to one, and his
            // invite reads Left.
            bob.Friends.LeaveParty();
            Run(() => !bob.Friends.InParty && players.Count == 1);
            Assert.Equal(PartyMemberInviteStatus.Left, alice.PartyMemberInvites.Single().Status);
        }

        [Fact]
        public void AFriendWhoDisconnectsIsOfflineAndLeavesTheParty()
        {
            (IFriendService alice, Remote bob) = PartyOfAliceAndBob();
            Assert.Equal(ActivityStatus.Online, alice.Friends.Single().Status);

            // Bob only drops his connection without leaving, yet he turns offline and his party
            // place is freed.
            bob.Network.Disconnect();
            Run(() => alice.Friends.Single().Status == ActivityStatus.Offline && alice.PartyMembers.Count == 1);
            Assert.Equal(PartyMemberInviteStatus.Left, alice.PartyMemberInvites.Single().Status);
        }

        [Fact]
        public void AFormerHostJoinsAnotherPartyAsAMember()
        {
            (IFriendService alice, Remote bob) = AliceAndBob(true);
            alice.CreateParty();
            Run(() => alice.InParty && alice.IAmPartyHost);
            Frames(5);
            // Once Alice leaves her own party, she is no longer host.
            alice.LeaveParty();
            Run(() => !alice.InParty);
            Assert.False(alice.IAmPartyHost);
            List<int> results = new List<int>();
            // Host config events are recorded to check that none reach Alice as a member.
            alice.OnHostSetPartyConfigs += (brand, mode, result) => results.Add(result);

            bob.Friends.CreateParty();
            // Only Bob is polled here, with no engine tick, until his party exists.
            bob.Run(() => bob.Friends.InParty);
            bob.Friends.InvitePlayerToParty("Alice");
            Run(() => alice.PartyInvites.Count == 1);
            // Alice answers with Loading only, and the check below expects both sides to list two
            // members after it.
            alice.SendPartyInviteResponse(alice.PartyInvites[0], PartyResponse.Loading);
            Run(() => alice.PartyMembers.Count == 2 && bob.Friends.PartyMembers.Count == 2);
            // Ten frames give any host config event time to arrive before checking that none did.
            Frames(10);

            Assert.False(alice.IAmPartyHost);
            Assert.Equal("Bob", alice.PartyMembers.Single(m => m.IsHost).Username);
            Assert.Empty(results);
        }

        [Fact]
        public void AHostOnTheCovenBrandWithoutCovenIsOfferedClassicForTheParty()
        {
            IFriendService alice = StartAlice();
            alice.CreateParty();
            Run(() => alice.InParty && alice.IAmPartyHost);
            // The brand is switched after the party exists, so the mode popup offers to switch to
            // Classic; pressing it hides that offer.
            GlobalServiceLocator.UserService.CurrentBrand = PermissionLevel.Coven;
            UnityEngine.Object.FindObjectOfType<PartyViewController>().OnClickGameMode();
            var popup = UnityEngine.Object.FindObjectOfType<PartyGameModeSelectPopupController>();

            Assert.True(popup.SwitchToClassicPanel.activeSelf);
            popup.HandleButtonSwitchToClassicClicked();
            Assert.False(popup.SwitchToClassicPanel.activeSelf);
        }

        [Fact]
        public void TheHostGivesInvitePowerAndHostThenIsKicked()
        {
            (IFriendService alice, Remote bob) = PartyOfAliceAndBob();
            PartyPlayersList players = Add<PartyPlayersList>();
            Run(() => players.Count == 2);
            var bobItem = (BasePartyMemberListItem)players.ListItems.First(i => i.Data.Username == "Bob");

            // Invite power is given first, then host; each change must show on Bob's side and in
            // Alice's list.
            bobItem.OnGiveInviteButtonClick();
            Run(() => bob.Friends.IHavePartyInvitePower && bobItem.Data.HasInvitePowers);
            bobItem.OnGiveHostButtonClick();
            Run(() => bob.Friends.IAmPartyHost && !alice.IAmPartyHost);

            // As the new host, Bob kicks Alice, who ends up out of the party with one kick
            // notification.
            bob.Friends.Kick(bob.Friends.PartyMembers.First(m => m.Username == "Alice"));
            Run(() => !alice.InParty && bob.Friends.PartyMembers.Count == 1);
            Assert.Single(alice.KickedNotifications);
        }

        [Fact]
        public void TheHostPicksAModeAndStartsAndBothReachTheLobby()
        {
            (IFriendService alice, Remote bob) = PartyOfAliceAndBob();
            // Takes the first mode key in the rules.
            int mode = GlobalServiceLocator.GameRulesService.GetGameRules().GameModes.Keys.First();
            int configured = -1;
            // configured takes the mode only when the result is 0, else -1, so a refused config
            // never ends the wait.
            bob.Friends.OnHostSetPartyConfigs += (brand, gameMode, result) => configured = result == 0 ? gameMode : -1;

            alice.HostSetPartyConfig(0, mode);
            Run(() => configured == mode);
            alice.StartPartyGame(mode);

            // Alice reaches BigLobby and Bob gets CreateLobby for the same mode, not as host.
            Run(() => SceneManager.GetActiveScene().name == "BigLobby" && bob.Got(Server.MessageType.CreateLobby));
            Server.CreateLobbyMessage bobs = bob.Received.OfType<Server.CreateLobbyMessage>().Single();
            Assert.Equal((mode, false), (bobs.GameModeId, bobs.IsHost));
        }

        [Fact]
        public void UnknownNamesSelfAndFriendsAreRefusedAndOnlyPendingRequestsConfirm()
        {
            // Alice is never booted; only Bob and Carol run, each driven by their own Run.
            Remote bob = Connect("Bob");
            Remote carol = Connect("Carol");
            List<bool> answers = new List<bool>();
            bob.Friends.OnAddFriendRequest += answers.Add;

            // Four invites: an unknown name, Bob's own name in lower case, and Carol twice; the
            // answers expected are false, false, true, true.
            foreach (string name in new[] { "Nobody", "bob", "Carol", "Carol" }) bob.Friends.InviteFriend(name);
            bob.Run(() => answers.Count == 4);
            // Carol accepts a request she never got, from an unknown name, and the confirmation
            // reports failure.
            carol.Friends.AcceptFriendRequest(new FriendRequest("Nobody", 99));
            carol.Run(() => carol.Got(Server.MessageType.ConfirmFriendRequest));

            Assert.Equal(new[] { false, false, true, true }, answers);
            Assert.False(carol.Received.OfType<Server.ConfirmFriendRequestMessage>().Single().Success);
        }

        [Fact]
        public void OnlyAHostInvitesOrSetsTheModeAndOnlyConnectedUsersAreInvited()
        {
            Remote bob = Connect("Bob");
            Remote carol = Connect("Carol");
            // Carol disconnects at once, so every invite to her targets a user who is not
            // connected.
            carol.Network.Disconnect();
            List<PartyMemberInvite> failed = new List<PartyMemberInvite>();
            bob.Friends.OnPartyMemberInviteUpdated += failed.Add;
            int result = -1;
            bob.Friends.OnHostSetPartyConfigs += (brand, mode, r) => result = r;

            // The config and the first invite are sent before Bob has a party; the second invite
            // follows once he is host.
            bob.Friends.HostSetPartyConfig(0, 1);
            bob.Friends.InvitePlayerToParty("Carol");
            bob.Friends.CreateParty();
            bob.Run(() => bob.Friends.InParty);
            bob.Friends.InvitePlayerToParty("Carol");
            // Two failed invite updates and a config result of 2 are awaited, and each update must
            // read Failed.
            bob.Run(() => failed.Count == 2 && result == 2);

            Assert.All(failed, i => Assert.Equal(PartyMemberInviteStatus.Failed, i.Status));
        }
    }
}
