/*
 * Checks Serialize against hand-built byte arrays, showing how each kind of payload field is
 * encoded.
 */
using System.Linq;
using System.Text;
using Client;
using Xunit;

namespace Game.Tests
{
    /// Client messages serialized as TOSNetworkService sends them: [id][payload][0x00].
    public class ClientMessagesTests
    {
        static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        [Fact]
        public void LoginSendsItsSmallNumbersAsBytesThenItsTextFieldsSeparated()
        {
            // LoginType and Platform go as the single bytes 4 and 2 right after the id, and the
            // number 120 goes as the text 120. The comma and asterisk in the password are not
            // escaped. The empty last string adds nothing, not even a separator.
            byte[] data = new Client.Login.LoginMessage("ann", "p*w,d", LoginType.SteamUsernamePassword, Platform.WEB, 120, "").Serialize();

            byte[] expected = new byte[] { (byte)BaseMessage.MessageType.Login, 4, 2 }
                .Concat(Text("ann")).Append(BaseMessage.FieldSeparator)
                .Concat(Text("p*w,d")).Append(BaseMessage.FieldSeparator)
                .Concat(Text("120")).Append(BaseMessage.FieldSeparator)
                .Append((byte)0).ToArray();
            Assert.Equal(expected, data);
        }

        [Fact]
        public void TargetingSendsPositionsOneGreaterSoNoPayloadByteIsZero()
        {
            // Each position goes out as its value plus one: 0, 1, 7 become 1, 2, 8 and 29 becomes
            // 30, so a zero target is never mistaken for the closing 0.
            Assert.Equal(new byte[] { (byte)BaseMessage.MessageType.TauntTarget, 1, 2, 8, 0 },
                new Client.Game.TauntTargetMessage(0, 1, 7).Serialize());
            Assert.Equal(new byte[] { (byte)BaseMessage.MessageType.NightTarget, 30, 0 },
                new Client.Game.NightTargetMessage(29).Serialize());
        }

        [Fact]
        public void AccountSettingSendsAVolumeAsPercentAndABooleanAsOneOrTwo()
        {
            // The setting type is one byte (9 for MusicVolume, 3 for MusicMuted); 0.75 becomes 75
            // percent plus one, 76, and true becomes 2.
            Assert.Equal(new byte[] { (byte)BaseMessage.MessageType.AccountSetting, 9, 76, 0 },
                new Client.Home.AccountSettingMessage(UserSettings.Type.MusicVolume, 0.75f).Serialize());
            Assert.Equal(new byte[] { (byte)BaseMessage.MessageType.AccountSetting, 3, 2, 0 },
                new Client.Home.AccountSettingMessage(UserSettings.Type.MusicMuted, true).Serialize());
        }
    }
}
