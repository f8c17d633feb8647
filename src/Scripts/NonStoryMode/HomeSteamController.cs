/*
 * Hooks the Steam service's request for the link popup once services are ready, shows a fresh
 * popup unless the user's setting suppresses it, and on its answer saves a don't-show-again
 * choice, then links with a Steam auth ticket, opens help, or closes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// On the home scene, shows the popup asking to link the account with Steam (when the Steam
/// service or the scene asks), and sends the link when the user agrees.
/// </summary>
public class HomeSteamController : UIController
{
    public SteamLinkPopupController steamLinkPopupPrefab;
    public SteamLinkHelpPopupController steamLinkHelpPopupPrefab;

    SteamLinkPopupController popup_;

    IEnumerator Start()
    {
        // The event is hooked only after initialization, so requests raised before then are not
        // heard.
        yield return new WaitForServiceInitialization();

        GlobalServiceLocator.SteamService.OnShowSteamLinkPopup += ShowSteamLinkPopup;
    }

    void OnDestroy()
    {
        if (GlobalServiceLocator.SteamService != null)
        {
            GlobalServiceLocator.SteamService.OnShowSteamLinkPopup -= ShowSteamLinkPopup;
        }
    }

    public void ShowSteamLinkPopup(bool ignoreSuppress)
    {
        if (!ignoreSuppress && !GlobalServiceLocator.UserService.Settings.DisplaySteamPromoPopup)
        {
            return;
        }
        // Only one link popup is kept; an open one is destroyed before the new one replaces it in
        // popup_.
        if (popup_ != null)
        {
            popup_.Close();
        }

        popup_ = CreatePrefab(steamLinkPopupPrefab, GetComponent<RectTransform>());
        // When ignoreSuppress is true the toggle is hidden and stays unticked, so the setting is
        // left alone.
        popup_.ShowPopup(GlobalServiceLocator.UserService.CurrentBrand, !ignoreSuppress);
        popup_.OnButtonActivated += HandleOnButtonActivated;
    }

    void HandleOnButtonActivated(int button, bool dontShowAgain)
    {
        if (dontShowAgain)
        {
            GlobalServiceLocator.UserService.SetDisplaySteamPromoPopup(false);
        }

        switch (button)
        {
            case 1:
                popup_.Close();
                GlobalServiceLocator.UserService.LinkSteamUser(GlobalServiceLocator.SteamService.GetAuthTicket());
                break;
            // Help leaves the link popup open; the help popup opens on top of it.
            case 3:
                CreatePrefab(steamLinkHelpPopupPrefab, GetComponent<RectTransform>()).ShowPopup();
                break;
            // Buttons 0 (close) and 2 (no) both close without linking.
            default:
                popup_.Close();
                break;
        }
    }
}
