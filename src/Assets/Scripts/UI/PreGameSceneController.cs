/*
 * Moves the chat panel up by the on-screen keyboard's height while it is open, and back to zero
 * when it closes.
 */
using UnityEngine;

public class PreGameSceneController : BasePreGameSceneController
{
    public void HandleKeyboardOpened(Rect area)
    {
        ChatPanel.anchoredPosition = new Vector2(0f, area.height);
    }

    public void HandleKeyboardClosed()
    {
        ChatPanel.anchoredPosition = new Vector2(0f, 0f);
    }
}
