/*
 * Plays a whole game between the booted program, logged in as Alice, and an in-process Listener,
 * sometimes with a second bare client, Bob, and then checks the end-game scene. The constructor
 * starts the listener and changes the static lobby and session timings, and Dispose puts them
 * back, since they are shared with every later test. PlayToTheEnd drives the login, the queue and
 * the lobby until the first day, can rig the roles, ends the game under the lobby's lock and waits
 * for BigEndGameSceneController to receive its data. Run wraps Frames.Run and polls Bob's
 * connection every frame, and every message Alice and Bob receive is logged for later assertions.
 */
extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI.EndGame;
using Xunit;
using Listener = GameServer::GameServer.Listener;
using ServerLobby = GameServer::GameServer.Lobby;
using ServerSession = GameServer::GameServer.Session;

namespace Game.Tests
{
    /// The end of a game and the end-game scene: the program (as the player starts it, logged in as Alice)
    /// plays a game against the game server's stand-in in-process, Bob a bare client in it, and the
    /// stand-in ends the game.
    [Collection("Engine")]
    public class EndGameTests : IDisposable
    {
        /// <summary>
        /// Mode, group and role ids as passed to LobbyFor, compared with WinningGroup and given to
        /// seats; Classic and Town share the value 1 but count different things.
        /// </summary>
        const int Classic = 1, Ranked = 6, Town = 1, Jailor = 4, Mafioso = 23;
        /// <summary>
        /// Port 0 lets the operating system choose; server_.Port carries the real port to both
        /// clients.
        /// </summary>
        readonly Listener server_ = new Listener(0);
        TOSNetworkService bob_;
        /// <summary>
        /// Filled from OnAnyMessage, so they hold every message of the test in order of arrival.
        /// </summary>
        readonly List<Server.BaseMessage> bobGot_ = new List<Server.BaseMessage>(), aliceGot_ = new List<Server.BaseMessage>();

        public EndGameTests()
        {
            // The timing fields are static: here a lobby fills after 1 second, the queue wait is
            // zero, the lobby clock runs at 0.01 and the end-game time is set large.
            server_.Start();
            ServerLobby.TimeScale = 0.01;
            ServerLobby.FillSeconds = 1;
            ServerLobby.EndGameSeconds = 10000;
            ServerSession.QueueSeconds = 0;
        }

        public void Dispose()
        {
            // Bob exists only in tests that asked for him.
            if (bob_ != null) bob_.Disconnect();
            server_.Stop();
            // The values set here are the ones Dispose treats as normal, so later tests of other
            // classes start from them.
            ServerLobby.TimeScale = 1;
            ServerLobby.FillSeconds = 20;
            ServerLobby.EndGameSeconds = 100;
            ServerSession.QueueSeconds = 3;
        }

        void Run(Func<bool> until)
        {
            // Bob's connection only advances when Poll is called, and the failure message names
            // the scene where the wait stalled.
            Assert.True(Frames.Run(until, 30, () => bob_?.Poll()), "timed out in " + SceneManager.GetActiveScene().name);
        }

        void LogInBob()
        {
            // A new profile points Bob at the local listener's port.
            SharedInfoProfile profile = ScriptableObject.CreateInstance<SharedInfoProfile>();
            profile.Host = "127.0.0.1";
            profile.TCPPort = server_.Port;
            bob_ = new TOSNetworkService(profile, new BMG.ServiceLogger("Bob"));
            // Handlers are added before Connect so the connect event and the first messages are
            // not missed; the login goes out once the connection is up.
            bob_.OnAnyMessage += bobGot_.Add;
            bob_.OnConnected += () => bob_.SendMessage(new Client.Login.LoginMessage("Bob", "pw", Client.LoginType.Mobile, Client.Platform.WEB, 1, ""));
            bob_.Connect();
            // LoadHomePage marks Bob as logged in.
            Run(() => bobGot_.OfType<Server.LoadHomePageMessage>().Any());
        }

