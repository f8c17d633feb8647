using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the user to link this account with their Steam account. OnButtonActivated gives the
/// button (1 yes, 2 no, 3 help, 0 close) and whether "don't show again" is ticked.
/// </summary>
public class SteamLinkPopupController : UIController
{
    public TextMeshProUGUI BodyText;
    public Toggle DontShowAgainToggle;

    public Action<int, bool> OnButtonActivated = delegate { };

    public void ShowPopup(PermissionLevel brand, bool showDontShowAgain)
    {
        gameObject.SetActive(true);
        BodyText.SetText(l10n(brand == PermissionLevel.Coven ? "GUI_STEAM_LINK_COVEN" : "GUI_STEAM_LINK_CLASSIC"));
        DontShowAgainToggle.isOn = false;
        DontShowAgainToggle.gameObject.SetActive(showDontShowAgain);
    }

    public void HandleYesButtonClick()
    {
        Activate(1);
    }

    public void HandleNoButtonClick()
    {
        Activate(2);
    }

    public void HandleHelpButtonClick()
    {
        Activate(3);
    }

    public void HandleCloseButtonClick()
    {
        Activate(0);
    }

    void Activate(int button)
    {
        PlaySound("Sound/Common/ClickSound");
        OnButtonActivated(button, DontShowAgainToggle.isOn);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
