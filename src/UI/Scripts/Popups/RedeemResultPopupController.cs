/*
 * Shows redeem-code results as auto-closing dialogs. One overload reports a failure with an error
 * sound; the other reports success with a fixed message and the purchase sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RedeemResultPopupController : UIController
{
    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }

    /// <summary>
    /// Only Failed and AlreadyUsed have their own messages. Any other value shows the generic error
    /// text and logs a warning.
    /// </summary>
    public void ShowPopup( RedeemResult result )
    {
        string message = string.Empty;
        if ( result == RedeemResult.Failed )
        {
            message = l10n( "GUI_REDEEM_CODE_INCORRECT" );
        }
        else if ( result == RedeemResult.AlreadyUsed )
        {
            message = l10n( "GUI_REDEEM_CODE_ALREADY_USED" );
        }
        else
        {
            message = l10n( "GUI_ERROR" );
            Debug.LogWarningFormat( "Unrecognized RedeemResult received: {0}", result );
        }
        PlaySound("Sound/Common/Error");
        ShowDialog( message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK ).AutoClose();
    }

    public void ShowPopup( int itemType, int itemId, List<string> additionalValues )
    {
        string title = l10n( "GUI_CONGRATULATIONS" );
        string message = l10n( "GUI_REDEEM_CODE_SUCCESS" );
        PlaySound("Sound/Home/PurchaseSound");
        ShowDialog( title, message, DialogDetails.IconType.DEFAULT, DialogDetails.Preset.OK ).AutoClose();
    }
}
