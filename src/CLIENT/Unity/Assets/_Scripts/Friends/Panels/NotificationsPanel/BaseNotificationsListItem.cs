/*
 * Base list item for a notification. The accept and decline buttons call the data's callbacks, and
 * clicking the item raises item activation. Start and selection changes call
 * ValidateControlPanelState, and both that hook and OnDataSet are empty here, so subclasses
 * provide the visuals.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseNotificationsListItem : ListItem<NotificationListData>
{
    public TextMeshProUGUI UserName;
    public TextMeshProUGUI NotificationType;
    
    public RectTransform controlPanel;
    public Button AcceptButton;
    public Button DeclineButton;

    void Start()
    {
        ValidateControlPanelState();
    }
    
    protected override void OnSelectedStateChanged()
    {
        ValidateControlPanelState();
    }
    
    protected virtual void ValidateControlPanelState()
    {
        
    }


    public virtual void HandleClickThisButton()
    {
        PlaySound("Sound/Common/ClickSound");
        // Tells the owning list that this item was activated.
        this.RaiseOnItemActivated();
    }
    
    protected override void OnDataSet(NotificationListData data)
    {
        
    }


    public void HandleClickAccept()
    {
        PlaySound("Sound/Common/ClickSound");
        Data.OnAccept();
    }

    public void HandleClickDecline()
    {
        PlaySound("Sound/Common/ClickSound");
        Data.OnDecline();
    }
}
