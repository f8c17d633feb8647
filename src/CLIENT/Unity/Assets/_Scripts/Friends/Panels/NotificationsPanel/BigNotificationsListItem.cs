/*
 * Fills the name and message labels and hides the name label when it is empty. Each action button
 * is shown only when its string is non-empty, and the control panel is shown when either one is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigNotificationsListItem : BaseNotificationsListItem
{
    public TooltipTrigger acceptTooltip;
    public TooltipTrigger declineTooltip;
    

    public override void HandleClickThisButton()
    {
        base.HandleClickThisButton();
    }
    
    
    protected override void OnDataSet(NotificationListData data)
    {
        UserName.SetText(data.UserName);
        UserName.gameObject.SetActive(data.UserName.Length > 0);
        NotificationType.SetText(data.Message);
        
        bool showControlPanel = false;
        if (!string.IsNullOrEmpty(Data.AcceptString) || !string.IsNullOrEmpty(Data.DeclineString))
        {
            showControlPanel = true;
        }

        AcceptButton.gameObject.SetActive( !string.IsNullOrEmpty(Data.AcceptString) );
        DeclineButton.gameObject.SetActive( !string.IsNullOrEmpty(Data.DeclineString) );
        // A null string becomes empty tooltip text; the strings are used as given, not localized.
        acceptTooltip.NonLocalizedString = data.AcceptString ?? "";
        declineTooltip.NonLocalizedString = data.DeclineString ?? "";
        
        controlPanel.gameObject.SetActive(showControlPanel);
    }
}
