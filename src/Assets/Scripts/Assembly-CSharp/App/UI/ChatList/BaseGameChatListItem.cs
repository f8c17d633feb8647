/// The base of the game scene's chat lines (GameChatListItem).
public class BaseGameChatListItem : BasicChatListItem
{
}
