/*
 * Builds a server message from a byte array whose first byte is the message type, through
 * Activator.CreateInstance as the network service does, and checks the parsed fields or the parse
 * failure, which reaches the test wrapped in a TargetInvocationException.
 */
using System;
using System.Reflection;
using Server;
using Xunit;

namespace Game.Tests
{
    /// Server messages parsed from their bytes as TOSNetworkService builds them
    /// (Activator.CreateInstance with the received bytes).
    public class ServerMessageTests
    {
        static T Receive<T>(params byte[] data) where T : BaseMessage
        {
            return (T)Activator.CreateInstance(typeof(T), data);
        }

        [Fact]
        public void RoleAndPositionReadsItsOneBasedBytes()
        {
            // Each byte is one above the value read: 5, 3 and 8 give role 4, position 2 and target
            // 7.
            var msg = Receive<RoleAndPositionMessage>((byte)MessageType.RoleAndPosition, 5, 3, 8);

            Assert.Equal((int)MessageType.RoleAndPosition, msg.MessageType);
            Assert.Equal(4, msg.RoleId);
            Assert.Equal(2, msg.Position);
            Assert.Equal(7, msg.TargetPosition);
        }

        [Fact]
        public void AMessageTooShortForItsFieldsIsRejected()
        {
            // One field byte where three are read.
            var e = Assert.Throws<TargetInvocationException>(() => Receive<RoleAndPositionMessage>((byte)MessageType.RoleAndPosition, 5));

            Assert.IsType<NetworkMessageParseException>(e.InnerException);
        }
    }
}
