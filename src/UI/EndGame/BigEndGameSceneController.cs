/*
 * Adds keyboard conveniences to the end-game screen. Each frame, after the base timers run, it
 * puts focus in the chat input unless a captcha, report or add-friend popup is present under
 * SafeZone. Ctrl+Shift+T and Ctrl+Shift+B scroll the chat to the top or bottom.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace UI.EndGame
{
    public class BigEndGameSceneController : BaseEndGameSceneController
    {
        /// <summary>
        /// Base is called first so both countdowns keep running before focus is adjusted.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            SetFocusToChatBox();
        }

        private void SetFocusToChatBox()
        {
            // Focus is taken only when no text-entry popup is present and the input is active,
            // interactable and not already focused. Without these checks, typing into a popup
            // would be pulled back into chat.
            if (    !IsTextEditablePopupsOpen() 
                    && chatController != null
                    && chatController.chatInput != null 
                    && !chatController.chatInput.isFocused
                    && chatController.chatInput.isActiveAndEnabled
                    && chatController.chatInput.IsInteractable())
            {
                EventSystem.current.SetSelectedGameObject(chatController.chatInput.gameObject);
                chatController.chatInput.ActivateInputField();
                // Places the caret at the end of the input so existing text is not replaced.
                chatController.chatInput.MoveToEndOfLine(false, false);
            }
        }
        void OnGUI()
        {
            Event e = Event.current;
            // Only key-down events with both Shift and Control held act here. T scrolls up and B
            // scrolls down, and only while the chat object is active.
            if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.T)
            {
                if (chatController.gameObject.activeInHierarchy && chatController.gameObject.activeSelf)
                    StartCoroutine(ScrollChatToTop());
            }
            else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.B)
            {
                if (chatController.gameObject.activeInHierarchy && chatController.gameObject.activeSelf)
                    StartCoroutine(ScrollChatToBottom());
            }

        }
        /// <summary>
        /// Searches the children of SafeZone, where popups are created, for any of the three popup
        /// types. Unity's default lookup finds only active objects.
        /// </summary>
        private bool IsTextEditablePopupsOpen()
        {
            bool result = false;

            if (SafeZone.gameObject.GetComponentInChildren<CaptchaPopupController>() != null)
            {
                result = true;
            }
            else if (SafeZone.gameObject.GetComponentInChildren<ReportPlayerController>() != null)
            {
                result = true;
            }
            else if (SafeZone.gameObject.GetComponentInChildren<AddFriendPopupController>() != null)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// A scrollbar value of 0 is the bottom and 1 is the top. Both scroll methods wait for the
        /// given delay, which defaults to zero, before setting the value.
        /// </summary>
        private System.Collections.IEnumerator ScrollChatToBottom(float delay = 0.0F)
        {
            yield return new WaitForSeconds(delay);
            chatController.chatScrollBar.value = 0F;
        }

        private System.Collections.IEnumerator ScrollChatToTop(float delay = 0.0F)
        {
            yield return new WaitForSeconds(delay);
            chatController.chatScrollBar.value = 1F;
        }
    }
}
