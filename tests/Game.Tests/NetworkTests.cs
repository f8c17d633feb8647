/*
 * Exercises the client's network service directly, without the engine, over a TCP connection to
 * the in-process game server that the test thread pumps with Poll. The constructor points a
 * SharedInfoProfile at the listener's port and records every received message type in order, so
 * tests can check the sequence as well as single callbacks. LogIn queues the login message to go
 * out as soon as the connection opens.
 */
extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;
using Listener = GameServer::GameServer.Listener;

namespace Game.Tests
{
    /// The client's network layer (TOSNetworkService over TCPSocketService) against the game server's
    /// stand-in, run in-process on a free loopback port.
    public class NetworkTests : IDisposable
    {
        readonly Listener server_ = new Listener(0);
        readonly TOSNetworkService network_;
        /// <summary>
        /// Every message type received, in arrival order, filled by OnAnyMessage.
        /// </summary>
        readonly List<MessageType> received_ = new List<MessageType>();

        public NetworkTests()
        {
            server_.Start();
            SharedInfoProfile profile = ScriptableObject.CreateInstance<SharedInfoProfile>();
            profile.Host = "127.0.0.1";
            // Read after Start, since port 0 becomes a real port only once listening.
            profile.TCPPort = server_.Port;
            network_ = new TOSNetworkService(profile, new BMG.ServiceLogger("Network"));
            network_.OnAnyMessage += m => received_.Add((MessageType)m.MessageType);
        }

        public void Dispose()
        {
            network_.Disconnect();
            server_.Stop();
        }

        void LogIn(string username, string password)
        {
            // Subscribed before Connect so the message goes out right after the connection opens;
            // mobile login type, web platform.
            network_.OnConnected += () => network_.SendMessage(
                new Client.Login.LoginMessage(username, password, Client.LoginType.Mobile, Client.Platform.WEB, 1, ""));
            network_.Connect();
        }

        void PollUntil(Func<bool> done)
        {
            // Advances the service by calling Poll every 5 ms until the condition holds, failing
            // after 10 seconds.
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out waiting for the server");
                network_.Poll();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void ALoginGetsTheUsersDataThenTheHomePage()
        {
            UserInformationMessage info = null;
            bool home = false;
            network_.RegisterCallback(MessageType.UserInformation, m => info = (UserInformationMessage)m);
            network_.RegisterCallback(MessageType.LoadHomePage, m => home = true);

            LogIn("Alice", "secret");
            // Polling stops at the home-page message, which must be the last one received.
            PollUntil(() => home);

            Assert.Equal("Alice", info.Username);
            Assert.True(info.AccountId > 0 && info.TownPoints > 0);
            // Statistics must arrive before account flags; an IndexOf of -1 for either falls
            // outside the range and fails.
            Assert.InRange(received_.IndexOf(MessageType.UserStatistics), 0, received_.IndexOf(MessageType.AccountFlags));
            // The friend list must arrive, and not as the last message.
            Assert.InRange(received_.IndexOf(MessageType.FriendList), 0, received_.Count - 2);
            Assert.Equal(MessageType.LoadHomePage, received_[received_.Count - 1]);
        }

        [Fact]
        public void AnEmptyPasswordIsRefused()
        {
            LoginResultMessage result = null;
            network_.RegisterCallback(MessageType.LoginResult, m => result = (LoginResultMessage)m);

            LogIn("Alice", "");
            PollUntil(() => result != null);

            Assert.Equal(LoginStatus.InvalidUsernamePassword, result.Status);
            // An empty password gets one message, the refusal, and nothing else.
            Assert.Equal(new[] { MessageType.LoginResult }, received_);
        }

        [Fact]
        public void TheServerGoingAwayIsReportedAsANetworkError()
        {
            bool home = false;
            DisconnectReason? reason = null;
            network_.RegisterCallback(MessageType.LoadHomePage, m => home = true);
            network_.OnDisconnected += (r, description, trace) => reason = r;
            LogIn("Bob", "secret");
            PollUntil(() => home);

            // Stopping the server closes the socket under the logged-in client.
            server_.Stop();
            PollUntil(() => reason != null);

            Assert.Equal(DisconnectReason.NetworkError, reason);
        }

        [Fact]
        public void ConnectingWhereNoServerListensFails()
        {
            string error = null;
            network_.OnConnectionFailed += e => error = e;
            server_.Stop();

            network_.Connect();
            // Passes once OnConnectionFailed reports any error text; its content is not checked.
            PollUntil(() => error != null);
        }

        [Fact]
        public void AMessageTooShortForItsFieldsIsReportedAsAParseError()
        {
            // Called directly, the parse exception arrives unwrapped, unlike through
            // Activator.CreateInstance.
            Assert.Throws<NetworkMessageParseException>(() => network_.ProcessMessages(new byte[] { (byte)MessageType.LoginResult }));
        }
    }
}
