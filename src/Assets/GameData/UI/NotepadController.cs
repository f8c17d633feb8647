/*
 * Runs a free-text notepad panel that is shown and hidden by toggling its GameObject. Each enable
 * re-enables the Send to Chat button and, on desktop, focuses the input. Sending splits the notes
 * the same way as the last-will panel, then disables the button until the next enable. Closing
 * trims the notes and normalizes line endings, while Escape in the focused input hides the panel
 * without that cleanup.
 */
using TMPro;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class NotepadController : UIController
{
    public Button CloseButton;
    public Button SendToChatButton;
    public TMP_InputField NotesInput;

    private void OnEnable()
    {
        if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            StartCoroutine(PositionAndFocusInputCursor());
        }
        SendToChatButton.interactable = true;
    }

    private void LateUpdate()
    {
        if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform && Input.GetKeyDown(KeyCode.Escape) && EventSystem.current.currentSelectedGameObject == NotesInput.gameObject)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits for the end of the frame before selecting the field, then for a second frame end
    /// before moving the caret to the end.
    /// </summary>
    private IEnumerator PositionAndFocusInputCursor()
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(NotesInput.gameObject);
        NotesInput.ActivateInputField();
        NotesInput.Select();
        yield return new WaitForEndOfFrame();
        NotesInput.MoveTextEnd(false);
    }

    public void HandleClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        // Converts \r\n and lone \r to \n, so the stored notes use one line-ending style.
        NotesInput.text = NotesInput.text.Trim().Replace("\r\n", "\n").Replace("\r", "\n");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Over 140 characters, the text goes out in 140-character pieces capped at 560 characters in
    /// total; 150 characters are sent as 140 and 10.
    /// </summary>
    public void HandleClickSendToChat()
    {
        PlaySound("Sound/Common/ClickSound");
        string text = NotesInput.text.Trim().RemoveNewLines().Trim();
        int maxMessageSize = 140;
        if (text.Length > maxMessageSize)
        {
            int maxSplitMessageLength = maxMessageSize * 4;
            if (text.Length > maxSplitMessageLength)
            {
                text = text.Substring(0, maxSplitMessageLength).Trim();
            }
            List<string> subMessages = new List<string>(0);
            for (int i = 0; i < text.Length; i += maxMessageSize)
            {
                if (text.Length - i > maxMessageSize)
                {
                    subMessages.Add(text.Substring(i, maxMessageSize));
                }
                else
                {
                    subMessages.Add(text.Substring(i));
                }
            }
            foreach (string subMessage in subMessages)
            {
                GlobalServiceLocator.ChatService.SendMessage(subMessage);
            }
        }
        else if (!string.IsNullOrEmpty(text))
        {
            GlobalServiceLocator.ChatService.SendMessage(text);
        }
        SendToChatButton.interactable = false;
    }
}
