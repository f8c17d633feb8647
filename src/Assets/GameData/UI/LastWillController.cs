/*
 * Runs the last-will panel: an input field plus buttons whose visibility follows the ReadOnly,
 * CloseEnabled and SendToChatEnabled flags. Show opens it through the Animator's Next trigger and,
 * on desktop when editable, focuses the input. Close fires the same trigger and reports through
 * OnClosed whether an edited will should be saved. Edits set IsChanged through OnValueChanged,
 * which drives the unsaved label, and Send to Chat splits the text into chat-sized messages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using System;

[Serializable]
public class LastWillController : UIController
{
    /// <summary>
    /// Close calls this with true only when saving was requested and the text changed since Show.
    /// </summary>
    public Action<bool> OnClosed = (a) => { };

    public Button CloseButton;
    public Button CloseWithSaveButton;
    public Button CloseWithoutSaveButton;
    public Button SendToChatButton;
    public TMP_InputField LastWillInput;
    public TextMeshProUGUI PlayerNameLabel;
    public GameObject UnsavedLabelGO;
    
    private Animator animator_;
    private bool isChanged_ = false;
    private bool closeEnabled_ = false;
    private bool sendToChatEnabled_ = false;
    private bool readOnly_ = false;
    private bool isClosed_ = true;

    public string Text
    {
        get
        {
            return LastWillInput.text;
        }

        set
        {
            LastWillInput.text = value;
        }
    }

    /// <summary>
    /// The unsaved label appears only for an editable will that has changes.
    /// </summary>
    public bool IsChanged
    {
        get
        {
            return isChanged_;
        }

        set
        {
            isChanged_ = value;
            if (UnsavedLabelGO != null)
            {
                UnsavedLabelGO.SetActive(!readOnly_ && isChanged_);
            }
        }
    }

    /// <summary>
    /// Read-only mode offers CloseButton, and editable mode offers CloseWithSaveButton. The
    /// ReadOnly setter does not refresh these two, so ReadOnly must be set before CloseEnabled for
    /// them to match.
    /// </summary>
    public bool CloseEnabled
    {
        get
        {
            return closeEnabled_;
        }

        set
        {
            closeEnabled_ = value;
            if (CloseButton != null)
            {
                CloseButton.gameObject.SetActive(closeEnabled_ && readOnly_);
            }
            if (CloseWithSaveButton != null)
            {
                CloseWithSaveButton.gameObject.SetActive(closeEnabled_ && !readOnly_);
            }
        }
    }

    public bool SendToChatEnabled
    {
        get
        {
            return sendToChatEnabled_;
        }

        set
        {
            sendToChatEnabled_ = value;
            if (SendToChatButton != null)
            {
                SendToChatButton.interactable = sendToChatEnabled_;
                SendToChatButton.gameObject.SetActive(sendToChatEnabled_);
            }
        }
    }

    /// <summary>
    /// Locks or unlocks the input, hides the placeholder and the discard button when read-only, and
    /// rechecks the unsaved label.
    /// </summary>
    public bool ReadOnly
    {
        get
        {
            return readOnly_;
        }

        set
        {
            readOnly_ = value;
            LastWillInput.readOnly = readOnly_;
            LastWillInput.interactable = !readOnly_;
            LastWillInput.placeholder.gameObject.SetActive(!readOnly_);
            if (CloseWithoutSaveButton != null)
            {
                CloseWithoutSaveButton.gameObject.SetActive(!readOnly_);
            }
            if (UnsavedLabelGO != null)
            {
                UnsavedLabelGO.SetActive(!readOnly_ && isChanged_);
            }
        }
    }

    public bool IsClosed { get { return isClosed_; } }

    private void Awake()
    {
        // Tells the Animator whether this is a non-mobile layout.
        bool isBigScene = !GlobalServiceLocator.ApplicationService.IsMobilePlatform;
        animator_ = GetComponent<Animator>();
        if (animator_ != null)
        {
            animator_.SetBool("isBigScene", isBigScene);
        }
    }

    public void OnValueChanged(string value)
    {
        IsChanged = true;
    }

    /// <summary>
    /// On desktop, pressing Escape while the editable input has focus closes the panel, saving if
    /// the text changed.
    /// </summary>
    private void LateUpdate()
    {
        var escapeKeyPressed = Input.GetKeyDown(KeyCode.Escape);
        var lastWillInputFocused = EventSystem.current.currentSelectedGameObject == LastWillInput.gameObject;
        if (!isClosed_ && !readOnly_ && !GlobalServiceLocator.ApplicationService.IsMobilePlatform && escapeKeyPressed && lastWillInputFocused)
        {
            Close(isChanged_);
        }
    }

    /// <summary>
    /// Clears the change flag on every open, so only edits made after this call count toward
    /// saving.
    /// </summary>
    public void Show()
    {
        isClosed_ = false;
        IsChanged = false;
        if (animator_)
        {
            animator_.SetTrigger("Next");
        }
        if (!readOnly_ && !GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            StartCoroutine(PositionAndFocusInputCursor());
        }
    }

    /// <summary>
    /// Half a second after Show, selects and activates the field, then waits for the end of the
    /// frame before moving the caret to the end of the text.
    /// </summary>
    private IEnumerator PositionAndFocusInputCursor()
    {
        yield return new WaitForSeconds(0.5f);
        EventSystem.current.SetSelectedGameObject(LastWillInput.gameObject);
        LastWillInput.ActivateInputField();
        LastWillInput.Select();
        yield return new WaitForEndOfFrame();
        LastWillInput.MoveTextEnd(false);
    }

    /// <summary>
    /// saveWill alone is not enough: unchanged text reports false, so listeners save only real
    /// edits.
    /// </summary>
    public void Close(bool saveWill)
    {
        if (saveWill)
        {
            if (isChanged_)
            {
                OnClosed(true);
            }
            else
            {
                OnClosed(false);
            }
        }
        else
        {
            OnClosed(false);
        }
        if (animator_)
        {
            animator_.SetTrigger("Next");
            var info = animator_.GetCurrentAnimatorStateInfo(0);
            var current = info.length;
        }
        // Marking the panel closed stops the Escape check in LateUpdate.
        isClosed_ = true;
    }

    public void HandleClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        Close(true);
    }
    
    public void HandleClickCloseWithoutSave()
    {
        PlaySound("Sound/Common/ClickSound");
        Close(false);
    }

    /// <summary>
    /// Sends the will with line breaks removed, in pieces of at most 140 characters and at most 560
    /// in total: 300 characters go out as 140, 140 and 20. Longer text is cut to 560 and trimmed
    /// first. The button is then disabled until SendToChatEnabled is set again.
    /// </summary>
    public void HandleClickSendToChat()
    {
        if (sendToChatEnabled_)
        {
            PlaySound("Sound/Common/ClickSound");
            string text = LastWillInput.text.Trim().RemoveNewLines().Trim();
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
}
