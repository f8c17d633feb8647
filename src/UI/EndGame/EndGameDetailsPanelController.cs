/*
 * Switches the lobby details area between the end-game stats tab and the players tab. It resets to
 * stats whenever it is enabled, responds to the two tab toggles, and lets the scene controller
 * force the players tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.EndGame
{
    public class EndGameDetailsPanelController : UIController
    {
        public GameObject playersPanel;
        public GameObject endGameStatsPanel;
        public Toggle resultsToggle;
        public Toggle playersListToggle;

        private System.Collections.IEnumerator Start()
        {
            yield return new WaitForServiceInitialization();
        }
        /// <summary>
        /// Every time the panel is enabled it reopens on the stats tab. SetPlayerListActive
        /// overrides this right after, when the lobby view is entered.
        /// </summary>
        private void OnEnable()
        {
            playersPanel.SetActive(false);
            endGameStatsPanel.SetActive(true);
        }
        /// <summary>
        /// Only the toggle that turns on acts, playing the click sound and swapping panels. The
        /// matching off event from the other toggle does nothing.
        /// </summary>
        public void OnToggleResultsValueChanged(bool value)
        {
            if (value)
            {
                PlaySound("Sound/Common/ClickSound");
                endGameStatsPanel.SetActive(value);
                playersPanel.SetActive(!value);
            }
        }
        public void OnTogglePlayersListValueChanged(bool value)
        {
            if (value)
            {
                PlaySound("Sound/Common/ClickSound");
                playersPanel.SetActive(value);
                endGameStatsPanel.SetActive(!value);
            }
        }
        /// <summary>
        /// Switches to the players tab directly, without a sound and without changing either
        /// toggle's state.
        /// </summary>
        public void SetPlayerListActive()
        {
            playersPanel.SetActive(true);
            endGameStatsPanel.SetActive(false);
        }

    }
}
