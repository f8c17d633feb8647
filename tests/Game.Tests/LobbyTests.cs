/*
 * Runs the lobby and pre-game flows for two players against an in-process game server. Alice is
 * the full program booted by Frames.Boot; Bob is a Remote that owns only a network connection plus
 * lobby and friend services. A test calls StartAliceAndBob, then either JoinGame with LobbyScene
 * or CustomLobbyWithBob, then drives the scene with CatalogRole, Type and PickName, checking Bob's
 * side through his services or the messages he has received. Run passes Bob's Poll to Frames.Run
 * so his connection is polled during every wait. Static lobby timing on the server is shortened in
 * the constructor and restored in Dispose, which also tears down the engine and the service
 * locator.
 */
extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Listener = GameServer::GameServer.Listener;
using ServerLobby = GameServer::GameServer.Lobby;

namespace Game.Tests
{
    /// The lobby and the pre-game: the program (as the player starts it, logged in as Alice) against the
    /// game server's stand-in in-process, with Bob as a bare client of it (its own network and services).
    [Collection("Engine")]
    public class LobbyTests : IDisposable
    {
        class Remote
        {
            public readonly TOSNetworkService Network;
            public readonly LobbyService Lobby;
            public readonly FriendService Friends;
            public readonly List<Server.BaseMessage> Received = new List<Server.BaseMessage>();

            public Remote(int port, string name)
            {
                SharedInfoProfile profile = ScriptableObject.CreateInstance<SharedInfoProfile>();
                profile.Host = "127.0.0.1";
                profile.TCPPort = port;
                Network = new TOSNetworkService(profile, new BMG.ServiceLogger(name));
                Lobby = new LobbyService(Network);
                // The game rules come from Alice's global services, so a Remote can only be built
                // after the program has started.
                Lobby.SetGameRules(GlobalServiceLocator.GameRulesService.GetGameRules());
                Friends = new FriendService(Network);
                // Both handlers are subscribed before Connect, so the login and Bob's first
                // incoming messages are not missed.
                Network.OnAnyMessage += Received.Add;
                Network.OnConnected += () => Network.SendMessage(new Client.Login.LoginMessage(name, "pw", Client.LoginType.Mobile, Client.Platform.WEB, 1, ""));
                Network.Connect();
            }

            public T Last<T>() where T : Server.BaseMessage
            {
                // Returns the most recent received message of type T, or null if none came.
                return Received.OfType<T>().LastOrDefault();
            }
        }

        readonly Listener server_ = new Listener(0);
        /// <summary>
        /// Null until StartAliceAndBob runs; Run and Dispose both allow for that.
        /// </summary>
        Remote bob_;

        public LobbyTests()
        {
            server_.Start();
            // TimeScale is static on the server lobby type. The Engine collection keeps the tests
            // from overlapping, and Dispose restores it to 1.
            ServerLobby.TimeScale = 0.05;
        }

        public void Dispose()
        {
            // Bob and Alice disconnect before the server stops, and Alice's network is touched
            // only if the locator got ready. Engine.Reset and GlobalServiceLocator.Destroy then
            // leave the next test to boot from scratch, and FillSeconds goes back to 20 because
            // one test lowers it.
            if (bob_ != null) bob_.Network.Disconnect();
            if (GlobalServiceLocator.IsReady) GlobalServiceLocator.NetworkService.Disconnect();
            server_.Stop();
            Engine.Reset();
            GlobalServiceLocator.Destroy();
            ServerLobby.TimeScale = 1;
            ServerLobby.FillSeconds = 20;
        }

        void Run(Func<bool> until)
        {
            // The third argument gives Frames.Run Bob's Poll, so Bob's connection is polled during
            // each wait; the ?. makes it do nothing before Bob exists.
            Assert.True(Frames.Run(until, 20, () => bob_?.Network.Poll()), "timed out");
        }

        /// The program logged in as Alice, with Bob logged in too.
        void StartAliceAndBob()
        {
            Frames.Boot(server_.Port.ToString());
            Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete && SceneManager.GetActiveScene().name == "BigLogin");
            GlobalServiceLocator.UserService.Login("Alice", "pw", Client.LoginType.Mobile, 1);
            bob_ = new Remote(server_.Port, "Bob");
            // Both logins are waited on together: Alice's through the user service, and Bob's by a
            // LoadHomePageMessage among his received messages.
            Run(() => GlobalServiceLocator.UserService.IsLoggedIn && bob_.Received.OfType<Server.LoadHomePageMessage>().Any());
        }

