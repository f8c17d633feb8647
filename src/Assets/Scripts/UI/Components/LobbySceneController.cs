/*
 * Shrinks the lobby panel by the on-screen keyboard's height when the keyboard opens, and restores
 * it when the keyboard closes.
 */
#region
using UnityEngine;
#endregion

    public class LobbySceneController : BaseLobbySceneController {
        #region Keyboard Handling 

        public void HandleOnKeyboardOpened(Rect area) {
            LobbyPanel.sizeDelta = new Vector2(0, -area.height);
        }

        public void HandleOnKeyboardClosed() {
            LobbyPanel.sizeDelta = new Vector2(0, 0);
        }

        #endregion
    }
