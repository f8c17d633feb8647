/*
 * Overrides the focus hook: when the input is active and interactable, it selects the input in the
 * EventSystem, activates it and moves the caret to the end. Any exception from MoveToEndOfLine is
 * swallowed, and the panel also takes focus each time it is enabled.
 */
using TMPro;
using UnityEngine.EventSystems;

public class BigFriendChatPanelController : BaseFriendChatPanelController
{
	void OnEnable()
	{
		SetFocusToChatBox();
	}

	public override void SetFocusToChatBox()
	{
		if(chatInput != null && chatInput.isActiveAndEnabled && chatInput.IsInteractable())
		{
            EventSystem.current.SetSelectedGameObject(chatInput.gameObject);
            chatInput.ActivateInputField();
            try { 
                chatInput.MoveToEndOfLine(false, false);
            } catch { }
        }
	}
}
