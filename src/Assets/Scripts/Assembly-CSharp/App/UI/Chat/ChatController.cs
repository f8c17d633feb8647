using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


// Chat window logic.
public class ChatController : UIController
{
	public ChatListController chatList;
    public TMP_InputField chatInput;
    public Scrollbar chatScrollBar;
	public BasicChatListItem[] ListItemRenderers;
	public ChatStyleDictionary ChatStyles;

	private bool  m_messageAdded           = false;
	private float m_scrollPosition         = 0f;
	private float m_oldRectSizeDelta       = 0f;
	private float m_newYoffset             = 0f;
	private float m_correctedYoffset       = 0f;
	/// <summary>
	/// Scrollbar values at or below this count as resting at zero. A message added then keeps the
	/// bar at zero instead of holding the view in place.
	/// </summary>
	private float scrollBarZero			   = 0.01f;

	public Action<string> 	OnChatInput 	= (a) => { };			// Method to pass input to.
	public Action<int, string> 	OnChatWhisper 	= (a, b) => { };		// Method to pass input to.

	// UNITY METHODS

	private void Start()
	{
		chatScrollBar.value = 0.0f;
		chatInput.shouldHideMobileInput = true;
		chatInput.onSubmit.AddListener(HandleOnSubmit);
	}

	public void Clear()
	{
		this.chatList.Clear();
	}

	/// <summary>
	/// Does nothing if chatList is null. An itemRendererIndex outside ListItemRenderers only logs
	/// an error and adds no item.
	/// </summary>
	public void AddMessage(ChatMessage chatMessage, int itemRendererIndex = 0)
	{
		if (this.chatList == null)
			return;

		if (this.ListItemRenderers.Length > 0 && itemRendererIndex >= 0 && itemRendererIndex < this.ListItemRenderers.Length)
		{
			// New item (list item renderer to use)
			var newItem = GameObject.Instantiate(this.ListItemRenderers[itemRendererIndex]);

			// Reset the scroll position if no scroll bar exists, or if it is inactive.
			if (this.chatList.scrollBar != null && !this.chatList.scrollBar.isActiveAndEnabled)
			{
				this.chatScrollBar.value = 0.0f;
				this.m_scrollPosition = 0f;
			}
			else
			{
				// Read before AddListItem, so the position before the new item decides whether the
				// view is held.
				this.m_scrollPosition = this.chatScrollBar.value;
			}

			// The container height before the add. LateUpdate subtracts the growth from the
			// offset.
			var itemContainerRT = this.chatList.ItemContainer.GetComponent<RectTransform>();
			if (itemContainerRT != null)
				m_oldRectSizeDelta = itemContainerRT.sizeDelta.y;

			// Add the new item (this will increase the ItemContainer Height)
			this.chatList.AddListItem(newItem, chatMessage);

			// The correction is only queued when the list is active and scrolled away from zero.
			if (this.chatList.gameObject.activeInHierarchy && this.chatList.gameObject.activeSelf && this.m_scrollPosition > this.scrollBarZero)
			{
				var itemContainerRTAfter = this.chatList.ItemContainer.GetComponent<RectTransform>();
				if (itemContainerRTAfter != null)
				{
					m_newYoffset = itemContainerRTAfter.anchoredPosition.y;
					m_messageAdded = true;
				}
			}

			// Reset scrollbar to zero
			if (this.m_scrollPosition <= this.scrollBarZero)
			{
				this.chatScrollBar.value = 0.0f;
			}
		}
		else
		{
			Debug.LogErrorFormat("Invalid itemRendererIndex ({0}). ItemRenderer count = {1}", itemRendererIndex,
				this.ListItemRenderers.Length);
		}
	}

	public void AddMessage(int position, string user, string text, string style, int itemRendererIndex)
	{
		ChatStyle chatStyle = null;
		if (this.ChatStyles.ContainsKey(style))
		{
			chatStyle = this.ChatStyles[style];
		}
		else
		{
			Debug.LogErrorFormat("Invalid Style {0}", style);
		}
		this.AddMessage(new ChatMessage(position, user, text, chatStyle), itemRendererIndex);
	}