        BigLobbySceneController LobbyScene(int users)
        {
            BigLobbySceneController scene = null;
            // Readiness needs the scene, at least users entries in the user list, and at least one
            // chat item.
            Run(() => (scene = UnityEngine.Object.FindObjectOfType<BigLobbySceneController>()) != null && scene.UserList.Count >= users && scene.ChatBox.chatList.Count > 0);
            return scene;
        }

        /// Alice hosts a custom lobby that Bob joins, through a party.
        BigLobbySceneController CustomLobbyWithBob()
        {
            // Alice creates a party and invites Bob, Bob accepts the first pending invite, and
            // once Bob has seen the acceptance Alice starts a party game. The test expects this to
            // land both in a lobby with Alice as host.
            GlobalServiceLocator.FriendService.CreateParty();
            Run(() => GlobalServiceLocator.FriendService.InParty);
            GlobalServiceLocator.FriendService.InvitePlayerToParty("Bob");
            Run(() => bob_.Friends.PartyInvites.Count > 0);
            bob_.Friends.SendPartyInviteResponse(bob_.Friends.PartyInvites[0], PartyResponse.Accept);
            Run(() => bob_.Received.OfType<Server.AcceptedPartyInviteMessage>().Any());
            GlobalServiceLocator.FriendService.StartPartyGame(2);
            return LobbyScene(2);
        }

        static string Chat(ChatController chat)
        {
            // Every chat item is cast to BasicChatListItem, so any other item type throws. Labels
            // are joined with newlines so Contains can search the whole chat.
            return string.Join("\n", chat.chatList.ListItems.Select(i => ((BasicChatListItem)i).MessageLabel.text));
        }

        static void Type(TMP_InputField input, string text)
        {
            input.text = text;
            // EndEdit commits the text; the chat tests then expect the line sent and the field
            // cleared.
            input.EndEdit();
        }

        static void PickName(BigPreGameSceneController pregame, string name)
        {
            pregame.PickNamesInput.text = name;
            pregame.HandleUserSubmittedName();
        }

        static RoleListItem CatalogRole(BigLobbySceneController scene, int entry, string name)
        {
            // Selecting a catalog entry fills it with role items. One frame runs before the
            // search, and First throws if no role of that name is under the entry.
            scene.CatalogList.SelectItem(entry);
            Engine.Tick(1f / 30f);
            return scene.CatalogList.ListItems[entry].GetComponentsInChildren<RoleListItem>().First(r => r.Data.Name == name);
        }

        [Fact]
        public void AClassicLobbyShowsItsUsersAndTheirRolesAsOthersComeAndGo()
        {
            StartAliceAndBob();
            GlobalServiceLocator.LobbyService.JoinGame(1);
            BigLobbySceneController scene = LobbyScene(1);
            // In mode 1 the single role listed for one player is expected to be Sheriff; when Bob
            // joins, Doctor must follow as the second role.
            Assert.Equal("Sheriff", scene.RoleList.GetListData().Single().Name);

            bob_.Lobby.JoinGame(1);
            Run(() => scene.UserList.Count == 2);
            Assert.Equal(new[] { "Alice", "Bob" }, scene.UserList.GetListData().Select(u => u.Username));
            Assert.Equal("Doctor", scene.RoleList.GetListData()[1].Name);
            Run(() => bob_.Lobby.CurrentLobby.Users.Count == 2);
            // Positions start at 0 with Alice, so Bob, the second to join, must sit at 1.
            Assert.Equal(1, bob_.Lobby.CurrentLobby.Me.Position);

            bob_.Lobby.LeaveLobby();
            // Waiting for Bob's ReturnToHomeMessage as well as the user count makes sure his leave
            // has finished. The role list must then shrink back to one and the chat must name Bob
            // in bold.
            Run(() => scene.UserList.Count == 1 && bob_.Received.OfType<Server.ReturnToHomeMessage>().Any());
            Assert.Single(scene.RoleList.GetListData());
            Assert.Contains("<b>Bob</b>", Chat(scene.ChatBox));

            // Leaving asks for confirmation; button1 confirms, which must return to BigHome and
            // clear the current lobby.
            scene.HandleClickLeaveLobby();
            DialogController dialog = null;
            Run(() => (dialog = UnityEngine.Object.FindObjectOfType<DialogController>()) != null);
            dialog.button1.Press();
            Run(() => SceneManager.GetActiveScene().name == "BigHome");
            Assert.Null(GlobalServiceLocator.LobbyService.CurrentLobby);
        }

