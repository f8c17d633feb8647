/*
 * Builds raw server messages in memory and checks how each message type parses them. Receive puts
 * the message type byte in front of the payload and passes the whole array to the message class's
 * byte-array constructor. ReceiveText encodes a text payload as UTF-8 first. No network is
 * involved, so each test ties one wire layout to the values the client reads.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Server;
using Xunit;

namespace Game.Tests
{
    /// Game server messages parsed from their bytes as TOSNetworkService builds them.
    public class GameMessagesTests
    {
        static T Receive<T>(MessageType type, params byte[] payload) where T : BaseMessage
        {
            // The constructor is found at run time, so a parse error reaches the caller wrapped in
            // a TargetInvocationException.
            return (T)Activator.CreateInstance(typeof(T), new[] { (byte)type }.Concat(payload).ToArray());
        }

        static T ReceiveText<T>(MessageType type, string text) where T : BaseMessage
        {
            return Receive<T>(type, Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void WhoDiedAndHowReadsTheDeadAndEveryCauseOfDeath()
        {
            // Each number arrives one higher than the value read: position 4 reads as 3, role 13
            // as 12, and causes 3 and 8 as 2 and 7. The byte 1 between them reads as not lynched.
            var msg = Receive<WhoDiedAndHowMessage>(MessageType.WhoDiedAndHow, 4, 13, 1, 3, 8);

            Assert.Equal(3, msg.Position);
            Assert.Equal(12, msg.Role);
            Assert.False(msg.WasLynched);
            Assert.Equal(new[] { 2, 7 }, msg.How);
        }

        [Fact]
        public void OtherMafiaPairsEachPositionWithItsRole()
        {
            // Bytes come in position and role pairs: 1,21 reads as seat 0 with role 20, and 6,23
            // as seat 5 with role 22.
            var msg = Receive<OtherMafiaMessage>(MessageType.OtherMafia, 1, 21, 6, 23);

            Assert.Equal(new[] { 0, 5 }, msg.Positions);
            Assert.Equal(new[] { 20, 22 }, msg.Roles);
        }

        [Fact]
        public void APositionWithoutItsRoleIsRejected()
        {
            // Three bytes leave the second position without a role, and the parse exception sits
            // inside the reflection wrapper.
            var e = Assert.Throws<TargetInvocationException>(() => Receive<OtherMafiaMessage>(MessageType.OtherMafia, 1, 21, 6));

            Assert.IsType<NetworkMessageParseException>(e.InnerException);
        }

        [Fact]
        public void TheNecronomiconChangesHandsOnlyWhenSomeoneLostIt()
        {
            // One byte means a first possession by that seat (5 reads as 4). A second byte names
            // the seat that lost it (9 reads as 8).
            var first = Receive<CovenGotNecronomiconMessage>(MessageType.CovenGotNecronomicon, 5);
            var passed = Receive<CovenGotNecronomiconMessage>(MessageType.CovenGotNecronomicon, 5, 9);

            Assert.True(first.IsFirstPossession);
            Assert.Equal(4, first.GainedPosition);
            Assert.False(passed.IsFirstPossession);
            Assert.Equal(8, passed.LostPosition);
        }

        [Fact]
        public void VampireDiedNamesTheYoungestOnlyWhileOneIsLeft()
        {
            Assert.Null(Receive<VampireDiedMessage>(MessageType.VampireDied).YoungestPosition);
            Assert.Equal(2, Receive<VampireDiedMessage>(MessageType.VampireDied, 3).YoungestPosition);
        }

        [Fact]
        public void AWhisperBetweenOthersCarriesBothPositionsAndTheText()
        {
            // The first byte 3 reads as a whisper and the next two as seats 1 and 6. The rest is
            // UTF-8 text, commas included.
            var msg = Receive<PrivateMessage>(MessageType.PrivateMessage, new byte[] { 3, 2, 7 }.Concat(Encoding.UTF8.GetBytes("hi, all")).ToArray());

            Assert.Equal(SourceType.WhisperMessage, msg.SourceType);
            Assert.Equal(1, msg.Position);
            Assert.Equal(6, msg.Position2);
            Assert.Equal("hi, all", msg.Message);
        }

        [Fact]
        public void AfterGameScreenDataReadsTheGameAndEachPlayerWithTheirRoles()
        {
            // Records split at asterisks and fields at commas. The first record is the game and
            // each later one is a player. A name with a space stays whole, and the second player's
            // 7 and 9 are its beginning and final roles.
            var msg = ReceiveText<AfterGameScreenDataMessage>(MessageType.AfterGameScreenData, "1,-12,300,1,20,2*0,Ann,ann1,0,4*3,Bo b,bob,2,7,9");

            Assert.Equal(-12, msg.ELOChange);
            Assert.Equal(EndGameResult.Loss, msg.GameResult);
            Assert.Equal(2, msg.WinningGroup);
            Assert.Equal(2, msg.PlayerList.Count);
            Assert.Equal("Bo b", msg.PlayerList[1].OriginalName);
            Assert.Equal(EndGamePartyMemberStatus.Disconnected, msg.PlayerList[1].UserStatus);
            Assert.Equal(9, msg.PlayerList[1].FinalRoleId);
            Assert.Equal(7, msg.PlayerList[1].BeginningRoleId);
        }

        [Fact]
        public void CauldronStatusReadsItsAwardsWhenNoPotionIsOffered()
        {
            // The empty record between the two asterisks reads as no potions. The two records
            // after it become awards, and 7,2,5 gives type 7 with quantity 5.
            var msg = ReceiveText<CauldronStatusMessage>(MessageType.CauldronStatus, "2,3,3,0,0**1,40,1*7,2,5");

            Assert.False(msg.IsCompleted);
            Assert.Empty(msg.AvailablePotions);
            Assert.Equal(2, msg.Awards.Count);
            Assert.Equal(7, msg.Awards[1].Type);
            Assert.Equal(5, msg.Awards[1].Quantity);
        }
    }
}
