/*
 * Tests UserInventory and UserServerFlags directly, then UserService as it reacts to server
 * messages. UserService is built on a FakeNetwork that never receives anything by itself, so each
 * message is pushed in through Receive. Receive calls the handler that UserService put in
 * OnMessage for that message type. Bytes builds each message's raw data as a type byte followed by
 * UTF-8 text. xUnit creates a new instance for every test, so each test starts with its own
 * network and service.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// The user model: the inventory and the server flags, alone and as UserService fills them from server messages.
    public class UserModelTests
    {
        class FakeNetwork : INetworkService
        {
            public override void Connect() { }
            public override void Disconnect() { }
            public override void Poll() { }
            public override void Ping() { }
            public override void SendMessage(Client.BaseMessage msg) { }
            public override bool VerifySocketConnection() { return true; }
            public override List<Server.BaseMessage> GetReceivedMessages() { return new List<Server.BaseMessage>(); }

            public void Receive(Server.BaseMessage message)
            {
                // The handler is chosen by the message's own type value cast to MessageType.
                OnMessage[(MessageType)message.MessageType](message);
            }
        }

        /// <summary>
        /// For example, Bytes(MessageType.ScrollConsumed, "3") is the type byte followed by the
        /// single UTF-8 byte for '3'.
        /// </summary>
        static byte[] Bytes(MessageType type, string text)
        {
            List<byte> bytes = new List<byte> { (byte)type };
            bytes.AddRange(Encoding.UTF8.GetBytes(text));
            return bytes.ToArray();
        }

        readonly FakeNetwork network_ = new FakeNetwork();
        readonly UserService user_;

        public UserModelTests()
        {
            // The service is tied to network_ here, so the handlers that Receive calls act on
            // user_.
            user_ = new UserService(network_, ScriptableObject.CreateInstance<SharedInfoProfile>(), new BMG.ServiceLogger("User"), new PlatformConfig());
        }

        [Fact]
        public void ConsumablesCountUpAndGoWhenUsedUp()
        {
            UserInventory inventory = new UserInventory();
            // Count trace: 2 are added, then 1 more by default, then 1 is removed, which leaves 2.
            inventory.AddItem(UserItemType.Taunt, 4, 2);
            inventory.AddItem(UserItemType.Taunt, 4);
            inventory.RemoveItem(UserItemType.Taunt, 4);
            Assert.Equal(2, inventory.GetOwnedCountOfItem(UserItemType.Taunt, 4));
            // Ids are kept per item type, so id 4 owned as a Taunt does not count as a Scroll.
            Assert.False(inventory.OwnsItem(UserItemType.Scroll, 4));

            inventory.RemoveItem(UserItemType.Taunt, 4);
            inventory.RemoveItem(UserItemType.Taunt, 4);
            // After two more removals the count reaches 0, and the item is dropped entirely rather
            // than kept at zero.
            Assert.False(inventory.OwnsItem(UserItemType.Taunt, 4));
            Assert.Empty(inventory.GetItems(UserItemType.Taunt));

            inventory.AddItem(UserItemType.Character, 1);
            inventory.ResetInventory();
            Assert.False(inventory.OwnsItem(UserItemType.Character, 1));
        }

        [Fact]
        public void SetFlagsRaisesOnlyTheFlagsThatChanged()
        {
            UserServerFlags flags = new UserServerFlags();
            List<string> raised = new List<string>();
            flags.OnServerFlagChanged += (index, value) => raised.Add(index + "=" + value);

            // Only changed flags raise the event: index 0 goes from false to true, and index 1
            // stays false.
            flags.SetFlags(new List<bool> { true, false });
            flags.SetFlags(new List<bool> { true, true });
            Assert.True(flags.CheckFlag(UserFlags.ServerFlags.PermanentBrandSwitch));
            // A shorter list clears the flags it leaves out, so both index 0 and index 1 raise
            // false.
            flags.SetFlags(new List<bool> { false });

            Assert.Equal(new[] { "0=True", "1=True", "0=False", "1=False" }, raised);
            // An index that was never set reads as false.
            Assert.False(flags.CheckFlag(5));
        }

        [Fact]
        public void PurchasedScrollsAreCountedDownAsTheyAreConsumed()
        {
            // From "3*2,8*1" the service owns 2 of scroll 3 and 1 of scroll 8. Consuming scroll 3
            // leaves 1.
            network_.Receive(new PurchasedScrollsMessage(Bytes(MessageType.PurchasedScrolls, "3*2,8*1")));
            network_.Receive(new ScrollConsumedMessage(Bytes(MessageType.ScrollConsumed, "3")));
            Assert.Equal(1, user_.Inventory.GetOwnedCountOfItem(UserItemType.Scroll, 3));

            network_.Receive(new ScrollConsumedMessage(Bytes(MessageType.ScrollConsumed, "8")));
            // Consuming the last scroll 8 removes it from ownership.
            Assert.False(user_.Inventory.OwnsItem(UserItemType.Scroll, 8));
        }

        [Fact]
        public void ServerFlagsMessageReachesTheServiceEventOnce()
        {
            List<int> raised = new List<int>();
            user_.OnServerFlagChanged += (index, value) => raised.Add(index);
            byte[] data = { (byte)MessageType.ServerFlags, 2, 1 };

            network_.Receive(new ServerFlagsMessage(data));
            // The identical second message changes no flag, so it raises nothing.
            network_.Receive(new ServerFlagsMessage(data));

            Assert.Equal(new[] { 0 }, raised);
            Assert.True(user_.ServerFlags.CheckFlag((uint)ServerFlags.SelfRestricted));
        }

        [Fact]
        public void PurchaseResultAddsConsumablesAndOwnsOthersOnce()
        {
            user_.Inventory.AddItem(UserItemType.Pet, 9);

            // product 40 bought twice, granting 3 of taunt 6 and pet 9
            network_.Receive(new ProductPurchaseResultMessage(Bytes(MessageType.ProductPurchaseResult, "40,2,0,0,0,0,8,6,3,4,9,1")));

            // Bought twice at 3 each gives 6 taunts.
            Assert.Equal(6, user_.Inventory.GetOwnedCountOfItem(UserItemType.Taunt, 6));
            // The pet was already owned, and buying it again still leaves a count of 1.
            Assert.Equal(1, user_.Inventory.GetOwnedCountOfItem(UserItemType.Pet, 9));
        }
    }
}
