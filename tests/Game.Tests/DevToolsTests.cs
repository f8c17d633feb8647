/*
 * Checks the developer tools of the booted program: each test starts it through Frames.Boot with a
 * chosen scene, service locator and optional port, waits with Frames.Run until the services report
 * ready, and then drives the debug panel, the message inspector or one of the test scenes. Boot,
 * Find and OpenDebugPanel are the shared helpers, and Boot and Find fail the test after
 * Frames.Run's 30 seconds instead of returning. Boot resets the shared Engine,
 * GlobalServiceLocator and ApplicationContext, so the xUnit "Engine" collection keeps these tests
 * from running in parallel with the other engine tests.
 */
extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Listener = GameServer::GameServer.Listener;

namespace Game.Tests
{
    /// The developer tools as the player joins them: the debug panel (ApplicationController's prefab),
    /// the message inspector in it, and the test scenes started with --scene.
    [Collection("Engine")]
    public class DevToolsTests
    {
        /// <summary>
        /// Frames.Boot takes port, locator and scene in a different order from this helper, so the
        /// call reorders them. The &amp;&amp; short-circuits, so ApplicationService is only read
        /// once the locator reports it is ready.
        /// </summary>
        static void Boot(string scene = "Loading", string port = null, string locator = "StandardServiceLocator")
        {
            Frames.Boot(port, locator, scene);
            Assert.True(Frames.Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete));
        }

        /// <summary>
        /// The scene's objects can appear only after later frames, so FindObjectOfType is retried
        /// every frame; the assignment inside the lambda keeps the instance that ended the wait.
        /// </summary>
        static T Find<T>() where T : UnityEngine.Object
        {
            T found = null;
            Assert.True(Frames.Run(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null));
            return found;
        }

        /// <summary>
        /// No frame runs between the toggle and the lookup, so the component must already sit under
        /// the application context once the toggle returns, or null comes back.
        /// </summary>
        static T OpenDebugPanel<T>() where T : Component
        {
            ApplicationController.ApplicationContext.ToggleDebugPanel();
            return ApplicationController.ApplicationContext.GetComponentInChildren<T>();
        }

