/*
 * A target-menu row for a Target that shows death info and hosts an action panel. On Start it
 * instantiates the action panel and an optional inline panel, places them in their containers,
 * gives them the row's target and relays their target events through OnTargetEvent. Setting data
 * stores the target and refreshes the row. Selecting the row shows the action panel container and
 * selection image, underlines the name on mobile platforms, and refreshes again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class BaseTargetMenuItemController : ListItem<Target>
{
    [Header("Interaction")]
    public Button ActivationButton;
    public GameObject CounterPanel;
    public TMPro.TextMeshProUGUI CounterLabel;
    public Image MainPanelImage;
    public Image SelectedImage;
    public SpriteAtlas RoleIconAtlas;

    [Header("List Item Info")]
    public TMPro.TextMeshProUGUI PlayerNameLabel;
    public TMPro.TextMeshProUGUI PositionLabel;
    public GameObject DeathDatePanel;
    public TMPro.TextMeshProUGUI DeathDateNumLabel;
    public GameObject DayIcon;
    public GameObject NightIcon;
    public GameObject TagIconsPanel;
    public PlayerTagIconDictionary TagIcons;

    [Header("ActionPanelController")]
    public GameObject ActionPanelContainer;
    public ActionPanelController ActionPanelPrefab;
    [HideInInspector]
    public ActionPanelController ActionPanel;

    [Header("InlineActionPanelController - Big Screen Only")]
    public GameObject InlineActionPanelContainer;
    public ActionPanelController InlineActionPanelPrefab;

    [HideInInspector]
    public ActionPanelController InlineActionPanel;

    /// <summary>
    /// Set by OnDataSet; Start passes whatever it holds at that moment to both panels.
    /// </summary>
    protected Target targetInfo_;

    public void Start()
    {
        // setup the action panel
        if (ActionPanelPrefab != null)
        {
            ActionPanel = GameObject.Instantiate(ActionPanelPrefab);
            ActionPanel.SetTarget(targetInfo_);
            // worldPositionStays false keeps the prefab's local layout under the container.
            ActionPanel.GetComponent<RectTransform>().SetParent(ActionPanelContainer.transform, false);
            // Delegates are immutable, so this copies OnTargetEvent's current invocation list:
            // handlers attached to this row after Start never receive panel events.
            ActionPanel.OnTargetEvent += OnTargetEvent;
            ActionPanel.gameObject.SetActive(true);
        }

        // setup the inline panel if it exists
        if (InlineActionPanelPrefab != null)
        {
            InlineActionPanel = GameObject.Instantiate(InlineActionPanelPrefab);
            InlineActionPanel.SetTarget(targetInfo_);
            InlineActionPanel.GetComponent<RectTransform>().SetParent(InlineActionPanelContainer.transform, false);
            InlineActionPanel.OnTargetEvent += OnTargetEvent;
            InlineActionPanel.gameObject.SetActive(true);
        }

        // attach the onclick
        ActivationButton.onClick.AddListener(() => {
            PlaySound("Sound/Common/ClickSound");
            RaiseOnItemActivated();
        });
    }

    /// <summary>
    /// Reads targetInfo_.Player, so OnDataSet must have run before this is called.
    /// </summary>
    public virtual void UpdateItem(bool isADisguisedDisguiser = false)
    {
        if (targetInfo_.Player.IsAlive)
        {
            DeathDatePanel.SetActive(false);
        }
        else
        {
            DeathDatePanel.SetActive(true);
            DeathDateNumLabel.SetText(targetInfo_.Player.DeathDate.ToString());
            DayIcon.SetActive(targetInfo_.Player.DeathPhase == GameState.Phase.Day);
            NightIcon.SetActive(targetInfo_.Player.DeathPhase == GameState.Phase.Night);
        }
    }

    protected override void OnSelectedStateChanged()
    {
        // The container is visible only while the row is selected, so only the selected row shows
        // its action panel.
        ActionPanelContainer.SetActive(Selected);
        SelectedImage.enabled = Selected;
        if(GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            if(Selected)
            {
                PlayerNameLabel.fontStyle = FontStyles.Underline;
            }
            else
            {
                PlayerNameLabel.fontStyle = FontStyles.Normal;
            }
        }

        if (Selected)
        {
            // Refreshes only on becoming selected, always with the flag false.
            UpdateItem(false);
        }
    }

    protected override void OnDataSet(Target targetInfo)
    {
        targetInfo_ = targetInfo;
        UpdateItem(false);
    }

    [HideInInspector]
    public Action<TargetEvent> OnTargetEvent = (a) => { };
}
