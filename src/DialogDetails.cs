/*
 * Describes one dialog: its title, message, icon and up to three buttons, each with an id and
 * either a label or a localization key. A static constructor fills the shared Presets dictionary
 * with ready-made templates once, before the class is first used. Clone copies a dialog and its
 * buttons so a caller can change a copy of a preset without altering the shared template.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogDetails
{
    public enum Preset
    {
        NO_BUTTONS,
        OK,
        YES_NO,
        YES_NO_CANCEL,
        OK_CANCEL,
        HAS_LINK,
    };

    public enum IconType
    {
        DEFAULT,
        ERROR,
        WARNING,
        INFORMATION,
        QUESTION,
        CUSTOM,
        TICK,
        NONE
    };

    /// <summary>
    /// The presets fill only id and localizationKey, leaving label null.
    /// </summary>
    public class ButtonDetails
    {
        public int id;
        public string label;
        public String localizationKey;

        public ButtonDetails Clone()
        {
            return new ButtonDetails { id = id, label = label, localizationKey = localizationKey };
        }
    }

    /// <summary>
    /// Ids the presets put in ButtonDetails.id, so a button is told apart by id rather than by
    /// slot, e.g. slot 2 holds NO (4) in YES_NO but CANCEL (2) in OK_CANCEL.
    /// </summary>
    public static class Button
    {
        public const int OK = 1;
        public const int CANCEL = 2;
        public const int YES = 3;
        public const int NO = 4;
        public const int QUIT = 5;
        public const int ACCEPT = 7;
        public const int DECLINE = 8;
    }

    public string title;
    public string message;
    public Sprite iconImage;
    public IconType iconType;

    public ButtonDetails button1Details;
    public ButtonDetails button2Details;
    public ButtonDetails button3Details;

    /// <summary>
    /// Shared and mutable: callers are expected to Clone an entry before editing it, since changes
    /// to a stored instance reach every later user of that preset.
    /// </summary>
    public static Dictionary<Preset, DialogDetails> Presets = new Dictionary<Preset, DialogDetails>();
    static DialogDetails()
    {
        DialogDetails noButtons = new DialogDetails()
        {
            iconType = IconType.INFORMATION
        };

        // NO_BUTTONS leaves all three button slots null.
        Presets.Add(Preset.NO_BUTTONS, noButtons);

        DialogDetails okDialog = new DialogDetails()
        {
            iconType = IconType.INFORMATION,
            button1Details = new ButtonDetails { localizationKey = "GUI_OKAY", id = Button.OK }
        };

        Presets.Add(Preset.OK, okDialog);

        DialogDetails okCancelDialog = new DialogDetails()
        {
            iconType = IconType.INFORMATION,
            button1Details = new ButtonDetails { localizationKey = "GUI_OKAY", id = Button.OK },
            button2Details = new ButtonDetails { localizationKey = "GUI_CANCEL", id = Button.CANCEL }
        };

        Presets.Add(Preset.OK_CANCEL, okCancelDialog);

        DialogDetails yesNoDialog = new DialogDetails()
        {
            iconType = IconType.QUESTION,
            button1Details = new ButtonDetails { localizationKey = "GUI_YES", id = Button.YES },
            button2Details = new ButtonDetails { localizationKey = "GUI_NO", id = Button.NO }

        };

        Presets.Add(Preset.YES_NO, yesNoDialog);

        // Only this preset fills the third slot; the others use at most two buttons.
        DialogDetails yesNoCancelDialog = new DialogDetails()
        {
            iconType = IconType.QUESTION,
            button1Details = new ButtonDetails { localizationKey = "GUI_YES", id = Button.YES },
            button2Details = new ButtonDetails { localizationKey = "GUI_NO", id = Button.NO },
            button3Details = new ButtonDetails { localizationKey = "GUI_CANCEL", id = Button.CANCEL }
        };

        Presets.Add(Preset.YES_NO_CANCEL, yesNoCancelDialog);
    }

    public DialogDetails Clone() 
    {
        DialogDetails clone = new DialogDetails();
        clone.title = title;
        clone.message = message;
        clone.iconImage = iconImage;
        clone.iconType = iconType;
        // Each button is copied only when present, so null slots stay null; iconImage is a
        // reference and is shared with the source rather than duplicated.
        if(button1Details != null)
            clone.button1Details = button1Details.Clone();
        if (button2Details != null)
            clone.button2Details = button2Details.Clone();
        if (button3Details != null)
            clone.button3Details = button3Details.Clone();
        return clone;
    }
}