        /// Alice (with Bob when asked) plays a game of the mode until its first day, when the stand-in ends it,
        /// to the end-game scene; given a role for Alice, it gives her that and all but the Town die: Town wins.
        BigEndGameSceneController PlayToTheEnd(int mode, bool withBob, int aliceRole = -1)
        {
            // The lobby for the mode is taken before anyone joins, so the test can later read its
            // day and seats.
            ServerLobby lobby = server_.LobbyFor(mode, false);
            Frames.Boot(server_.Port.ToString());
            Run(() => GlobalServiceLocator.IsReady && SceneManager.GetActiveScene().name == "BigLogin");
            // Boot created a new NetworkService, so Alice's log is attached only after it.
            GlobalServiceLocator.NetworkService.OnAnyMessage += aliceGot_.Add;
            GlobalServiceLocator.UserService.Login("Alice", "pw", Client.LoginType.Mobile, 1);
            Run(() => SceneManager.GetActiveScene().name == "BigHome");
            // The ranked popup is accepted as soon as it appears, so a ranked queue goes ahead
            // with nobody clicking.
            GlobalServiceLocator.LobbyService.OnAcceptRankedPopup += GlobalServiceLocator.LobbyService.AcceptRankedQueue;
            if (withBob) LogInBob();
            GlobalServiceLocator.LobbyService.JoinGame(mode);
            if (withBob) bob_.SendMessage(new Client.Home.JoinGameMessage(mode));
            // A day above 0 means the game has started.
            Run(() => lobby.Day > 0);
            // The seat change, the dead list and EndGame are done together while the lobby is
            // locked, as one step for any code that locks the same lobby.
            lock (lobby)
            {
                if (aliceRole >= 0)
                {
                    // Example: with Jailor (4) every seat whose role's group is not Town (1) joins
                    // Dead by index; with Mafioso (23) Alice's own seat is among them, so she
                    // loses.
                    lobby.Seats.Find(s => s.Name == "Alice").RoleId = aliceRole;
                    for (int p = 0; p < lobby.Seats.Count; p++)
                        if (ServerLobby.WinningGroup(lobby.Seats[p].RoleId) != Town) lobby.Dead.Add(p);
                }
                lobby.EndGame();
            }
            BigEndGameSceneController scene = null;
            // The scene is found first and then awaited until its EndGameData has arrived.
            Run(() => (scene = UnityEngine.Object.FindObjectOfType<BigEndGameSceneController>()) != null && scene.EndGameData != null);
            return scene;
        }

        static EndGamePartyMembersListController PlayerList(BaseEndGameSceneController scene)
        {
            return scene.endGameDetailsPanelController.playersPanel.GetComponent<EndGamePartyMembersListController>();
        }

        static BigEndGamePartyMemberListItem Item(BaseEndGameSceneController scene, string account)
        {
            // Single fails the test if the account is missing from the list or listed twice.
            return (BigEndGamePartyMemberListItem)PlayerList(scene).ListItems.Single(i => i.Data.AccountName == account);
        }

        static string Chat(BaseEndGameSceneController scene)
        {
            // Joins the chat labels with newlines so tests can search the whole chat as one text.
            return string.Join("\n", scene.chatController.chatList.ListItems.Select(i => ((BasicChatListItem)i).MessageLabel.text));
        }

