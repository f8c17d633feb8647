/*
 * Decodes fixed-position bytes into a new UserSettings. It reads six booleans through
 * GetBoolValue, two volumes, two language indexes and a tutorial setting.
 */
using System;
using UnityEngine;

namespace Server
{
	public class SettingsInformationMessage : BaseMessage 
	{
		public UserSettings Settings;

        public SettingsInformationMessage(byte[] data) : base(data)
        {
            try
            {
                Settings = new UserSettings();
                this.Settings.ChatFilterEnabled = GetBoolValue(data[1]);
                this.Settings.MusicMuted = GetBoolValue(data[2]);
                this.Settings.SoundEffectsMuted = GetBoolValue(data[3]);
                this.Settings.HideCustomizationsEnabled = !GetBoolValue(data[4]); // 1 = false, 2 = true, gotta invert
                this.Settings.ClassicSkinsOnlyEnabled = GetBoolValue(data[5]);
                this.Settings.HidePetsEnabled = !GetBoolValue(data[6]); // 1 = false, 2 = true, gotta invert
                // Volumes are sent offset by one and in hundredths, so a byte of 51 gives 0.5 and
                // 101 gives 1.0.
                this.Settings.SoundEffectsVolume = (data[7] - 1) / 100.0f;
                this.Settings.MusicVolume = (data[8] - 1) / 100.0f;
                // The language and tutorial bytes are shifted down by one. A payload shorter than
                // twelve bytes throws at the first missing index.
                this.Settings.QueueLanguage = (int)data[9] - 1;
                this.Settings.UILanguage = (int)data[10] - 1;
                this.Settings.TutorialBehavior = (int)data[11] - 1;
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
