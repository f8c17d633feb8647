using TMPro;

/// One message of a friend conversation: mine on one side, the friend's on the other.
public class FriendChatMessageListItem : ListItem<FriendChatMessage>
{
    public TextMeshProUGUI MyMessage;
    public TextMeshProUGUI TheirMessage;

    protected override void OnDataSet(FriendChatMessage data)
    {
        bool mine = data.From == FriendChatMessage.Sender.Me;
        MyMessage.gameObject.SetActive(mine);
        TheirMessage.gameObject.SetActive(!mine);
        (mine ? MyMessage : TheirMessage).SetText(data.Message);
    }
}
