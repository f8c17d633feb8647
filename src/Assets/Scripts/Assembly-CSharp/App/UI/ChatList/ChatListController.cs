/*
 * Specializes the generic list controller for ChatMessage items, adding nothing else.
 */
using Server;

public class ChatListController : ListController<ChatMessage>
{
}