        [Fact]
        public void LobbyChatReachesEveryoneAndNamesItsSender()
        {
            StartAliceAndBob();
            GlobalServiceLocator.LobbyService.JoinGame(1);
            BigLobbySceneController scene = LobbyScene(1);
            bob_.Lobby.JoinGame(1);
            Run(() => scene.UserList.Count == 2);

            // Alice sends by typing into the input and Bob through his service. The wait ends only
            // when each side has the other's line, with Bob's copy at position 0, Alice's seat.
            Type(scene.ChatBox.chatInput, "hello all");
            bob_.Lobby.SendChatMessage("hi Alice");
            Run(() => Chat(scene.ChatBox).Contains("hi Alice") && bob_.Received.OfType<Server.ChatBoxMessage>().Any(m => m.Position == 0 && m.Text == "hello all"));

            Assert.Contains(": hello all", Chat(scene.ChatBox));
            Assert.Contains("Bob</color>: hi Alice", Chat(scene.ChatBox));
            Assert.Equal("", scene.ChatBox.chatInput.text);
        }

        [Fact]
        public void TheHostAddsAndRemovesRolesAndOthersSeeTheList()
        {
            StartAliceAndBob();
            BigLobbySceneController scene = CustomLobbyWithBob();
            Assert.True(scene.StartGameButton.gameObject.activeSelf);

            // Catalog entry 0 holds Sheriff and Doctor and entry 1 holds Godfather. The order of
            // presses is the order the role list must show, and Bob's copy reaching three roles
            // shows the additions were sent to him.
            CatalogRole(scene, 0, "Sheriff").button.Press();
            CatalogRole(scene, 1, "Godfather").button.Press();
            CatalogRole(scene, 0, "Doctor").button.Press();
            Run(() => bob_.Lobby.CurrentLobby.CustomRoles.Count == 3);
            Assert.Equal(new[] { "Sheriff", "Godfather", "Doctor" }, scene.RoleList.GetListData().Select(r => r.Name));
            Assert.False(scene.InvalidRoleListMessageLabel.gameObject.activeInHierarchy);

            // Selecting an item in the role list removes it, here the first, Sheriff, for Alice
            // and Bob alike.
            scene.RoleList.SelectItem(0);
            Run(() => bob_.Lobby.CurrentLobby.CustomRoles.Count == 2);
            Assert.Equal(new[] { "Godfather", "Doctor" }, scene.RoleList.GetListData().Select(r => r.Name));
            Assert.Equal(new[] { "Godfather", "Doctor" }, bob_.Lobby.CurrentLobby.CustomRoles.Select(r => r.Name));
            Assert.Equal(2, GlobalServiceLocator.LobbyService.CurrentLobby.CustomRoles.Count);

            // Bob, who is not host, sends an add-role request directly. His later chat line "done"
            // is waited for so the request has had its turn before the count is checked, which
            // must still be 2.
            bob_.Network.SendMessage(new Client.Lobby.AddRoleMessage(4));
            bob_.Lobby.SendChatMessage("done");
            Run(() => Chat(scene.ChatBox).Contains("done"));
            Assert.Equal(2, scene.RoleList.Count);
        }

