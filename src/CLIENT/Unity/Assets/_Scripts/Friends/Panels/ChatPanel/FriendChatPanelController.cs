/*
 * Uses the base chat panel unchanged, so SetFocusToChatBox does nothing.
 */
using TMPro;
using UnityEngine.EventSystems;

public class FriendChatPanelController : BaseFriendChatPanelController
{
}
