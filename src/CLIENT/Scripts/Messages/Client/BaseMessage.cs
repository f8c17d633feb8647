using System.Collections.Generic;
using System.Text;

namespace Client
{
    /// A message to the server, sent as [MessageId][payload][0x00]. The payload holds first the
    /// small numbers, one byte each sent 1 greater (booleans 1 = false, 2 = true), then the text
    /// fields (UTF-8 strings, larger numbers as decimal text) separated by FieldSeparator.
    /// No payload byte is 0. Each class's layout is in the comment above it.
    public abstract class BaseMessage
    {
        public const byte FieldSeparator = 0x1E;

        /// The first byte of each client message; the game server's stand-in shares this enum.
        public enum MessageType : byte
        {
            Login = 1,
            LoginSteamWithUsername = 2,
            LoginSteamWithIDAndAuthTicket = 3,
            LoginFacebook = 4,
            SteamLinkAccount = 5,
            Ping = 6,
            CaptchaAnswer = 7,
            RegisterAccount = 8,
            SystemCommand = 9,
            ChatMessage = 10,
            ReturnHome = 11,
            AFK = 12,
            AccountSetting = 13,
            CheckUsername = 14,
            NameChange = 15,
            FBWinShare = 16,
            FBAchievementShare = 17,
            SteamHomeLinkAccount = 18,
            RequestCodes = 19,
            SendCustomizationSettings = 20,
            SendReferralCode = 21,
            PurchaseProduct = 22,
            RedeemCode = 23,
            RequestCauldronStatus = 24,
            CauldronComplete = 25,
            PartyMessage = 26,
            JoinGame = 27,
            RequestRankedGame = 28,
            RankedQueueAccept = 29,
            RankedQueueLeave = 30,
            PartyResponse = 31,
            PartyInvite = 32,
            HostSetPartyConfig = 33,
            PartyCreate = 34,
            PartyLeave = 35,
            PartyStart = 36,
            PartyChangeHost = 37,
            PartyGiveInvitePrivileges = 38,
            PartyKick = 39,
            FriendAdd = 40,
            FriendRemove = 41,
            FriendConfirm = 42,
            FriendDecline = 43,
            FriendMessage = 44,
            StartGame = 45,
            AddRole = 46,
            RemoveRole = 47,
            Repick = 48,
            PrivateMessage = 49,
            LeaveGame = 50,
            RequestName = 51,
            DayTarget = 52,
            NightTarget = 53,
            NightTargetSecond = 54,
            MafiaTarget = 55,
            TauntTarget = 56,
            VoteTarget = 57,
            VoteGuilty = 58,
            VoteInnocent = 59,
            SendLastWill = 60,
            SendForgedWill = 61,
            SendJailorDeathNote = 62,
            SendDeathNote = 63,
            SendReport = 64,
            PotionChosen = 65,
            HypnotistChoice = 66,
            PirateDuelSelection = 67
        }

        public readonly MessageType MessageId;
        private readonly byte[] bytes_;
        private readonly string[] texts_;

        protected BaseMessage(MessageType id, byte[] bytes, params string[] texts)
        {
            MessageId = id;
            bytes_ = bytes;
            texts_ = texts;
        }

        protected BaseMessage(MessageType id, params string[] texts) : this(id, new byte[0], texts)
        {
        }

        /// Small numbers (positions, ids, enum values) as one byte each, 1 greater.
        protected static byte[] Bytes(params int[] values)
        {
            byte[] bytes = new byte[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                bytes[i] = (byte)(values[i] + 1);
            }
            return bytes;
        }

        public byte[] Serialize()
        {
            List<byte> data = new List<byte> { (byte)MessageId };
            data.AddRange(bytes_);
            for (int i = 0; i < texts_.Length; i++)
            {
                if (i > 0)
                {
                    data.Add(FieldSeparator);
                }
                data.AddRange(Encoding.UTF8.GetBytes(texts_[i] ?? string.Empty));
            }
            data.Add(0);
            return data.ToArray();
        }
    }
}