	public void AddMessage(string user, string text, string style, int itemRendererIndex)
	{
		ChatStyle chatStyle = null;
		if (this.ChatStyles.ContainsKey(style))
		{
			chatStyle = this.ChatStyles[style];
		}
		else
		{
			Debug.LogErrorFormat("Invalid Style {0}", style);
		}
		this.AddMessage(new ChatMessage(user, text, chatStyle), itemRendererIndex);
	}

	public void AddMessage(string text, string style)
	{
		this.AddMessage(null, text, style, 0);
	}

	public void AddMessage(string text)
	{
		this.AddMessage(null, text, "", 0);
	}

	public void AddUserMessage(string user, string text)
	{
		this.AddMessage(user, text, "", 0);
	}

	public void AddUserMessage(string user, string text, string style)
	{
		this.AddMessage(user, text, style, 0);
	}

	public void AddUserMessage(int position, string user, string text, string style)
	{
		this.AddMessage(position, user, text, style, 0);
	}

	void LateUpdate()
	{
		// For example, if the container grew from 400 to 440 and the offset after the add was 120,
		// the offset is set to 80. ForceUpdateCanvases has to run before sizeDelta is read, or the
		// height would not yet include the new item.
		if (m_messageAdded && m_scrollPosition > scrollBarZero)
		{
			var itemContainerRT = this.chatList.ItemContainer.GetComponent<RectTransform>();

			// If the List is scrolled down...
			if (itemContainerRT != null)
			{
				// ForceUpdateCanvases so when the UI size is updated it happens now, not next frame.
				Canvas.ForceUpdateCanvases();

				// sizeDelta.y is the vertical size of the item container 
				var difference = itemContainerRT.sizeDelta.y - m_oldRectSizeDelta;

				m_correctedYoffset = m_newYoffset - difference;

				// Move the item container down by the size of the new chat message.
				itemContainerRT.anchoredPosition =
					new Vector2(itemContainerRT.anchoredPosition.x, this.m_correctedYoffset);
			}
		}

		// Cleared every frame, so each addition is corrected at most once.
		m_messageAdded = false;
	}

	/// <summary>
	/// Escape never submits. On desktop, Return or keypad Enter must be held, so losing focus alone
	/// sends nothing. On mobile the key check is skipped.
	/// </summary>
	public void HandleOnSubmit(string text)
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			return;

		if (!Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter) && !GlobalServiceLocator.ApplicationService.IsMobilePlatform)
			return;

		Debug.Log("Submitting chat input.");

		// If there is a valid string sent from the OnSubmit or OnEndEdit listener.
		if (!string.IsNullOrEmpty(text))
		{
			chatInput.text = string.Empty;
			// The text is trimmed before and after the line breaks are removed. For example, "
			// hi\n" is passed on as "hi".
			var cleanText = text.Trim().RemoveNewLines();
			OnChatInput(cleanText.Trim());

			// Stay activated for next usage unless a virtual keyboard is used
			if (!TouchScreenKeyboard.isSupported)
			{
				chatInput.ActivateInputField();
			}
		}
	}

	public void OnValueChanged(string value)
	{
		// Strips pasted line breaks so the input stays on one line. It reads chatInput.text, not
		// value.
		if (this.chatInput.text.Contains("\n") || this.chatInput.text.Contains("\r"))
		{
			string stringWithoutNewLines = this.chatInput.text.RemoveNewLines();
			this.chatInput.text = stringWithoutNewLines;
		}
	}

	public void HandleOnEndEdit(string text)
	{
		// An edit cancelled with Escape is not submitted.
		if (!this.chatInput.wasCanceled)
			this.HandleOnSubmit(text);
	}

	public void SetInput(string inputText)
    {
		// The field is activated before the text is set, and the caret is then moved to the end of
		// the new text.
		this.chatInput.ActivateInputField();
		this.chatInput.text = inputText;
		this.chatInput.MoveToEndOfLine(false, false); 
	}
}
