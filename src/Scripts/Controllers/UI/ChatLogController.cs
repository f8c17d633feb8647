/*
 * Appends chat messages to two lists, a scrollable log and a non-scrollable copy. Every AddMessage
 * and AddUserMessage overload ends in AddMessage(ChatMessage, int), which creates one renderer per
 * list from the indexed prefab. If the log was at the bottom, it snaps to the bottom again. If the
 * reader had scrolled up, the method records the container height and offset and sets
 * m_messageAdded. LateUpdate then moves the container by the height the new item added, so the
 * visible lines stay in place. ScrollToBottom and LateUpdate both clear the flag, so the
 * correction applies at most once per message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatLogController : UIController {
    public ChatListController chatList;
    public ChatListController nonScrollableChatList;
    public Scrollbar chatScrollBar;
    public Scrollbar nonScrollableScrollBar;

    public BasicChatListItem[] ListItemRenderers;
    public ChatStyleDictionary ChatStyles;

    /// <summary>
    /// A scrollbar value of 0 is the bottom here, and anything up to 0.01 counts as being at the
    /// bottom.
    /// </summary>
    private float scrollBarZero = 0.01f;
    bool m_messageAdded;
    private float m_scrollPosition;
    private float m_oldRectSizeDelta;
    private float m_newYoffset;
    private float m_correctedYoffset;

    // Start is called before the first frame update
    void Start() {
        ScrollToBottom();
    }

    private void OnEnable() {
        ScrollToBottom();
    }

    public void AddMessage(
        ChatMessage chatMessage,
        int itemRendererIndex = 0
    ) {
        // With no log, the message is dropped and the non-scrollable copy is not made either.
        if (this.chatList == null) {
            // Early exit no log to add to
            return;
        }
        if (
            ListItemRenderers.Length > 0 &&
            itemRendererIndex >= 0 &&
            itemRendererIndex < ListItemRenderers.Length
        ) {
            BasicChatListItem item = Instantiate(ListItemRenderers[itemRendererIndex]);

            // A hidden scrollbar resets the stored position to 0, so the checks below treat the
            // log as being at the bottom.
            if (chatList.scrollBar != null && chatList.scrollBar.isActiveAndEnabled == false) {
                ScrollToBottom();
            }
            else {
                m_scrollPosition = chatScrollBar.value;
            }

            // Height before the add is recorded so LateUpdate can work out how much the new item
            // grew the container.
            RectTransform crt = chatList.ItemContainer.GetComponent<RectTransform>();
            if (crt != null) {
                m_oldRectSizeDelta = crt.sizeDelta.y;
            }
            chatList.AddListItem(item, chatMessage);

            // The correction is set up only when the log is visible and the reader has scrolled
            // up.
            if (chatList.gameObject.activeInHierarchy
                && chatList.gameObject.activeSelf
                && m_scrollPosition > scrollBarZero
                ) {
                RectTransform rt = chatList.ItemContainer.GetComponent<RectTransform>();
                if (rt != null) {
                    m_newYoffset = rt.anchoredPosition.y;
                    m_messageAdded = true;
                }
            }

            if (m_scrollPosition <= scrollBarZero) {
                ScrollToBottom();
            }

            // A separate instance is created for the second list, and setting its scrollbar to 0
            // keeps it at the bottom.
            BasicChatListItem nonScrollableItem = Instantiate(ListItemRenderers[itemRendererIndex]);
            nonScrollableChatList.AddListItem(nonScrollableItem, chatMessage);
            nonScrollableScrollBar.value = 0;
        }
        else {
            // An index out of range adds nothing to either list.
            Debug.LogErrorFormat(
                "Invalid itemRendererIndex ({0}). ItemRenderer count = {1}",
                itemRendererIndex, ListItemRenderers.Length
            );
        }
    }

    public void AddMessage(
        string user,
        string text,
        string style,
        int itemRendererIndex
    ) {
        ChatStyle chatStyle = null;
        // An unknown style is logged, but the message is still added with a null style.
        if (ChatStyles.ContainsKey(style)) {
            chatStyle = ChatStyles[style];
        }
        else {
            Debug.LogErrorFormat("Invalid Style {0}", style);
        }
        ChatMessage chatMessage = new ChatMessage(user, text, chatStyle);
        AddMessage(chatMessage, itemRendererIndex);
    }

    public void AddMessage(
        int position,
        string user,
        string text,
        string style,
        int itemRendererIndex
    ) {
        ChatStyle chatStyle = null;
        if (ChatStyles.ContainsKey(style)) {
            chatStyle = ChatStyles[style];
        }
        else {
            Debug.LogErrorFormat("Invalid Style {0}", style);
        }
        ChatMessage chatMessage = new ChatMessage(position, user, text, chatStyle);
        AddMessage(chatMessage, itemRendererIndex);
    }

    public void AddMessage(string text, string style) {
        AddMessage(null, text, style, 0);
    }

    public void AddMessage(string text) {
        AddMessage(null, text, "", 0);
    }

    public void AddUserMessage(string user, string text) {
        AddMessage(user, text, "", 0);
    }

    public void AddUserMessage(string user, string text, string style) {
        AddMessage(user, text, style, 0);
    }

    public void AddUserMessage(int position, string user, string text, string style) {
        AddMessage(position, user, text, style, 0);
    }

    private void LateUpdate() {
        if (m_messageAdded && m_scrollPosition > scrollBarZero) {
            RectTransform rt = chatList.ItemContainer.GetComponent<RectTransform>();
            if (rt != null) {
                // Layout is forced so sizeDelta includes the new item. For example, with a height
                // of 400 before and 460 after and a saved offset of 300, the offset becomes 300 -
                // 60 = 240.
                Canvas.ForceUpdateCanvases();
                float delta = rt.sizeDelta.y - m_oldRectSizeDelta;
                float corrected = m_newYoffset - delta;
                m_correctedYoffset = corrected;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, m_correctedYoffset);
            }
        }

        // The flag is cleared every frame, so a recorded add is corrected once at most.
        if (m_messageAdded) {
            m_messageAdded = false;
        }
    }

    public void HandleClickScrollToBottom() {
        PlaySound("Sound/Common/ClickSound2");
        ScrollToBottom();
    }

    private void ScrollToBottom() {
        chatScrollBar.value = 0;
        m_scrollPosition = 0;

        // Clearing the flag here cancels any correction that LateUpdate has not yet applied.
        if (m_messageAdded) {
            m_messageAdded = false;
        }
    }
}
