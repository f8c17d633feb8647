/*
 * Jailor death note whose content is a reason picked from a row of toggles, stored as that
 * toggle's index in text form. The Text setter turns a stored index back into toggle states.
 * ReadOnly locks the toggles and swaps the close button for a seal. Close with saving writes the
 * first checked toggle's index back before the base close.
 */
using UnityEngine;
using UnityEngine.UI;

public class JailorDeathNoteController : BaseDeathNoteController
{
    public Image SealImage;
    public Toggle[] ReasonToggles;

    override public string Text {
        set {
            text_ = value;
            int index = -1;
            // Non-numeric text becomes -1. With four toggles, "2" checks only toggle 2, while "7"
            // or "abc" leave the toggles as they were; the text is still stored.
            if (!int.TryParse (value, out index)) index = -1;
            if (index >= 0 && index < ReasonToggles.Length) {
                for ( int i = 0; i < ReasonToggles.Length; ++i ) {
                    ReasonToggles [i].isOn = (index == i);
                }
            }
        }
    }

    override public bool CloseEnabled {
        set {
            closeEnabled_ = value;
            if (CloseButton != null) {
                CloseButton.gameObject.SetActive(closeEnabled_);
            }
        }
    }

    override public bool ReadOnly {
        set {
            readOnly_ = value;
            foreach ( Toggle toggle in ReasonToggles ) {
                toggle.interactable = !readOnly_;
            }
            CloseButton.gameObject.SetActive (!readOnly_);
            SealImage.gameObject.SetActive (readOnly_);
        }
    }

    override public void Close (bool saveDeathNote) {
        if (saveDeathNote) {
            // With no toggle checked, the stored text keeps its previous value, yet the note is
            // still marked changed.
            for (int i = 0; i < ReasonToggles.Length; ++i) {
                if (ReasonToggles [i].isOn) {
                    this.text_ = i.ToString ();
                    break;
                }
            }
            IsChanged = true;
        }
        base.Close(saveDeathNote);
    }

    public override void HandleClickClose() {
        PlaySound("Sound/Common/ClickSound");
        // Saves only when the note is editable.
        Close (!readOnly_);
    }

    public void HandleClickPlayClickSound(bool isActive) {
        if (isActive) {
            PlaySound("Sound/Common/ClickSound");
        }
    }
}
