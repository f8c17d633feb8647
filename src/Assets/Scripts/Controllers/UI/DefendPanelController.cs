/*
 * Sets the first text line to a localized defense prompt with Name substituted, then shows the
 * panel; Hide deactivates it.
 */
using TMPro;
using UnityEngine;

public class DefendPanelController : UIController {
    public string Name;
    public TextMeshProUGUI FirstLine;
    public TextMeshProUGUI SecondLine;

    public void Show() {
        FirstLine.SetText(l10n("GUI_XSTART_DEFENSE_P1").Replace("%name%", Name));
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
