/*
 * Plays the common click sound whenever this UI element is clicked.
 */
using UnityEngine.EventSystems;

public class PlayClickSoundOnPointerClick : UIController, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData pointerEventData)
    {
        PlaySound("Sound/Common/ClickSound");
    }
}
