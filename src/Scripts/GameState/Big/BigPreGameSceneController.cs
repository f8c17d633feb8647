/*
 * Sets up keyboard focus for the pre-game scene. When the base asks for it, the name input is
 * focused a frame later and a flag is raised. From then on, while the phase is Initial, Update
 * moves focus to the chat whenever neither the name input nor the chat input has it. OnGUI adds
 * Ctrl+Shift+T and Ctrl+Shift+B to scroll the chat to its top or bottom.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

public class BigPreGameSceneController : BasePreGameSceneController
{
    /// <summary>
    /// Stays false until PositionAndFocusInputCursor finishes, so Update cannot move focus to the
    /// chat before the name input has been focused.
    /// </summary>
    bool isChatboxReadyForFocus = false;

    protected override void SetFocusToNameInput()
    {
        this.StartCoroutine(PositionAndFocusInputCursor());
    }

    IEnumerator PositionAndFocusInputCursor()
    {
        // Waits until end of frame so the input exists and is laid out before it is selected. The
        // second wait gives the focus a frame to take effect before Update may move it to the
        // chat.
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(PickNamesInput.gameObject);
        PickNamesInput.ActivateInputField();
        PickNamesInput.Select();
        yield return new WaitForEndOfFrame();
        isChatboxReadyForFocus = true;
    }

    void Update()
    {
        // Chat focus is only forced in the Initial phase; in later phases Update does nothing.
        if (isChatboxReadyForFocus && ActiveGameState.CurrentPhase == GameState.Phase.Initial)
        {
            SetFocusToChatBox();
        }
    }

    private void OnGUI()
    {
        var e = Event.current;
        if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.T)
        {
            // Scrolls only when the chatbox object is visible.
            if (ChatboxController.gameObject.activeInHierarchy && ChatboxController.gameObject.activeSelf)
                StartCoroutine(ScrollChatToTop(0));
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.B)
        {
            if (ChatboxController.gameObject.activeInHierarchy && ChatboxController.gameObject.activeSelf)
                StartCoroutine(ScrollChatToBottom(0));
        }
    }

    private void SetFocusToChatBox()
    {
        // Focus moves to the chat only when the name input is not focused, so a player typing a
        // name keeps their cursor.
        if(PickNamesInput != null && !PickNamesInput.isFocused
            && ChatboxController != null && ChatboxController.chatInput != null && !ChatboxController.chatInput.isFocused && ChatboxController.chatInput.isActiveAndEnabled && ChatboxController.chatInput.IsInteractable())
        {
            EventSystem.current.SetSelectedGameObject(ChatboxController.chatInput.gameObject);
            ChatboxController.chatInput.ActivateInputField();
            ChatboxController.chatInput.MoveToEndOfLine(false, false);
        }
    }

    IEnumerator ScrollChatToBottom(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChatboxController.chatScrollBar.value = 0;
    }

    IEnumerator ScrollChatToTop(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChatboxController.chatScrollBar.value = 1;
    }
}
