/*
 * Renders one account flag as a name plus a buy button, and routes a buy click to a purchase popup
 * chosen by the flag's Id and the platform.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A single item in a CustomizationAccountListController.
/// </summary>
public class CustomizationAccountListItem : ListItem<UserAccountFlag>
{
  public TextMeshProUGUI nameText;
  public Text buyButtonLabel;
  public Button buyButton;

  private UserAccountFlag data_;

  protected override void OnDataSet(UserAccountFlag data)
  {
    // The data is kept for OnBuyButtonClicked, which has only this stored value to choose the
    // popup from.
    data_ = data;
    bool isOwned = data.IsOwned;

    if (buyButton != null)
    {
      // An owned flag gets a grey, non-interactable button with the owned text; buyButtonLabel is
      // only touched when buyButton is assigned.
      buyButtonLabel.text = isOwned ? l10n("GUI_SHOP_ITEM_OWNED") : l10n("GUI_SHOP_BUY_ITEM");
      buyButtonLabel.color = isOwned ? Color.gray : Color.white;
      buyButton.interactable = !isOwned;
    }

    Color goldText = ExtensionMethods.ParseColor("#FDBF2DFF");
    if (nameText != null)
    {
      nameText.SetText(l10n("ITEM_99_" + data.Id));
      nameText.color = isOwned ? goldText : Color.white;
    }

    return;
  }

  public void OnBuyButtonClicked()
  {
    PlaySound("Sound/Common/ClickSound");

    switch (data_.Id)
    {
      case 1:
      case 2:
      case 5:
        // For these Ids, Steam builds open the Steam prepurchase popup and other platforms open
        // the premium popup; Id 3 always goes to the Steam popup.
        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
          GlobalServiceLocator.SteamService.ShowSteamPrepurchasePopup(data_.Id);
        }
        else
        {
          GlobalServiceLocator.ShopService.ShowPremiumPopup();
        }
        break;
      case 3:
        GlobalServiceLocator.SteamService.ShowSteamPrepurchasePopup(data_.Id);
        break;
      default:
        Debug.LogWarningFormat("Unrecognized UserAccountFlag: {0}", data_.Id);
        break;
    }
  }
}
