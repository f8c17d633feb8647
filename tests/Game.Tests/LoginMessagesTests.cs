/*
 * Builds client message objects from raw bytes the way the network service does, then checks what
 * each constructor parsed from the fields. Both Receive helpers end in Activator.CreateInstance,
 * so an exception thrown by a message constructor reaches the test wrapped in a
 * TargetInvocationException. Messages that carry text put any one-byte header fields first and the
 * comma-separated UTF-8 text after them.
 */
using System;
using System.Reflection;
using System.Text;
using Server;
using Xunit;

namespace Game.Tests
{
    /// Lobby, friend and login messages from the server, built from their bytes as TOSNetworkService does.
    public class LoginMessagesTests
    {
        /// <summary>
        /// Puts the message type in byte 0 and the fields after it. The byte[] becomes the single
        /// constructor argument, since a byte[] cannot pass as the params object[] array.
        /// </summary>
        static T Receive<T>(MessageType type, params byte[] fields) where T : BaseMessage
        {
            byte[] data = new byte[fields.Length + 1];
            data[0] = (byte)type;
            fields.CopyTo(data, 1);
            return (T)Activator.CreateInstance(typeof(T), data);
        }

        /// <summary>
        /// The head bytes come before the text's bytes, so head {2} with "7,0,hi, there" gives 2
        /// followed by the encoded text.
        /// </summary>
        static T Receive<T>(MessageType type, string text, params byte[] head) where T : BaseMessage
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            byte[] fields = new byte[head.Length + body.Length];
            head.CopyTo(fields, 0);
            body.CopyTo(fields, head.Length);
            return Receive<T>(type, fields);
        }

        [Fact]
        public void LoginResultCarriesItsStatusOneHigher()
        {
            // The single field byte 8 must parse to InvalidSteamId.
            Assert.Equal(LoginStatus.InvalidSteamId, Receive<LoginResultMessage>(MessageType.LoginResult, 8).Status);
        }

        [Fact]
        public void FriendListReadsEachRecordAndAnEmptyList()
        {
            // Records are split on '*' and fields on ','; the third and fourth fields give the
            // status (1 Online, 0 Offline) and coven ownership (1 true, 0 false).
            var msg = Receive<FriendListMessage>(MessageType.FriendList, "Ann,12,1,1*Bob,40,0,0");

            Assert.Equal(2, msg.friends.Count);
            Assert.Equal("Ann", msg.friends[0].UserName);
            Assert.Equal(12, msg.friends[0].AccountId);
            Assert.Equal(ActivityStatus.Online, msg.friends[0].Status);
            Assert.True(msg.friends[0].OwnsCoven);
            Assert.Equal(ActivityStatus.Offline, msg.friends[1].Status);
            Assert.False(msg.friends[1].OwnsCoven);
            // With nothing after the type byte the list is empty, not a parse failure.
            Assert.Empty(Receive<FriendListMessage>(MessageType.FriendList).friends);
        }

        [Fact]
        public void FriendMessageKeepsCommasInItsText()
        {
            // Head byte 2 makes it a self message; only the leading fields are split off, so the
            // rest of the text, commas included, becomes the message.
            var msg = Receive<FriendMessage>(MessageType.FriendMessage, "7,0,hi, there", 2);

            Assert.True(msg.IsSelfMessage);
            Assert.Equal(7, msg.AccountId);
            Assert.Equal("hi, there", msg.Message);
        }

        [Fact]
        public void ModeratorMessageReadsTheFieldsOfItsId()
        {
            // The id byte 11 reads as MessageId 10; of the text, the first, fourth and seventh
            // fields become the name, ELO and Steam id.
            var stats = Receive<ModeratorMessage>(MessageType.ModeratorMessage, "Ann,12,300,1500,2,1,99", 11).MessageInfo;
            Assert.Equal(10, stats.MessageId);
            Assert.Equal("Ann", stats.Username);
            Assert.Equal(1500, stats.ELO);
            Assert.Equal(99, stats.SteamId);

            // Here the id byte 25 is followed by a 2 and no text, and IsSuccess must be true.
            Assert.True(Receive<ModeratorMessage>(MessageType.ModeratorMessage, 25, 2).MessageInfo.IsSuccess);
        }

        [Fact]
        public void ConfirmFriendRequestReadsTheFriendOnlyOnSuccess()
        {
            // Head byte 1 is a failure, and no friend fields follow.
            Assert.False(Receive<ConfirmFriendRequestMessage>(MessageType.ConfirmFriendRequest, 1).Success);

            // Head byte 2 is success, so "5,3,1" is read: account 5, with status 3 as AFK.
            var msg = Receive<ConfirmFriendRequestMessage>(MessageType.ConfirmFriendRequest, "5,3,1", 2);
            Assert.Equal(5, msg.AccountID);
            Assert.Equal(ActivityStatus.AFK, msg.Status);
        }

        [Fact]
        public void UserInformationWithoutItsNumbersIsRejected()
        {
            // Only a name and none of the numeric fields, so the constructor throws and reflection
            // wraps the exception.
            var e = Assert.Throws<TargetInvocationException>(() => Receive<UserInformationMessage>(MessageType.UserInformation, "Ann"));

            Assert.IsType<NetworkMessageParseException>(e.InnerException);
        }
    }
}