        [Fact]
        public void TheHostStartsTheGameAndALeavingUserCancelsTheStart()
        {
            StartAliceAndBob();
            BigLobbySceneController scene = CustomLobbyWithBob();
            scene.HandleClickStartGame();
            // Starting with no roles must be refused with a chat message, and nothing may be sent
            // to Bob.
            Run(() => Chat(scene.ChatBox).Contains("There must be as many roles as players."));
            Assert.False(bob_.Received.OfType<Server.HostClickedStartMessage>().Any());

            CatalogRole(scene, 0, "Sheriff").button.Press();
            CatalogRole(scene, 1, "Godfather").button.Press();
            // The countdown started next must still be showing when Bob leaves, with TimeScale set
            // to 10 for it; Dispose restores 1.
            ServerLobby.TimeScale = 10;
            scene.HandleClickStartGame();
            Run(() => scene.Timer.gameObject.activeSelf && bob_.Received.OfType<Server.HostClickedStartMessage>().Any());
            Assert.False(scene.StartGameButton.interactable);

            // Bob leaving must cancel the countdown, hide the timer, re-enable the start button
            // and announce the cancellation in chat.
            bob_.Lobby.LeaveLobby();
            Run(() => !scene.Timer.gameObject.activeSelf);
            Assert.True(scene.StartGameButton.interactable);
            Assert.Contains("The countdown was cancelled", Chat(scene.ChatBox));
        }

        [Fact]
        public void AVoteToRepickGivesTheHostToTheNextUser()
        {
            StartAliceAndBob();
            BigLobbySceneController scene = CustomLobbyWithBob();
            Type(scene.ChatBox.chatInput, "/repick");
            // The reply to "/repick" is checked with no wait, so it must already be in the chat
            // when Type returns.
            Assert.Contains("10 seconds", Chat(scene.ChatBox));

            // Bob's vote completes the repick: the host role must pass from Alice to Bob, Alice
            // must lose the start and add-role buttons, and user 1 must be flagged host in Alice's
            // copy.
            bob_.Lobby.RequestRepick();
            Run(() => !GlobalServiceLocator.LobbyService.CurrentLobby.IAmHost && bob_.Lobby.CurrentLobby.IAmHost);
            Run(() => Chat(scene.ChatBox).Contains("Bob is the new host"));
            Assert.False(scene.StartGameButton.gameObject.activeSelf);
            Assert.False(scene.AddRoleButton.gameObject.activeInHierarchy);
            Assert.True(GlobalServiceLocator.LobbyService.CurrentLobby.Users[1].IsHost);
        }

        [Fact]
        public void ARolesDescriptionAndVictoryConditionsCanBeRead()
        {
            StartAliceAndBob();
            GlobalServiceLocator.LobbyService.JoinGame(1);
            BigLobbySceneController scene = LobbyScene(1);
            ((RoleListItem)scene.RoleList.ListItems[0]).HandleRoleButtonClicked();
            // Clicking the first role item must fill the lobby's description panel with Sheriff's
            // name and text.
            Assert.Equal("Sheriff", scene.LobbyRoleDescription.roleNameLabel.text);
            Assert.Contains("suspicious", scene.LobbyRoleDescription.roleDescLabel.text);

            // The active game state is given the lobby's game mode before the popup loads; the
            // popup itself lives on a fresh GameObject outside the scene.
            GlobalServiceLocator.GameService.ActiveGameState.GameMode = GlobalServiceLocator.LobbyService.CurrentLobby.GameMode;
            var popup = new GameObject("Victory").AddComponent<VictoryConditionsPopupController>();
            popup.Load(scene.RoleList.GetListData()[0]);
            List<string> conditions = popup.VictoryConditionsList.GetListData();
            // The first condition must be the formatted town win line, and the list must also hold
            // the mafia kill line.
            Assert.Equal("Win with the <color=#7FFF00> Town</color>", conditions[0]);
            Assert.Contains("Must kill the <color=#DD0000> Mafia</color>", conditions);
        }

