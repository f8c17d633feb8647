using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Desktop lobby variant that adds keyboard shortcuts and keeps the chat input focused.
/// </summary>
public class BigLobbySceneController : BaseLobbySceneController
{
    [Header("Burger")]
    public BigBurgerMenuController BurgerMenu;
    
    void OnGUI()
    {
        var e = Event.current;

        // if escape is pressed
        if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape)
        {
            // Escape toggles the burger menu only off mobile, but it is consumed on every
            // platform.
            if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
            {
                BurgerMenu.RequestToggleBurgerMenu();
            }

            return;
        }

        // if shift control t is pressed
        if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.T)
        {
            if (ChatBox.gameObject.activeInHierarchy && ChatBox.gameObject.activeSelf)
            {
                // scroll chat box all the way up
                StartCoroutine(ScrollChatToTop());

                return;
            }
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.B)
        {
            if (ChatBox.gameObject.activeInHierarchy && ChatBox.gameObject.activeSelf)
            {
                // scroll chat box all the way down
                StartCoroutine(ScrollChatToBottom());
            }
        }
    }

    private void Update()
    {
        // Focus is reclaimed every frame the input is not focused, so typing always lands in chat.
        SetFocusToChatBox();
    }

    /// <summary>
    /// Focuses the on chat box.
    /// </summary>
    private void SetFocusToChatBox()
    {
        // do not focus the chat box when these conditions are true
        if (IsTextEditablePopupsOpen())
        {
            return;
        }

        // if chat is not focused and not null (is valid), focus it
        if (ChatBox != null && ChatBox.chatInput != null && !ChatBox.chatInput.isFocused && ChatBox.chatInput.isActiveAndEnabled && ChatBox.chatInput.IsInteractable())
        {
            EventSystem.current.SetSelectedGameObject(ChatBox.chatInput.gameObject);
            ChatBox.chatInput.ActivateInputField();
            ChatBox.chatInput.MoveToEndOfLine(false, false);
        }
    }

    /// <summary>
    /// Determines whether text editable popups open.
    /// </summary>
    /// <returns><c>true</c> if is text editable popups open; otherwise, <c>false</c>.</returns>
    bool IsTextEditablePopupsOpen()
    {
        // This always returns false, so SetFocusToChatBox is never held back.
        return false;
    }

    /// <summary>
    /// Scrolls the chat to bottom.
    /// </summary>
    /// <param name="delay">Delay.</param>
    IEnumerator ScrollChatToBottom(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        ChatBox.chatScrollBar.value = 0;
    }
    
    /// <summary>
    /// Scrolls the chat to top.
    /// </summary>
    /// <param name="delay">Delay.</param>
    IEnumerator ScrollChatToTop(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        ChatBox.chatScrollBar.value = 1;
    }
}
