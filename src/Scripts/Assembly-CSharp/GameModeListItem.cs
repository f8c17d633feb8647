/*
 * Shows a GameMode's label in a list row and, when a button is assigned, plays a click sound and
 * then raises the item-activated notification on each press.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameModeListItem : ListItem<GameMode>
{
    public TextMeshProUGUI gameModeName;

    public Button button;

    public TintController Tinter;

    private void Start()
    {
        if (button != null)
        {
            button.onClick.AddListener(delegate
            {
                PlaySound("Sound/Common/ClickSound");
                RaiseOnItemActivated();
            });
        }
    }

    protected override void OnDataSet(GameMode data)
    {
        gameModeName.SetText(data.Label);
    }
}