        [Fact]
        public void TheResultsShowWhoWonEachPlayersRoleAndTheStats()
        {
            // No role is rigged, so the expected result is worked out from the data: a draw group
            // gives Draw, else Win when Alice's final role is in the winning group, else Loss.
            BigEndGameSceneController scene = PlayToTheEnd(Classic, false);
            Run(() => scene.resultsPanel.activeSelf);
            EndGameData data = scene.EndGameData;
            EndGamePartyMemberInfo alice = data.GetPlayerInfo("Alice");
            bool won = ServerLobby.WinningGroup(alice.FinalRoleId) == data.WinningGroup;
            EndGameResult result = data.WinningGroup == ServerLobby.DrawGroup ? EndGameResult.Draw : won ? EndGameResult.Win : EndGameResult.Loss;
            Assert.Equal(result, data.GameResult);
            Assert.Equal(result == EndGameResult.Win ? "Victory" : result == EndGameResult.Draw ? "Draw" : "Defeat", scene.headerResultLabel.text);
            // A win earns +20 merit points; a loss or a draw earns +10.
            Assert.Equal(result == EndGameResult.Win ? "+20" : "+10", scene.meritPointsEarnedLabel.text);
            Server.SomeoneHasWonMessage winners = aliceGot_.OfType<Server.SomeoneHasWonMessage>().Single();
            Assert.Equal(data.WinningGroup, winners.WinningFaction);
            // The winners message must list the positions of exactly those party members whose
            // final role is in the winning group, in list order.
            Assert.Equal(data.PartyMemberList.Where(p => ServerLobby.WinningGroup(p.FinalRoleId) == data.WinningGroup).Select(p => p.Position), winners.WinningPositions);

            var stats = scene.endGameDetailsPanelController.endGameStatsPanel.GetComponent<EndGameStatsPanelController>();
            Assert.True(stats.regularStatsPanel.activeSelf);
            Assert.Equal(result == EndGameResult.Win, stats.regularWinPlusOne.activeSelf);
            // The regular win, loss and draw counters all show 0.
            Assert.Equal(new[] { "0", "0", "0" }, new[] { stats.winRegularNumLabel.text, stats.lossRegularNumLabel.text, stats.drawRegularNumLabel.text });

            // Next shows the player list, which is awaited until all 15 players are in it.
            scene.HandleClickNext();
            GameRules rules = GlobalServiceLocator.GameRulesService.GetGameRules();
            Run(() => PlayerList(scene).Count == 15);
            // Each row shows the name of the player's final role from the game rules, in the same
            // order as PartyMemberList.
            Assert.Equal(data.PartyMemberList.Select(p => rules.Roles[p.FinalRoleId].Name), PlayerList(scene).ListItems.Select(i => ((BaseEndGamePartyMemberListItem)i).RoleName.text));
        }

        [Fact]
        public void ARankedWinThatCrossesATierShowsTheRankUp()
        {
            // A Jailor is in the Town group, so Alice wins; the rank-up panel shows before the
            // results, from Bronze to Silver.
            BigEndGameSceneController scene = PlayToTheEnd(Ranked, false, Jailor);
            Run(() => scene.rankUpPanel.activeSelf);
            Assert.Equal(new[] { "Bronze", "Silver" }, new[] { scene.rankUpController.currentTitleText.text, scene.rankUpController.upgradedTitleText.text });
            Run(() => scene.resultsPanel.activeSelf);
            Assert.Equal(EndGameResult.Win, scene.EndGameData.GameResult);
            var stats = scene.endGameDetailsPanelController.endGameStatsPanel.GetComponent<EndGameStatsPanelController>();
            Assert.True(stats.inPlacementPanel.activeSelf);
            // This is the first of 10 placement games.
            Assert.Equal("1/10", stats.placementGamesPlayedNumLabel.text);
        }

        [Fact]
        public void ARankedLossShowsNoRankUp()
        {
            BigEndGameSceneController scene = PlayToTheEnd(Ranked, false, Mafioso);
            Run(() => scene.resultsPanel.activeSelf);
            Assert.Equal("Defeat", scene.headerResultLabel.text);
            // The loss costs 25 rating points, and the user service's season rating for the ranked
            // mode shows 1155 afterwards.
            Assert.Equal(-25, scene.EndGameData.ELOChange);
            Assert.Equal(1155, GlobalServiceLocator.UserService.RankedInfoMap[Ranked].SeasonRating);
            // Without a rank-up the upgraded title stays empty.
            Assert.Equal("", scene.rankUpController.upgradedTitleText.text);
        }

        [Fact]
        public void TheEndGameLobbyRelaysItsChatAndShowsTheQuickPing()
        {
            BigEndGameSceneController scene = PlayToTheEnd(Classic, true);
            scene.HandleClickNext();
            Assert.True(scene.chatPanel.activeSelf);
            // The quick ping controller sits on the merit points label's object.
            EndGameQuickPingController ping = scene.meritPointsEarnedLabel.GetComponent<EndGameQuickPingController>();
            Run(() => ping.quickPing.activeSelf);

            scene.chatController.chatInput.text = "good game";
            scene.chatController.chatInput.EndEdit();
            // Bob sends an ordinary chat message, and it appears in Alice's end-game chat under
            // his OriginalName.
            bob_.SendMessage(new Client.Global.ChatMessage("well played"));
            EndGamePartyMemberInfo bob = scene.EndGameData.GetPlayerInfo("Bob");
            Run(() => Chat(scene).Contains(bob.OriginalName) && Chat(scene).Contains("well played"));
            // Alice's line reaches Bob as an after-game chat message carrying her seat position.
            Run(() => bobGot_.OfType<Server.AfterGameScreenChatMessage>().Any(m => m.Message == "good game"));
            Assert.Equal(scene.EndGameData.GetPlayerInfo("Alice").Position, bobGot_.OfType<Server.AfterGameScreenChatMessage>().First(m => m.Message == "good game").Position);
        }

