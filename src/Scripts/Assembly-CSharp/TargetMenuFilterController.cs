/*
 * Tab bar for the target menu that keeps a header label matched to the selected filter tab: all
 * alive, graveyard, faction or targets. Header texts are localized once in Start, and each toggle
 * then sets its own header. The faction tab can be shown or hidden and given an icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TargetMenuFilterController : UIController
{
    public GameObject AllTab;
    public GameObject GraveyardTab;
    public GameObject FactionTab;
    public GameObject TargetTab;
    public Toggle AllToggle;
    public Toggle GraveyardToggle;
    public Toggle FactionToggle;
    public Toggle TargetToggle;
    public Image FactionIcon;
    public TextMeshProUGUI HeaderText;

    private string allHeaderText;
    private string graveyardHeaderText;
    private string factionHeaderText;
    private string targetHeaderText;

    void Start()
    {
        allHeaderText = l10n("GUI_ALL_ALIVE_LIST");
        graveyardHeaderText = l10n("GUI_GRAVEYARD_LIST");
        factionHeaderText = l10n("GUI_FACTION_LIST");
        targetHeaderText = l10n("GUI_TARGET_LIST");

        // Each listener acts only when its toggle turns on, so a toggle turning off does not
        // overwrite the header set by the newly chosen tab.
        AllToggle.onValueChanged.AddListener( delegate(bool isOn)
        {
            if (isOn) SetHeaderText(allHeaderText);
        });

        GraveyardToggle.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn) SetHeaderText(graveyardHeaderText);

        });

        FactionToggle.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn) SetHeaderText(factionHeaderText);
        });

        TargetToggle.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn) SetHeaderText(targetHeaderText);
        });

        // Starts on the all-alive header whichever toggle is on.
        SetHeaderText(allHeaderText);
    }

    void SetHeaderText(string headerText)
    {

        HeaderText.SetText(headerText);
    }

    public void SetFactionTabEnabled(bool isEnabled)
    {

        FactionTab.SetActive(isEnabled);
    }

    public void SetFactionIcon(Sprite sprite)
    {

        FactionIcon.sprite = sprite;
    }
}
