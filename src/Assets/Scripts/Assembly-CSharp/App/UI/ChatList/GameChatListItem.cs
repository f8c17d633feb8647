/// <summary>
/// Chat list item that adds nothing to BaseGameChatListItem.
/// </summary>
public class GameChatListItem : BaseGameChatListItem 
{
	
}
