/*
 * Picks what to show after a shop purchase from the result code. On success it builds a
 * congratulations message from the result category or the purchased items, or opens a name-change
 * popup instead. On insufficient funds it opens the paid-currency top-up popup or a merit-points
 * error. Other failures show an error dialog keyed by the numeric code. Child popups are created
 * under SafeZone, and dialogs close themselves through AutoClose.
 */
using System;
using UnityEngine;
using TMPro;
using static SalemLWF;

public class PurchaseResultPopupController : UIController
{
    // game object needed for Texts to have the proper perspective in 3.5D homes
    public RectTransform SafeZone;

    /// <summary>
    /// Together with the account item type, marks an item as a name-change purchase.
    /// </summary>
    private const int NAME_CHANGE_ID = 0;

    private void Start()
    {
    }


    public NameChangePopupController nameChangePrefab;
    public PurchasePaidCurrencyPopupController PurchasePaidCurrencyPrefab;
    /// <summary>
    /// Without data, the currency and named-item messages fall back to generic texts, and
    /// insufficient funds shows only the generic failure dialog.
    /// </summary>
    public void ShowPopup( ProductPurchaseResult result, Shop.CommonItemData data = null, int quantity = 1 )
    {
        bool displayCongratulationsDialog = true;
        string title = string.Empty;
        string message = string.Empty;
        switch ( result.Code )
        {
            case ProductPurchaseResult.ResultCode.Eligible:
                
                title = l10n( "GUI_CONGRATULATIONS" );

                // The Promotion, Pack and Currency categories each use a fixed message; any other
                // category looks at the purchased items.
                switch ( result.Category )
                {
                    case ProductPurchaseResult.ResultCategory.Promotion:
                        message = l10n( "GUI_SUCCESS_PURCHASE_PROMOTION" );
                        break;
                    case ProductPurchaseResult.ResultCategory.Pack:
                        message = l10n( "GUI_SUCCESS_PURCHASE_5" );
                        break;
                    case ProductPurchaseResult.ResultCategory.Currency:
                        if ( data != null )
                        {
                            // Puts the amount in bold yellow rich-text tags before placing it at
                            // %quantity%.
                            message = l10n( "GUI_SUCCESS_PURCHASE_CURRENCY" ).Replace( "%quantity%", "<b><color=yellow>" + data.PaidCurrencyValue.ToString() + "</color></b>" );
                        }
                        else
                        {
                            message = l10n( "GUI_SUCCESS_PURCHASE_0" );
                        }
                        break;
                    default:

                        // The loop stops at the first name-change, scroll, taunt or listed
                        // cosmetic item. Promotion and other items do not stop it, so a later item
                        // can replace their message. A break inside the loop leaves only the loop;
                        // the break after it leaves the switch.
                        foreach ( ProductItem productItem in result.Items )
                        {
                            if ( productItem.Type == (int)ProductItem.ItemType.AccountItem && productItem.Id == NAME_CHANGE_ID )
                            {
                                // The name-change popup replaces the congratulations dialog.
                                displayCongratulationsDialog = false;
                                PlaySound("Sound/Home/PurchaseSound");

                                if (SafeZone != null)
                                {
                                    var popup = this.CreatePrefab<NameChangePopupController>(nameChangePrefab, SafeZone);

                                    if( popup != null )
                                        popup.ShowPopup(true, false);
                                    else
                                        Debug.LogError("Unable to instantiate Name Change Popup.");
                                }
                                else
                                    Debug.LogError("Unable to instantiate Name Change Popup. SafeZone is null.");

                                break;
                            }
                            
                            if ( productItem.Type == (int)ProductItem.ItemType.Scroll || productItem.Type == (int)ProductItem.ItemType.Taunt )
                            {
                                // The key ends with the item type number. The amount is the
                                // per-item quantity times the result quantity, so 5 per item
                                // bought twice shows 10.
                                message = l10n("GUI_SUCCESS_PURCHASE_" + productItem.Type.ToString()).Replace( "%quantity%", ( productItem.Quantity * result.Quantity ).ToString() );
                                break;
                            }
                            else if ( productItem.Type == (int)ProductItem.ItemType.Character ||
                                      productItem.Type == (int)ProductItem.ItemType.Background ||
                                      productItem.Type == (int)ProductItem.ItemType.House ||
                                      productItem.Type == (int)ProductItem.ItemType.Pet ||
                                      productItem.Type == (int)ProductItem.ItemType.DeathAnimation ||
                                      productItem.Type == (int)ProductItem.ItemType.LobbyIcon ||
                                      productItem.Type == (int)ProductItem.ItemType.AccountFeature )
                            {
                                // With a name, the message highlights it; without one, the message
                                // is keyed by the item type number.
                                if ( data != null && string.IsNullOrEmpty( data.Name ) == false )
                                {
                                    message = l10n( "GUI_SUCCESS_PURCHASE_BY_NAME" ).Replace( "%name%", "<b><color=yellow>" + data.Name + "</color></b>" );
                                }
                                else
                                {
                                    message = l10n( "GUI_SUCCESS_PURCHASE_" + productItem.Type.ToString() );
                                }
                                break;
                            }
                            else if ( productItem.Type == (int)ProductItem.ItemType.Promotion )
                            {
                                displayCongratulationsDialog = false;
                            }
                            else
                            {
                                message = l10n( "GUI_SUCCESS_PURCHASE_0" );
                            }
                        }

                        break;
                }

                // The purchase sound plays on every success, whether or not a dialog follows.
                PlaySound("Sound/Home/PurchaseSound");

                if ( displayCongratulationsDialog )
                {
                    ShowDialog( title, message, DialogDetails.IconType.DEFAULT, DialogDetails.Preset.OK ).AutoClose();
                }
                break;

            case ProductPurchaseResult.ResultCode.InsufficientFunds:
                PlaySound("Sound/Common/Error");
                if ( data != null )
                {
                    int meritCost = data.FreeCurrency * quantity;
                    int townCost = data.PaidCurrency * quantity;

                    // Town points are handled first whenever the item has a town point price.
                    if ( townCost > 0 )
                    {
                        int currentTownPoints = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[CurrencyType.TownPoints];
                        // Shortfall passed to the top-up popup: a cost of 300 with 120 owned gives
                        // 180.
                        int townPointsCost = townCost - currentTownPoints;

                        if (SafeZone != null)
                        {
                            var popup = this.CreatePrefab<PurchasePaidCurrencyPopupController>(PurchasePaidCurrencyPrefab, SafeZone);

                            if( popup != null )
                                popup.ShowPopup( townPointsCost );
                            else
                                Debug.LogError("Unable to instantiate Purchase Paid Currency Popup.");
                        }
                        else
                            Debug.LogError("Unable to instantiate Purchase Paid Currency Popup. SafeZone is null.");
                    }
                    else if ( meritCost > 0 )
                    {
                        // Insufficient Merit Points
                        string myTitle = l10n( "GUI_NOT_ENOUGH_MERIT_POINTS" );
                        string myMessage = l10n( "GUI_NOT_ENOUGH_MERIT_POINTS_EXT" );
                        ShowFailurePopup( result, myTitle, myMessage );
                    }
                    else
                    {
                        ShowFailurePopup( result );
                    }
                }
                else
                {
                    ShowFailurePopup( result );
                }
                break;
            
            // These codes share the generic failure dialog. Codes not listed in this switch show
            // nothing.
            case ProductPurchaseResult.ResultCode.AlreadyOwned:
            case ProductPurchaseResult.ResultCode.UnknownProduct:
            case ProductPurchaseResult.ResultCode._UNUSED_InvalidPrice:
            case ProductPurchaseResult.ResultCode.MaxQuantity:
            case ProductPurchaseResult.ResultCode.NotAvailable:
                ShowFailurePopup( result );
                break;
        }
    }

    /// <summary>
    /// An empty title or message falls back to a default. The default message key ends with the
    /// numeric result code, so code 4 gives GUI_FAILURE_PURCHASE_4.
    /// </summary>
    private void ShowFailurePopup( ProductPurchaseResult result, string title = "", string message = "" )
    {
        if ( string.IsNullOrEmpty( title ) )
        {
            title = l10n( "GUI_ERROR" );
        }

        if ( string.IsNullOrEmpty( message ) )
        {
            message = l10n( "GUI_FAILURE_PURCHASE_" + (int)result.Code );
        }
        PlaySound("Sound/Common/Error");
        ShowDialog( title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK ).AutoClose();
    }

    /// <summary>
    /// Builds the error message key from the numeric failure reason.
    /// </summary>
    public void ShowInternalFailurePopup( ProductPurchaseInternalFailureReason failureReason )
    {
        string title = l10n( "GUI_ERROR" );
        string message = l10n( "GUI_INTERNAL_FAILURE_PURCHASE_" + (int)failureReason );
        PlaySound("Sound/Common/Error");
        ShowDialog( title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK ).AutoClose();

    }
}
