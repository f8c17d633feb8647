/*
 * Parses ten comma-separated fields into a new UserSelections: character, house, background, pet,
 * lobby icon, death animation, three scroll values and the in-game name.
 */
using System;
using UnityEngine;

namespace Server
{
    public class SelectionSettingsMessage : BaseMessage
    {
        public UserSelections Selections;

        public SelectionSettingsMessage(byte[] data) : base(data)
        {
            try
            {
                string[] parts = this.BytesToString(data, 1).Split(new char[] { ',' });
                Selections = new UserSelections();

                // These six fields use TryParse, so a non-numeric value just leaves 0. The scroll
                // fields below use Parse and throw on bad input.
                int.TryParse(parts[0], out Selections.character);
                int.TryParse(parts[1], out Selections.house);
                int.TryParse(parts[2], out Selections.background);
                int.TryParse(parts[3], out Selections.pet);
                int.TryParse(parts[4], out Selections.lobbyIcon);
                int.TryParse(parts[5], out Selections.deathAnimation);
                // Writes into indexes 0 to 2 of the scrolls array held by the new UserSelections.
                Selections.scrolls[0] = Int32.Parse(parts[6]);
                Selections.scrolls[1] = Int32.Parse(parts[7]);
                Selections.scrolls[2] = Int32.Parse(parts[8]);
                Selections.inGameName = parts[9];
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
