using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// One friend in the friends list: name, whether online, and the unread messages; a click chooses it.
[RequireComponent(typeof(Button))]
public class FriendsListItem : ListItem<Friend>
{
    public TextMeshProUGUI UserName;
    public TextMeshProUGUI Status;
    public NotificationBubble UnreadBubble;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(delegate
        {
            PlaySound("Sound/Common/ClickSound");
            RaiseOnItemActivated();
        });
    }

    protected override void OnDataSet(Friend data)
    {
        UserName.SetText(data.UserName);
        Status.SetText(data.Status.ToString());
        UnreadBubble.Amount = GlobalServiceLocator.FriendService.GetNumberOfUnreadMessages(data);
    }
}