        [Fact]
        public void ThePreGameTakesNamesRefusingTakenOnesThenRevealsTheRole()
        {
            StartAliceAndBob();
            BigLobbySceneController scene = CustomLobbyWithBob();
            CatalogRole(scene, 0, "Sheriff").button.Press();
            CatalogRole(scene, 1, "Godfather").button.Press();
            scene.HandleClickStartGame();
            BigPreGameSceneController pregame = null;
            // Starting with Sheriff and Godfather for two players leads to the pre-game, which is
            // waited on until the name panel shows.
            Run(() => (pregame = UnityEngine.Object.FindObjectOfType<BigPreGameSceneController>()) != null && pregame.PickNamesPanel.activeSelf);

            // Chat sent before a name is picked must be answered with a prompt to choose one.
            // "Al1ce" must be refused with a message mentioning letters, and "Goody Alice"
            // accepted and announced in bold.
            Type(pregame.ChatboxController.chatInput, "too soon");
            Assert.Contains("choose a name", Chat(pregame.ChatboxController));
            PickName(pregame, "Al1ce");
            Run(() => Chat(pregame.ChatboxController).Contains("letters"));
            PickName(pregame, "Goody Alice");
            Run(() => Chat(pregame.ChatboxController).Contains("<b>Goody Alice</b>"));
            // Bob asks for the same name in lower case and must get an InvalidNameMessage with
            // NameTaken, so the taken check ignores letter case.
            bob_.Network.SendMessage(new Client.Game.RequestNameMessage("goody alice"));
            Run(() => bob_.Last<Server.InvalidNameMessage>() != null);
            Assert.Equal(ServerLobby.NameTaken, bob_.Last<Server.InvalidNameMessage>().Reason);
            Type(pregame.ChatboxController.chatInput, "ready");
            Run(() => bob_.Received.OfType<Server.ChatBoxMessage>().Any(m => m.Text == "ready"));

            // Once Bob's name is accepted, the roles are dealt. The state must hold two roles with
            // the name panel hidden, players listed Alice then Bob, and Alice's role one of the
            // two, shown on the reveal panel.
            bob_.Network.SendMessage(new Client.Game.RequestNameMessage("Goody Bob"));
            GameState state = GlobalServiceLocator.GameService.ActiveGameState;
            Run(() => state.RoleList.Count == 2 && !pregame.PickNamesPanel.activeSelf);
            Assert.Equal(new[] { "Goody Alice", "Goody Bob" }, state.Players.Select(p => p.Name));
            Assert.Contains(state.Me.CurrentRole.Name, new[] { "Sheriff", "Godfather" });
            Assert.Equal(state.Me.CurrentRole.Name, pregame.RoleRevealPanel.RoleName.text);
            Assert.Equal(2, pregame.RoleRevealPanel.roleLotListController.Count);
            // With two roles in the list, the first lot entry is expected to read 50%.
            Assert.Equal("50%", ((RoleLotEntryController)pregame.RoleRevealPanel.roleLotListController.ListItems[0]).OddsLabel.text);
            Assert.Equal(new[] { "Sheriff", "Godfather" }, state.RoleList.Select(r => r.Name));
        }
   
        [Fact]
        public void AClassicLobbyFillsItsFreeSeatsAndDealsARoleOfItsList()
        {
            StartAliceAndBob();
            // FillSeconds at 0.5 makes the server fill the lobby's free seats quickly. The lobby
            // must reach 15 users with its timer running and 15 roles listed, and Dispose restores
            // 20.
            ServerLobby.FillSeconds = 0.5;
            GlobalServiceLocator.LobbyService.JoinGame(1);
            BigLobbySceneController scene = LobbyScene(1);
            Run(() => scene.UserList.Count == 15 && scene.Timer.gameObject.activeSelf);
            Assert.Equal(15, scene.RoleList.Count);

            BigPreGameSceneController pregame = null;
            Run(() => (pregame = UnityEngine.Object.FindObjectOfType<BigPreGameSceneController>()) != null && pregame.PickNamesPanel.activeSelf);
            // Only Alice picks a name, yet the state must end with 15 named players, so every
            // other seat is named without any request from this test.
            PickName(pregame, "Goody Alice");
            GameState state = GlobalServiceLocator.GameService.ActiveGameState;
            Run(() => state.RoleList.Count == 15 && state.Me != null);
            Assert.Equal("Goody Alice", state.Me.Name);
            Assert.Equal(15, state.Players.Count(p => !string.IsNullOrEmpty(p.Name)));
            // Entry 12 of the role list must be the Random Town slot, while Alice's dealt role id
            // must not be a key of RandomRoles, so she holds a concrete role.
            Assert.Equal("Random Town", state.RoleList[12].Name);
            Assert.False(GlobalServiceLocator.GameRulesService.GetGameRules().RandomRoles.ContainsKey(state.Me.CurrentRole.Id));
        }
    }
}
