/*
 * Three overloads pick the value's encoding by argument type, so the caller must pass the type
 * each setting expects; true goes as 2, and a float of 0.75 becomes 75, then byte 76.
 */
using System;

namespace Client.Home
{
    // [AccountSetting][type+1][value][00]: a bool as 1/2, a volume (0..1) as percent+1, an int as value+1
    public class AccountSettingMessage : BaseMessage
    {
        public AccountSettingMessage(UserSettings.Type type, bool value)
            : base(MessageType.AccountSetting, Bytes((int)type, value ? 1 : 0))
        {
        }

        /// <summary>
        /// Math.Round rounds halves to even here, so 0.125 gives 12.5 and then 12.
        /// </summary>
        public AccountSettingMessage(UserSettings.Type type, float value)
            : base(MessageType.AccountSetting, Bytes((int)type, (int)Math.Round(value * 100)))
        {
        }

        public AccountSettingMessage(UserSettings.Type type, int value)
            : base(MessageType.AccountSetting, Bytes((int)type, value))
        {
        }
    }
}