        [Fact]
        public void TheDebugPanelListsTheTestersAndSetsARoleAndResetsTheCauldronThroughSystemCommands()
        {
            // Port 0 lets the operating system pick a free port, which server.Port reports and
            // which is handed to Boot as text.
            var server = new Listener(0);
            server.Start();
            try
            {
                Boot("Loading", server.Port.ToString());
                // Logging in is only attempted once the login scene is the active one.
                Assert.True(Frames.Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BigLogin"));
                var said = new List<string>();
                // The handler is added before the login and the clicks so no system message is
                // missed; said keeps them in order of arrival.
                GlobalServiceLocator.ChatService.OnSystemMessageReceived += said.Add;
                GlobalServiceLocator.UserService.Login("Dev", "secret", Client.LoginType.Mobile, 1);
                var panel = OpenDebugPanel<DebugPanelSystemCommandController>();
                var testers = panel.GetComponent<DebugPanelTestersController>();
                // The dropdowns fill after login; waiting for more than three role options makes
                // index 3, chosen below, a valid option.
                Assert.True(Frames.Run(() => panel.RoleDropdown.options.Count > 3 && testers.AchievementsDropdown.options.Count > 0));
                Assert.Equal("Town", testers.WinningGroupsDropdown.options[1].text);

                // The reply checked below echoes 3, the same number as the dropdown index chosen
                // here.
                panel.RoleDropdown.value = 3;
                panel.HandleClickSetRole();
                panel.HandleClickResetCauldronCooldown();

                // Both commands must be answered; the indexes below expect the answers in the
                // order the buttons were clicked.
                Assert.True(Frames.Run(() => said.Count == 2));
                Assert.Equal("Your role in the next game: 3", said[0]);
                Assert.Equal("The cauldron's cooldown is reset.", said[1]);
            }
            finally
            {
                // The client is disconnected before the listener stops, and both run even when an
                // assertion above fails.
                GlobalServiceLocator.NetworkService.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void TheReferAFriendTesterShowsEachAwardWithItsShopItem()
        {
            Boot();
            var testers = OpenDebugPanel<DebugPanelTestersController>();
            // Each call writes the award type into the RAFType field and presses the test button;
            // Last() takes the final popup among the children, where a new one is expected after
            // those of earlier calls.
            ReferAFriendPopupController Award(int type)
            {
                testers.RAFType.text = type.ToString();
                testers.HandleClickTestRAFGrantPopup();
                return testers.GetComponentsInChildren<ReferAFriendPopupController>().Last();
            }

            var grim = Award(2);
            // The sprite is set after frames pass, so the test waits for it before reading its
            // name.
            Assert.True(Frames.Run(() => grim.ItemImage.sprite != null));
            Assert.Equal("LobbyIcons/Grim.png", grim.ItemImage.sprite.name);
            // Type 2 shows a still image: the LWF container stays inactive.
            Assert.False(grim.LWFContainer.gameObject.activeSelf);
            // Types 3 and 4 show an animation whose first child is named after the shop item: pet
            // 23 and character 34 in ShopService.
            Assert.Equal(GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Pet, 23).Name, Award(3).LWFContainer.GetChild(0).name);
            var reaper = Award(4);
            Assert.Equal(GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Character, 34).Name, reaper.LWFContainer.GetChild(0).name);
            // The loading text hides once the animated item has loaded.
            Assert.True(Frames.Run(() => !reaper.LoadingTextContainer.activeSelf));
        }

        [Fact]
        public void TheMessageInspectorListsTheMessagesReceivedWithTheirFieldsAndBytes()
        {
            Boot();
            var inspector = OpenDebugPanel<MessageInspectorController>();
            // The newly shown inspector gets one frame before the message is fed in.
            Engine.Tick(1f / 30f);
            // The message is built as raw bytes and handed to ProcessMessages as if it came off
            // the network, so no server is needed; its first character only holds the place that
            // the next line fills with the message type.
            byte[] cauldron = Encoding.ASCII.GetBytes("_1,2,7,0,60*5,6*1,3,1");
            cauldron[0] = (byte)Server.MessageType.CauldronStatus;
            ((TOSNetworkService)GlobalServiceLocator.NetworkService).ProcessMessages(cauldron);

            // The list is read right after processing, with no frame run, and must hold this one
            // message.
            var items = inspector.ListContentPanel.GetComponentsInChildren<MessageInspectorListItem>();
            Assert.Single(items);
            Assert.Equal("CauldronStatus", items[0].MessageNameElement.text);
            // Clicking the entry fills MessageDetails.
            items[0].HandleClicked();

            string details = inspector.MessageDetails.text;
            // The header shows the type number 175, and the byte dump opens with the same byte as
            // 0xAF, followed by the next ASCII bytes of the message.
            Assert.Contains("<b>CauldronStatus (175)</b>", details);
            Assert.Contains("<b>Progress</b>: 2<br>", details);
            // Array elements and nested fields are indented four spaces per level, with <br> after
            // each line.
            Assert.Contains("<b>AvailablePotions</b>: <br>    <b>[0]</b>: 5<br>    <b>[1]</b>: 6<br>", details);
            Assert.Contains("<b>Awards</b>: <br>    <b>[0]</b>: <br>        <b>", details);
            Assert.Contains("0xAF 0x31 0x2C", details);
        }

        [Fact]
        public void TheTweenTestSceneFadesInItsImageWhileMovingIt()
        {
            Boot("TestTween");
            var tween = Find<TestTweenController>();
            var image = tween.GetComponent<Image>();
            var rect = tween.GetComponent<RectTransform>();

            // Once x falls below 150 the image must still be to the right of 0 and more than half
            // opaque, which shows it moving and fading in over the same frames.
            Assert.True(Frames.Run(() => rect.anchoredPosition.x < 150));
            Assert.True(rect.anchoredPosition.x > 0 && image.color.a > 0.5f);
        }

        [Fact]
        public void TheStateMachineTestGoesThroughItsStates()
        {
            Boot("StateMachineTest");
            var log = new List<string>();
            // The current handler is kept so the finally block can restore it even when the wait
            // times out.
            Action<LogType, string> handler = Debug.Handler;
            // Only lines that begin with "StateMachineTest" are kept, so other log output cannot
            // throw off the count.
            Debug.Handler = (type, text) => { if (text.StartsWith("StateMachineTest")) log.Add(text); };
            try
            {
                Find<StateMachineTestController>().onSubmitButtonClick();
                // Five entries are awaited with a 10-second limit instead of the default 30.
                Assert.True(Frames.Run(() => log.Count == 5, 10));
            }
            finally
            {
                Debug.Handler = handler;
            }
            // With the "StateMachineTest: " prefix cut off, First and Second are each entered and
            // then left, while Last is only entered.
            Assert.Equal(new[] { "entering state First", "leaving state First", "entering state Second", "leaving state Second", "entering state Last" },
                log.ConvertAll(l => l.Substring("StateMachineTest: ".Length)));
        }

        [Fact]
        public void TheChatTestFillsTheChatWithWhatIsTyped()
        {
            Boot("TestChat");
            ChatController chat = Find<TestChat>().chat;
            // The scene fills its chat with its own lines over frames; the extra tick after that
            // lets the input settle before typing.
            Assert.True(Frames.Run(() => chat.chatList.ItemContainer.transform.childCount > 0));
            Engine.Tick(1f / 30f);

            chat.chatInput.text = "Hello there";
            // EndEdit submits the typed text, and the lines are read right after it without
            // running a frame.
            chat.chatInput.EndEdit();

            var lines = Array.ConvertAll(chat.chatList.ItemContainer.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text);
            Assert.Contains("First", lines);
            // Sender lines end with the name, a closing </color> tag, a colon and the message, so
            // they are matched by suffix.
            Assert.Contains(lines, l => l.EndsWith("Test Sender</color>: Second"));
            Assert.Contains(lines, l => l.EndsWith("Me</color>: Hello there"));
        }

        [Fact]
        public void TheCreditsSceneSizesItsScrollbar()
        {
            Boot("Credits");
            var credits = Find<ScrollingTextController>();

            // The scrollbar must reach a width of 20 within 5 seconds.
            Assert.True(Frames.Run(() => credits.scrollbar.rect.width == 20, 5));
        }

        [Fact]
        public void DesignModeSimulatesAGameWithNoServer()
        {
            // DebugServiceLocator with no port runs the design game without connecting to a
            // server.
            Boot("DesignGame", null, "DebugServiceLocator");
            GameState game = null;
            // The ?. keeps the check from throwing while there is no active game state yet.
            Assert.True(Frames.Run(() => (game = GlobalServiceLocator.GameService.ActiveGameState)?.Me != null));
            // At most 100 ticks of a quarter second each, 25 seconds of engine time; the assertion
            // after the loop catches the case where the limit runs out first.
            for (int i = 0; i < 100 && game.CurrentPhase != GameState.Phase.FirstDayTransition; i++)
                Engine.Tick(0.25f);

            Assert.Equal(GameState.Phase.FirstDayTransition, game.CurrentPhase);
            Assert.Equal(15, game.Players.Count);
            Assert.Equal("Me", game.Me.Name);
        }

        [Fact]
        public void DesignModePlaysAsTheDesignUserWithItsSelectionsAndItems()
        {
            // DesignUserService is built directly from new profile objects, so this test needs no
            // boot.
            var user = new DesignUserService(new TOSNetworkService(ScriptableObject.CreateInstance<SharedInfoProfile>(), new BMG.ServiceLogger("Network")),
                ScriptableObject.CreateInstance<SharedInfoProfile>(), new BMG.ServiceLogger("User"), new PlatformConfig());

            // A new instance already carries character 1, death animation 1 and owns death
            // animation 7 but not 2.
            Assert.Equal(1, user.Selections.character);
            Assert.Equal(1, user.RemoteSelections.deathAnimation);
            Assert.True(user.Inventory.OwnsItem(UserItemType.DeathAnimation, 7));
            Assert.False(user.Inventory.OwnsItem(UserItemType.DeathAnimation, 2));
        }
    }
}
