/*
 * Displays one player in the graveyard target list: position, death day and phase, name with a
 * role label, and an icon for each set player tag. If a panel prefab was assigned before Start,
 * Start builds an action panel for the target and forwards its target events. UpdateItem then
 * refreshes that panel and enables the row's button only while the panel has an enabled button.
 * Selecting the row shows the panel and refreshes the row, and setting new data refreshes it as
 * well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class GraveyardTargetMenuItemController : ListItem<Target>
{
    [Header("Interaction")]
    public Button ActivationButton;
    public Image MainPanelImage;
    public Image SelectedImage;

    [Header("List Item Info")]
    public TextMeshProUGUI PositionLabel;
    public TextMeshProUGUI DeathDateNumLabel;
    public TextMeshProUGUI PlayerNameLabel;
    public GameObject DayIcon;
    public GameObject NightIcon;

    public GameObject TagIconsPanel;
    public PlayerTagIconDictionary TagIcons;

    [Header("ActionPanelController")]
    public GameObject ActionPanelContainer;
    public GraveyardActionPanelController ActionPanelPrefab;

    [HideInInspector]
    public BaseActionPanelController ActionPanel;

    private Target targetInfo_;

    public void Start()
    {
        // Without a prefab, ActionPanel stays null and UpdateItem skips every panel step.
        if (ActionPanelPrefab != null) {
            ActionPanel = Instantiate(ActionPanelPrefab);
            ActionPanel.SetTarget(targetInfo_);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            ActionPanel.GetComponent<RectTransform>().SetParent(ActionPanelContainer.transform, false);
            // Adds the delegate that OnTargetEvent holds at this moment. Delegates combine by
            // value, so handlers added to OnTargetEvent later are not forwarded.
            ActionPanel.OnTargetEvent += OnTargetEvent;
            ActionPanel.gameObject.SetActive(true);
        }
        ActivationButton.onClick.AddListener(delegate ()
        {
            PlaySound("Sound/Common/ClickSound");
            RaiseOnItemActivated();
        });
    }

    public void UpdateItem(bool isADisguisedDisguiser = false)
    {
        // Positions are zero-based in the data and shown one-based: position 0 displays as 1.
        PositionLabel.SetText((targetInfo_.Player.Position + 1).ToString());
        DeathDateNumLabel.SetText(targetInfo_.Player.DeathDate.ToString());
        DayIcon.SetActive(targetInfo_.Player.DeathPhase == GameState.Phase.Day);
        NightIcon.SetActive(targetInfo_.Player.DeathPhase == GameState.Phase.Night);
        string playerName = targetInfo_.Player.Name;
        string roleName = String.Empty;
        Color nameColor = Color.white;
        Color roleColor = Color.white;
        // Without a current role the label stays empty. A cleaned player shows the Cleaned role
        // even if also stoned, and a stoned player shows the Stoned role. Only when neither
        // applies does the real role appear, wrapped in parentheses.
        if (targetInfo_.Player.CurrentRole != null) {
            if (targetInfo_.Player.IsCleaned) {
                Role cleanedRole = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[Role.ID.Cleaned];
                roleName = String.Format("({0})", cleanedRole.Name); ;
                roleColor = cleanedRole.Color;
            }
            else if (targetInfo_.Player.IsStoned) {
                Role stonedRole = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[Role.ID.Stoned];
                roleName = String.Format("({0})", stonedRole.Name);
                roleColor = stonedRole.Color;
            }
            else {
                roleName = String.Format("({0})", targetInfo_.Player.CurrentRole.Name);
                roleColor = targetInfo_.Player.CurrentRole.Color;
            }
        }
        else {
            roleName = String.Empty;
        }
        // Builds TextMeshPro rich text with the name always white. A red role gives
        // <color=#FFFFFF>name</color> <color=#FF0000>(role)</color>.
        string playerInfo = String.Format("<color=#{0}>{1}</color> <color=#{2}>{3}</color>", ColorUtility.ToHtmlStringRGB(nameColor), playerName, ColorUtility.ToHtmlStringRGB(roleColor), roleName);
        PlayerNameLabel.SetText(playerInfo);

        if (ActionPanel != null) {
            // A failing panel update is logged and swallowed, so the button state and tag icons
            // below are still refreshed.
            try {
                ActionPanel.UpdatePanel();
            }
            catch (Exception e) {
                Debug.LogErrorFormat("Exception occurred while updating Graveyard action panel. Exception: {0}", e.Message);
            }
            // The row can be activated only while at least one of the panel's button states is
            // true.
            ActivationButton.interactable = ActionPanel.ButtonStates.ContainsValue(true);
        }

        bool isPlayerQueued = false;
        // Each tag icon mirrors its tag, and the panel holding the icons is shown only when at
        // least one tag is set.
        foreach (KeyValuePair<PlayerTag, GameObject> pair in TagIcons) {
            bool isTagSet = targetInfo_.Player.Tags.IsSet(pair.Key);
            pair.Value.SetActive(isTagSet);
            if (isTagSet) {
                isPlayerQueued = true;
            }
        }

        TagIconsPanel.SetActive(isPlayerQueued);
    }

    protected override void OnSelectedStateChanged()
    {
        // The action panel is visible only while the row is selected, and selecting re-reads the
        // target so the row is current.
        ActionPanelContainer.SetActive(Selected);
        SelectedImage.enabled = Selected;
        if (Selected)
        {
            UpdateItem(false);
        }
    }

    protected override void OnDataSet(Target targetInfo)
    {
        targetInfo_ = targetInfo;
        UpdateItem(false);
    }
    /// <summary>
    /// Starts as an empty handler, so it can be invoked or combined before anyone subscribes.
    /// </summary>
    [HideInInspector]
    public Action<TargetEvent> OnTargetEvent = (TargetEvent a) => {};
}
