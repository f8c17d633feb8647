/*
 * Help popup that ShowPopup activates and the close button destroys after a click sound.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SteamLinkHelpPopupController : UIController
{
    public void ShowPopup()
    {
        this.gameObject.SetActive( true );
    }

    public void HandleCloseButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    public void Close()
    {
        GameObject.Destroy(this.gameObject);
    }
}
