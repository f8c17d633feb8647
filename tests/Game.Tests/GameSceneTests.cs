/*
 * Runs the whole client against an in-process game server. Run pumps engine frames, Bob's client
 * and the server's thread until a condition holds or time runs out. Play takes Alice from boot to
 * the first day, and each test then presses the scene's controls and waits for the server's lobby
 * tables or the client's GameState to reflect them. Alice sits at seat 0 throughout. The server
 * lobby's settings are static, so they are reset after each test. One test plays the design mode's
 * simulator instead, and two feed raw message bytes to a GameService with no server.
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
using ServerLobby = GameServer::GameServer.Lobby;
using R = CustomGameSetup.Role;

namespace Game.Tests
{
    /// The game scene: the program (as the player starts it, logged in as Alice, host of a custom game of
    /// the roles a test asks for, seat-holders in the other seats, Bob a bare client when asked) plays
    /// against the game server's stand-in in-process.
    [Collection("Engine")]
    public class GameSceneTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the listener take a free port, which is read back through Port when the
        /// client boots.
        /// </summary>
        readonly Listener server_ = new Listener(0);
        readonly List<GameState.Phase> phases_ = new List<GameState.Phase>();
        readonly List<Server.BaseMessage> bobGot_ = new List<Server.BaseMessage>();
        TOSNetworkService bob_;
        ServerLobby lobby_;
        BigGameSceneUIController scene_;
        GameState state_;
        int errors_;

        public GameSceneTests()
        {
            server_.Start();
            // TimeScale and Days are static, so a value set here or by a test would carry into
            // later tests unless Dispose restores it.
            ServerLobby.TimeScale = 0.05;
        }

        public void Dispose()
        {
            if (bob_ != null) bob_.Disconnect();
            server_.Stop();
            ServerLobby.TimeScale = 1;
            ServerLobby.Days = 1;
        }

        /// <summary>
        /// Each pass advances the engine by one 30 fps frame, lets Bob's client read its messages,
        /// and, once a server lobby exists, sleeps briefly so the server thread can progress. On
        /// timeout the assertion names the current phase, or the scene before a game exists, and up
        /// to three engine exceptions raised since setup.
        /// </summary>
        void Run(Func<bool> until, int seconds = 30)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!until())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out in " + (state_ != null ? state_.CurrentPhase.ToString() : SceneManager.GetActiveScene().name) + string.Join("\n", Engine.Exceptions.Skip(errors_).Take(3)));
                Engine.Tick(1f / 30f);
                if (bob_ != null) bob_.Poll();
                if (lobby_ != null) Thread.Sleep(2);
            }
        }

        /// Alice hosts a custom game of these roles (she gets one of them, Bob when asked another) and plays it to its first day.
        void Play(bool withBob, params R[] roles)
        {
            Frames.Boot(server_.Port.ToString());
            // The login scene counts only once the services are ready, because the login call
            // below needs them.
            Run(() => GlobalServiceLocator.IsReady && SceneManager.GetActiveScene().name == "BigLogin");
            GlobalServiceLocator.UserService.Login("Alice", "pw", Client.LoginType.Mobile, 1);
            Run(() => SceneManager.GetActiveScene().name == "BigHome");
            if (withBob) PartyWithBob();
            else GlobalServiceLocator.LobbyService.JoinGame(2);
            Run(() => GlobalServiceLocator.LobbyService.CurrentLobby != null && GlobalServiceLocator.LobbyService.CurrentLobby.IAmHost);
            lobby_ = server_.LobbyFor(2, false);
            foreach (R role in roles) GlobalServiceLocator.LobbyService.AddRole((int)role);
            // Roles are added one message at a time, so the game starts only after the server
            // holds all of them.
            Run(() => lobby_.CustomRoles.Count == roles.Length);
            GlobalServiceLocator.LobbyService.StartGame();
            // The handler is attached before any frame is pumped, so the first phase, RoleInfo, is
            // recorded too.
            GlobalServiceLocator.GameService.OnGamePhaseChanged += () => phases_.Add(GlobalServiceLocator.GameService.ActiveGameState.CurrentPhase);
            Run(() => (scene_ = UnityEngine.Object.FindObjectOfType<BigGameSceneUIController>()) != null && phases_.Contains(GameState.Phase.FirstDay));
            state_ = GlobalServiceLocator.GameService.ActiveGameState;
            // Exceptions raised up to here belong to setup. NoErrors and the timeout message count
            // only the ones after this point.
            errors_ = Engine.Exceptions.Count;
        }

        /// Bob (a bare client) accepts Alice's party invite, and the party goes into a custom game.
        void PartyWithBob()
        {
            // Bob gets his own connection settings pointing at the local listener, plus his own
            // network and friend services, so he acts as a second client in the same process.
            SharedInfoProfile profile = ScriptableObject.CreateInstance<SharedInfoProfile>();
            profile.Host = "127.0.0.1";
            profile.TCPPort = server_.Port;
            bob_ = new TOSNetworkService(profile, new BMG.ServiceLogger("Bob"));
            var bobFriends = new FriendService(bob_);
            bob_.OnAnyMessage += bobGot_.Add;
            // Bob logs in as soon as his connection opens, and the arrival of LoadHomePage marks
            // the login as done.
            bob_.OnConnected += () => bob_.SendMessage(new Client.Login.LoginMessage("Bob", "pw", Client.LoginType.Mobile, Client.Platform.WEB, 1, ""));
            bob_.Connect();
            Run(() => bobGot_.OfType<Server.LoadHomePageMessage>().Any());
            GlobalServiceLocator.FriendService.CreateParty();
            Run(() => GlobalServiceLocator.FriendService.InParty);
            GlobalServiceLocator.FriendService.InvitePlayerToParty("Bob");
            Run(() => bobFriends.PartyInvites.Count > 0);
            // Bob accepts the first invite. Alice starts the party game only after the server
            // confirms the acceptance to Bob.
            bobFriends.SendPartyInviteResponse(bobFriends.PartyInvites[0], PartyResponse.Accept);
            Run(() => bobGot_.OfType<Server.AcceptedPartyInviteMessage>().Any());
            GlobalServiceLocator.FriendService.StartPartyGame(2);
        }

        void RunTo(GameState.Phase phase)
        {
            Run(() => state_.CurrentPhase == phase);
        }

        /// The inline action panel of a player's item in the target list.
        ActionPanelController Panel(int position)
        {
            // First throws if no list item has that position.
            return scene_.TargetMenuController.ListItems.Cast<BaseTargetMenuItemController>().First(i => i.Data.Player.Position == position).InlineActionPanel;
        }

        int? ServerTarget(Dictionary<int, int> targets)
        {
            // The server thread writes these dictionaries, so they are read under the lobby's
            // lock. Key 0 is Alice's seat, and a missing entry reads as no target.
            lock (lobby_) return targets.TryGetValue(0, out int t) ? t : (int?)null;
        }

        string Chat()
        {
            return string.Join("\n", scene_.ChatboxController.chatList.ListItems.Select(i => ((BasicChatListItem)i).MessageLabel.text));
        }

        void TypeChat(string text)
        {
            scene_.ChatboxController.chatInput.text = text;
            // Ending the edit is what sends the typed text.
            scene_.ChatboxController.chatInput.EndEdit();
        }

        void NoErrors()
        {
            Assert.Empty(Engine.Exceptions.Skip(errors_));
        }

        [Fact]
        public void ANightTargetIsChosenChangedToSelfAndCancelled()
        {
            Play(false, R.DOCTOR, R.DOCTOR);
            // The doctor has no ability on the first day, so seat 1's ability button is hidden.
            Assert.False(Panel(1).AbilityButton.gameObject.activeSelf);
            RunTo(GameState.Phase.Night);
            Panel(1).HandleToggleAbilityAction();
            Run(() => ServerTarget(lobby_.NightTargets) == 1);
            Assert.True(Panel(1).CancelAbilityButton.gameObject.activeSelf);
            // Choosing herself replaces the earlier choice rather than adding a second one, as
            // both the server entry and AbilityTargets show.
            Panel(0).HandleToggleAbilityAction();
            Run(() => ServerTarget(lobby_.NightTargets) == 0);
            Assert.Equal(new[] { state_.Me }, state_.Me.AbilityTargets);
            // Cancelling removes the server entry and the local targets, and a chat line confirms
            // it.
            Panel(0).HandleToggleCancelAbilityAction();
            Run(() => ServerTarget(lobby_.NightTargets) == null);
            Assert.Empty(state_.Me.AbilityTargets);
            Assert.Contains("You cancelled tonight's choice.", Chat());
            NoErrors();
        }

        [Fact]
        public void AJailorJailsThenExecutesWithADeathNoteAndTheWillIsRead()
        {
            Play(true, R.JAILOR, R.JAILOR);
            // Bob sends his will from his own client so it can be read on Alice's side after he
            // dies.
            bob_.SendMessage(new Client.Game.SendLastWillMessage("Bob's will"));
            Panel(1).HandleToggleAbilityAction();
            Run(() => ServerTarget(lobby_.DayTargets) == 1);
            RunTo(GameState.Phase.Night);
            // Jailing is a day action. At night the prisoner becomes the fixed target, and
            // toggling the ability on it chooses execution.
            Run(() => state_.Me.FixedTarget == state_.Players[1]);
            Panel(1).HandleToggleAbilityAction();
            scene_.OpenDeathNote();
            var note = UnityEngine.Object.FindObjectOfType<JailorDeathNoteController>();
            // The third reason toggle comes back from the server as the note text 2 with the
            // Jailor note type.
            note.ReasonToggles[2].isOn = true;
            note.Close(true);
            Run(() => state_.Players[1].DeathInfo != null && state_.Players[1].DeathNote != null);
            Assert.Equal(new List<int> { ServerLobby.JailorKiller }, state_.Players[1].DeathInfo.How);
            Assert.Equal("2", state_.Players[1].DeathNote);
            Assert.Equal(DeathNoteType.Jailor, state_.Players[1].DeathNoteType);
            // The other player's will is opened only after that player has reached the graveyard.
            Run(() => state_.Players[1].Tags.IsSet(PlayerTag.Graveyard));
            Panel(1).HandleClickLastWillAction();
            Assert.Equal("Bob's will", scene_.OtherLastWill.Text);
            NoErrors();
        }

        [Fact]
        public void AVoteBringsATrialThenAGuiltyVerdictLynches()
        {
            Play(false, R.MAYOR, R.MAYOR);
            RunTo(GameState.Phase.Voting);
            // Alice's own panel has no vote button.
            Assert.False(Panel(0).VoteButton.gameObject.activeSelf);
            Panel(1).HandleToggleVoteAction();
            // Vote counts come back from the server, so each vote and each cancel is awaited
            // before the next step.
            Run(() => state_.Players[1].VoteCount == 1);
            Panel(1).HandleToggleCancelVoteAction();
            Run(() => state_.Players[1].VoteCount == 0);
            Assert.Null(state_.Me.VoteTarget);
            Panel(1).HandleToggleVoteAction();
            RunTo(GameState.Phase.Judgement);
            Assert.Equal(1, state_.TrialPosition);
            Assert.Contains("3 trials remain today.", Chat());
            Assert.True(scene_.JudgementPanel.activeSelf);
            // The guilty verdict lynches seat 1 during the day, and the chat shows the verdict and
            // the tally.
            scene_.HandleGuiltySelected();
            Run(() => state_.Players[1].WasLynched);
            Assert.Equal(GameState.Phase.Day, state_.Players[1].DeathPhase);
            Assert.Contains("voted guilty.", Chat());
            Assert.Contains("The vote is <b>1</b> to <b>0</b>", Chat());
            Run(() => state_.Players[1].Tags.IsSet(PlayerTag.Graveyard));
            NoErrors();
        }

        [Fact]
        public void ThePhasesFollowInOrderToTheWinner()
        {
            Play(false, R.MAYOR, R.MAYOR);
            // Nothing is pressed, so the game runs through its phases unaided until someone wins.
            Run(() => scene_.SomeoneHasWonPanel.gameObject.activeSelf);
            Assert.Equal(new[] { GameState.Phase.RoleInfo, GameState.Phase.FirstDayTransition, GameState.Phase.FirstDay, GameState.Phase.NightTransition,
                GameState.Phase.Night, GameState.Phase.DayTransition, GameState.Phase.Day, GameState.Phase.Discussion, GameState.Phase.Voting, GameState.Phase.EndGame }, phases_);
            Assert.Equal("2", scene_.DayNumberLabel.text);
            NoErrors();
        }

        [Fact]
        public void ASecondTargetIsChosenInTheWitchsMenu()
        {
            Play(false, R.WITCH, R.WITCH);
            RunTo(GameState.Phase.Night);
            Panel(1).HandleToggleAbilityAction();
            var menu = UnityEngine.Object.FindObjectOfType<SecondaryTargetController>();
            Assert.True(menu.GetComponent<Drawer>().IsShown);
            // Position 0 is Alice herself, so the witch makes seat 1 target her. Only the first
            // target appears in the server's entry.
            menu.ListController.SelectItem(menu.ListController.GetListData().FindIndex(p => p.Position == 0));
            menu.HandleConfirm();
            Assert.Equal(new[] { state_.Players[1], state_.Me }, state_.Me.AbilityTargets);
            Assert.Contains("You will make them target you.", Chat());
            Run(() => ServerTarget(lobby_.NightTargets) == 1);
            NoErrors();
        }

        [Fact]
        public void EachAbilityMenuOpensOnATarget()
        {
            Play(false, R.POTION_MASTER, R.POTION_MASTER);
            RunTo(GameState.Phase.Night);
            foreach (AuxAbilityMenuController prefab in scene_.AuxAbilityMenus.Values)
            {
                // Each auxiliary menu prefab is opened once on seat 1, so any exception raised
                // while setting it up shows in NoErrors.
                AuxAbilityMenuController menu = UnityEngine.Object.Instantiate(prefab);
                menu.ActiveGameState = state_;
                menu.SetTarget(state_.Players[1]);
                menu.Show();
            }
            Panel(1).HandleToggleAbilityAction();
            var potions = UnityEngine.Object.FindObjectsOfType<PotionMasterAbilityMenuController>().Last();
            // Confirming the potion at index 1 leaves seat 1 as the only target.
            potions.HandlePotionSelected(1);
            potions.HandleClickConfirm();
            Assert.Equal(new[] { state_.Players[1] }, state_.Me.AbilityTargets);
            NoErrors();
        }

        [Fact]
        public void TheJailorHearsTheJailingWhenTheNightStarts()
        {
            Play(false, R.JAILOR, R.JAILOR);
            Panel(1).HandleToggleAbilityAction();
            RunTo(GameState.Phase.Night);
            // The jailing message comes with the night, so it is awaited rather than asserted at
            // once.
            Run(() => Chat().Contains("Your prisoner is locked in your jail for the night."));
            NoErrors();
        }

        [Fact]
        public void AJailorMayExecuteItsPrisonerFromTheSecondNight()
        {
            // With Days at 2 the game reaches a second night, and Dispose sets it back to 1.
            ServerLobby.Days = 2;
            Play(false, R.JAILOR, R.JAILOR);
            Panel(1).HandleToggleAbilityAction();
            RunTo(GameState.Phase.Night);
            // On the first night the prisoner cannot be targeted, so no execution is offered.
            Assert.False(state_.Me.CanTarget(state_, state_.Players[1]));
            RunTo(GameState.Phase.Voting);
            Panel(1).HandleToggleAbilityAction();
            RunTo(GameState.Phase.Night);
            // Both the counter and the targeting rule update from server messages during the
            // night, so they are awaited together.
            Run(() => state_.Me.AbilitiesRemaining > 0 && state_.Me.CanTarget(state_, state_.Players[1]));
            NoErrors();
        }

        [Fact]
        public void APirateDuelsAndHearsTheOutcome()
        {
            Play(false, R.PIRATE, R.PIRATE);
            Panel(1).HandleToggleAbilityAction();
            Run(() => ServerTarget(lobby_.DayTargets) == 1);
            RunTo(GameState.Phase.Night);
            PirateMenuController menu = null;
            Run(() => (menu = UnityEngine.Object.FindObjectOfType<PirateMenuController>()) != null);
            // Choice 3 is confirmed. The chat echoes the weapon at once, and the outcome arrives
            // later from the server.
            menu.HandleSelection(3);
            menu.HandleConfirm();
            Assert.Contains("with your pistol", Chat());
            Run(() => Chat().Contains("You attacked with your pistol; your target defended with a sidestep."));
            NoErrors();
        }

        [Fact]
        public void AWillAndTheNotepadAreWrittenAndKept()
        {
            Play(false, R.MAYOR, R.MAYOR);
            scene_.OpenLastWill();
            scene_.MyLastWill.LastWillInput.text = "Alice, Mayor";
            scene_.MyLastWill.Close(true);
            // The saved will is read from the server's table under the lobby's lock.
            Run(() => { lock (lobby_) return lobby_.Wills.TryGetValue(0, out string w) && w == "Alice, Mayor"; });
            Assert.Equal("Alice, Mayor", state_.Me.MyLastWill);
            Assert.Contains("Your last will has been saved.", Chat());
            scene_.HandleClickNotepad();
            var notepad = scene_.Notepad.GetComponent<NotepadController>();
            notepad.NotesInput.text = "Abigail is the Mayor too";
            // Sending to chat posts the notes as a chat line, which then shows in the chatbox.
            notepad.HandleClickSendToChat();
            Run(() => Chat().Contains("Abigail is the Mayor too"));
            notepad.HandleClickClose();
            Assert.False(scene_.Notepad.activeSelf);
            NoErrors();
        }

        [Fact]
        public void ChatWhispersIgnoresReportsAndTauntsReachTheServer()
        {
            Play(false, R.MAYOR, R.MAYOR);
            TypeChat("good morning");
            Run(() => Chat().Contains("good morning"));
            Panel(1).HandleClickWhisperAction();
            // The whisper action fills the input with a prefix for seat 1, so psst is appended to
            // it. The line that is sent then shows To.
            TypeChat(scene_.ChatboxController.chatInput.text + "psst");
            Run(() => Chat().Contains("psst"));
            Assert.Contains("To ", Chat());
            Panel(1).HandleClickIgnoreAction();
            Assert.True(state_.Players[1].Ignored);
            Panel(1).HandleClickReportAction();
            ReportPlayerController report = null;
            // The report dialog fills its reasons later, so submitting waits until there are
            // options.
            Run(() => (report = UnityEngine.Object.FindObjectOfType<ReportPlayerController>()) != null && report.ReasonDropdown.options.Count > 0);
            report.OnSubmitted.Invoke(1);
            Assert.True(GlobalServiceLocator.GameService.IsPlayerAlreadyReported(1));
            Panel(1).HandleClickTauntAction();
            Assert.True(scene_.TauntMenu.Drawer.IsShown);
            TauntData taunt = GlobalServiceLocator.TauntService.GetTauntData()[0];
            // The taunt's effect appears as a child of the world object named after the taunt's
            // path.
            scene_.HandleTauntChosen(new TauntItem { data = taunt, target = state_.Players[1], quantity = 1 });
            GameObject world = Engine.RootObjects().First(g => g.name == "GameSceneWorldController");
            Run(() => world.transform.Cast<Transform>().Any(t => t.name == taunt.Path));
            NoErrors();
        }

        [Fact]
        public void TheListIsFilteredTheGraveyardShowsTheDeadAndTheRolesCanBeRead()
        {
            Play(true, R.JAILOR, R.MAYOR);
            // The server deals the roles, so the prisoner is whichever seat did not get the
            // Jailor. That is seat 1 when Alice jails; otherwise Alice at seat 0 is jailed and
            // executed through Bob's own client.
            int prisoner = state_.Me.CurrentRole.Id == (int)R.JAILOR ? 1 : 0;
            Assert.Equal(2, scene_.RoleListContainer.transform.childCount);
            scene_.HandleClickVictoryConditions();
            Assert.NotEmpty(UnityEngine.Object.FindObjectOfType<VictoryConditionsPopupController>().VictoryConditionsList.GetListData());
            if (prisoner == 0) bob_.SendMessage(new Client.Game.DayTargetMessage(0));
            else Panel(1).HandleToggleAbilityAction();
            RunTo(GameState.Phase.Night);
            if (prisoner == 0) bob_.SendMessage(new Client.Game.NightTargetMessage(0));
            else Panel(1).HandleToggleAbilityAction();
            Run(() => state_.Players[prisoner].Tags.IsSet(PlayerTag.Graveyard));
            // The default filter hides the dead prisoner. The graveyard toggle then shows only
            // that player in both lists and changes the header.
            Assert.False(scene_.TargetMenuController.ListItems[prisoner].gameObject.activeSelf);
            scene_.TargetMenuFilters.GraveyardToggle.isOn = true;
            Assert.Equal(new[] { prisoner }, scene_.TargetMenuController.ListItems.Where(i => i.gameObject.activeSelf).Select(i => i.Data.Player.Position));
            Assert.True(scene_.GraveyardTargetMenuController.ListItems.Single(i => i.gameObject.activeSelf).Data.Player.Position == prisoner);
            Assert.Equal("Graveyard", scene_.TargetMenuFilters.HeaderText.text);
            NoErrors();
        }

        [Fact]
        public void LeavingTheGameGoesHome()
        {
            Play(false, R.MAYOR, R.MAYOR);
            scene_.HandleLeaveGame();
            DialogController dialog = null;
            Run(() => (dialog = UnityEngine.Object.FindObjectsOfType<DialogController>().LastOrDefault()) != null);
            // The first button of the last dialog found confirms leaving, after which the server
            // frees Alice's seat.
            dialog.button1.onClick.Invoke();
            Run(() => SceneManager.GetActiveScene().name == "BigHome");
            Assert.Null(lobby_.Seats[0].Session);
        }

        [Fact]
        public void TheDesignModesSimulatorPlaysToTheSecondDaysDiscussion()
        {
            // No port is given. The debug locator and the design scene simulate a full game of 15
            // seats on their own, so the time limit is raised.
            Frames.Boot(null, "DebugServiceLocator", "DesignGame");
            Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.GameService.ActiveGameState.CurrentPhase == GameState.Phase.Discussion, 200);
            scene_ = UnityEngine.Object.FindObjectOfType<BigGameSceneUIController>();
            state_ = GlobalServiceLocator.GameService.ActiveGameState;
            Assert.Equal("2", scene_.DayNumberLabel.text);
            Assert.All(state_.Players, p => Assert.False(p.IsAlive));
            // Sorted by death order, the positions run 0 through 14, so the players died in seat
            // order.
            Assert.Equal(Enumerable.Range(0, 15), state_.Players.OrderBy(p => p.DeathOrder).Select(p => p.Position));
            Assert.Contains("<b>Me</b></color> did not live through the night.", Chat());
        }

        /// GameService over a network that is not connected: messages are fed to it as if received.
        static GameService Service(out TOSNetworkService network)
        {
            // The profile is blank and Connect is never called, so ProcessMessages is the only way
            // messages reach the service. Three Mayor players are seated, with Alice as seat 0.
            network = new TOSNetworkService(ScriptableObject.CreateInstance<SharedInfoProfile>(), new BMG.ServiceLogger("Network"));
            var service = new GameService(network, new BMG.ServiceLogger("Game"));
            var rules = new GameRules();
            rules.Roles[6] = new Role(6, "Mayor", Color.green);
            service.SetGameRules(rules);
            for (int i = 0; i < 3; i++) service.ActiveGameState.Players.Add(new Player(i) { CurrentRole = rules.Roles[6] });
            service.ActiveGameState.Me = service.ActiveGameState.Players[0];
            return service;
        }

        [Fact]
        public void TheDeadAreOrderedByDeathAndDatedByTheDayOrNightTheyDied()
        {
            GameService service = Service(out TOSNetworkService network);
            GameState state = service.ActiveGameState;
            // The day number follows these transitions and reads 2 after the day transition.
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.FirstDayTransition });
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.StartNightTransition });
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.StartDayTransition, 3 });
            Assert.Equal(2, state.DayNumber);
            // Seat 2 dies in the night before day 2, so it is dated night 1 and is first in death
            // order. Seat 1 dies after StartDay, so it is dated day 2 and comes second.
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.WhoDiedAndHow, 3, 7, 1, 2 });
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.StartDay });
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.StartDefenseTransition, 2 });
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.WhoDiedAndHow, 2, 7, 2 });

            Assert.Equal(2, state.DayNumber);
            Assert.Equal(new[] { 0, 1 }, new[] { state.Players[2].DeathOrder, state.Players[1].DeathOrder });
            Assert.Equal((GameState.Phase.Night, 1), (state.Players[2].DeathPhase, state.Players[2].DeathDate));
            Assert.Equal((GameState.Phase.Day, 2), (state.Players[1].DeathPhase, state.Players[1].DeathDate));
        }

        [Fact]
        public void ATargetPastTheLastSeatIsNoneAndALeaverIsMarkedGone()
        {
            GameService service = Service(out TOSNetworkService network);
            GameState state = service.ActiveGameState;
            Player left = null;
            service.OnUserLeftGame += p => left = p;

            // The second call names position 3, one past the last of three seats, and
            // AbilityTargets still holds only seat 1.
            service.TargetPosition(1, 1);
            service.TargetPosition(1, state.Players.Count);
            Assert.Equal(new[] { state.Players[1] }, state.Me.AbilityTargets);
            // The byte 3 names seat 2, the last seat. The event hands over that player, who is now
            // marked disconnected.
            network.ProcessMessages(new byte[] { (byte)Server.MessageType.UserLeftGame, 1, 3 });
            Assert.Same(state.Players[2], left);
            Assert.False(left.IsConnected);
        }
    }
}
