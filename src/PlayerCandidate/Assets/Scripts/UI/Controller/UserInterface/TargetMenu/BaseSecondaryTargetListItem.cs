/*
 * A selectable list row for a Player that shows the name, a 1-based seat number and, for dead
 * players, the death date with a day or night icon. Selection swaps the button background between
 * SelectedColor and the color it had at Start. A click plays a sound and raises the item-activated
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseSecondaryTargetListItem : ListItem<Player> 
{
    public TMPro.TextMeshProUGUI PlayerPositionLabel;
    public TMPro.TextMeshProUGUI PlayerNameLabel;
    public Button button;
    public Image buttonBackground;
    public Color SelectedColor;
    public GameObject DeathDatePanel;
    public TMPro.TextMeshProUGUI DeathDateNumLabel;
    public GameObject DayIcon;
    public GameObject NightIcon;
    Color defaultColor_;
    private void Start()
    {
        // cache the initial background color.
        defaultColor_ = buttonBackground.color;

        if (button != null)
        {
            button.onClick.AddListener(() =>
            {
                PlaySound("Sound/Common/ClickSound");
                RaiseOnItemActivated();
            });
        }
    }

    protected override void OnSelectedStateChanged()
    {
        if (selected_)
        {
            buttonBackground.color = SelectedColor;
        }
        else
        {
            buttonBackground.color = defaultColor_;
        }
    }

    protected override void OnDataSet(Player data)
    {
        UpdateItem(data);
    }

    protected virtual void UpdateItem(Player data)
    {
        PlayerNameLabel.SetText(data.Name);
        // Position is zero-based, so seat 0 is shown as "1".
        PlayerPositionLabel.SetText((data.Position + 1).ToString());
        
        if (data.IsAlive)
        {
            DeathDatePanel.SetActive(false);
        }
        else
        {
            DeathDatePanel.SetActive(true);
            DeathDateNumLabel.SetText(data.DeathDate.ToString());
            // A death in any phase other than Day or Night leaves both icons off.
            DayIcon.SetActive(data.DeathPhase == GameState.Phase.Day);
            NightIcon.SetActive(data.DeathPhase == GameState.Phase.Night);
        }
    }

}