        [Fact]
        public void APlayerOfTheListIsReportedAndAddedAsAFriend()
        {
            BigEndGameSceneController scene = PlayToTheEnd(Classic, true);
            scene.HandleClickNext();
            Run(() => PlayerList(scene).Count == 15);
            // One more frame after the list fills lets the rows set up their buttons.
            Engine.Tick(1f / 30f);
            BigEndGamePartyMemberListItem bob = Item(scene, "Bob");
            Assert.True(bob.ReportButton.interactable && bob.AddFriendButton.gameObject.activeSelf);
            // Alice's own row offers no report button.
            Assert.False(Item(scene, "Alice").ReportButton.gameObject.activeSelf);

            bob.HandleClickReport();
            // The report popup opens under SafeZone; its reasons load over frames, so the test
            // waits before submitting.
            ReportPlayerController report = scene.SafeZone.GetComponentInChildren<ReportPlayerController>();
            Run(() => report.ReasonDropdown.options.Count > 0);
            report.SubmitButton.Press();
            // After submitting, the player counts as reported by position, the row's report button
            // is disabled and the chat announces the report.
            Assert.True(GlobalServiceLocator.GameService.IsPlayerAlreadyReported(bob.Data.Position));
            Assert.False(bob.ReportButton.interactable);
            Assert.Contains("A report was filed against Bob.", Chat(scene));

            // The add-friend popup opens with Bob's name already filled in, and the request
            // reaches Bob as a notification.
            bob.HandleClickAddFriend();
            AddFriendPopupController add = scene.SafeZone.GetComponentInChildren<AddFriendPopupController>();
            Assert.Equal("Bob", add.InputField.text);
            add.OnClickAdd();
            Run(() => bobGot_.OfType<Server.FriendRequestNotificationMessage>().Any());
        }

        [Fact]
        public void AWinnerNotLoggedInToFacebookIsNotOfferedToShare()
        {
            // With Jailor, Town wins, and the server sends Alice a FacebookShareWinMessage for
            // Town.
            BigEndGameSceneController scene = PlayToTheEnd(Classic, false, Jailor);
            Assert.NotNull(scene.GetComponent<FacebookShareController>());
            Run(() => aliceGot_.OfType<Server.FacebookShareWinMessage>().Any(m => m.WinningGroupId == Town));
            // One frame lets the share controller react; since Facebook is not logged in, no share
            // popup appears.
            Engine.Tick(1f / 30f);
            Assert.False(GlobalServiceLocator.FacebookService.IsInitializedAndLoggedIn());
            Assert.Null(UnityEngine.Object.FindObjectOfType<ShareWinPopupController>());
        }

        [Fact]
        public void LeavingTheEndGameGoesHomeAndTheOthersSeeItLeft()
        {
            BigEndGameSceneController scene = PlayToTheEnd(Classic, true);
            // Leaving returns Alice to BigHome.
            scene.HandleClickLeave();
            Run(() => SceneManager.GetActiveScene().name == "BigHome");
            int alice = scene.EndGameData.GetPlayerInfo("Alice").Position;
            // Bob waits for a user-info message holding Alice's position, and the last one
            // received must mark her as Left.
            Run(() => bobGot_.OfType<Server.AfterGameScreenUserInfoMessage>().Any(m => m.UserState.ContainsKey(alice)));
            Assert.Equal(EndGamePartyMemberStatus.Left, bobGot_.OfType<Server.AfterGameScreenUserInfoMessage>().Last().UserState[alice]);
        }
    }
}
