/*
 * Drives the role reveal screen. It shows the chosen role's name, description and icon, and
 * forwards role, lot and consumed-scroll data to a WaterWheelController that spins to the result.
 * It also fills a lot list panel and a fixed set of scroll slots. SetRoleLotInfo stores the
 * role-to-lot map that AddScroll reads later, so it has to run before any AddScroll. Show
 * activates the screen with a random localized tip, and a toggle swaps between the simple and
 * detail components.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RoleRevealController : UIController {

    public WaterWheelController WaterWheelController;
    public TextMeshProUGUI RoleName;
    public TextMeshProUGUI RoleDescription;
    public TextMeshProUGUI TipLabel;
    public TimedBehavior Timer;
    public SpriteAtlas RoleIconAtlas;
    public Drawer RoleInfoListPanel;
    public RoleLotPanelController roleLotListController;
    public Image[] RoleImages;

    public ImageLoader[] ScrollImage;
    public TextMeshProUGUI[] ScrollNameLabel;
    public TextMeshProUGUI[] ScrollYourLotsLabel;
    public TextMeshProUGUI[] ScrollTotalLotsLabel;
    public GameObject[] ScrollContainers;
    public GameObject NoEquippedScrollsLabel;
    public GameObject[] SimpleViewComponents;
    public GameObject[] DetailViewComponents;

    /// <summary>
    /// Index of the next free scroll slot. It only grows, so slots fill from zero in call order.
    /// </summary>
    private int scrollCount;
    private List<CustomizationScrollData> scrolls = new List<CustomizationScrollData>();
    private Dictionary<Role, RoleLotInfo> roleLotInfo_;

    public void SetRole(Role role)
    {
        RoleName.SetText(role.Name);

        RoleDescription.SetText(l10n("GUI_ROLE_SELECTED_DESC_" + role.Id));
        WaterWheelController.SetSelectedRole(role);
    }

    public void SetRoleLotInfo(Dictionary<Role, RoleLotInfo> roleLotInfo)
    {
        roleLotInfo_ = roleLotInfo;
        WaterWheelController.SetRoleLotInfo(roleLotInfo);

        // Each dictionary pair becomes one lot list entry, in the dictionary's enumeration order.
        List<RoleLotEntry> roleLotEntries = new List<RoleLotEntry>();
        foreach(KeyValuePair<Role, RoleLotInfo> lotInfo in roleLotInfo)
        {
            RoleLotEntry roleLotEntry = new RoleLotEntry(lotInfo.Key, lotInfo.Value);
            roleLotEntries.Add(roleLotEntry);
        }

        roleLotListController.ShowRoleLots(roleLotEntries);
    }

    public void SetSelectedRole(Role role)
    {

        RoleName.SetText(role.Name);
        RoleName.color = role.Color;

        RoleDescription.SetText(l10n("GUI_ROLE_SELECTED_DESC_" + role.Id));

        // The role's "main" icon name is looked up in the atlas, and that one sprite goes to every
        // image in RoleImages.
        Sprite roleIcon = RoleIconAtlas.GetSprite(role.Icons["main"]);

        foreach(Image roleImage in RoleImages)
        {
            roleImage.sprite = roleIcon;
        }

        WaterWheelController.SetSelectedRole(role);
    }

    public void AddScroll(CustomizationScrollData scrollData)
    {
        // Once every ScrollImage slot is used, further scrolls are dropped without error and are
        // not added to scrolls.
        if(scrollCount < ScrollImage.Length)
        {
            scrolls.Add(scrollData);
            ScrollContainers[scrollCount].SetActive(true);
            ScrollNameLabel[scrollCount].SetText(scrollData.Name);

            ScrollImage[scrollCount].gameObject.SetActive(true);
            ScrollImage[scrollCount].Load(scrollData.TileFile);

            // Finds the lot info whose role id matches the scroll's Role. If none matches, that
            // slot's lot labels keep their earlier text.
            foreach (KeyValuePair<Role, RoleLotInfo> a in roleLotInfo_)
            {
                if (a.Key.Id == scrollData.Role)
                {
                    ScrollYourLotsLabel[scrollCount].SetText(a.Value.Lots.ToString());
                    ScrollTotalLotsLabel[scrollCount].SetText(a.Value.TotalLots.ToString());
                    break;
                }
            }

            scrollCount++;
        }
    }

    public void EnableNoEquippedScrollsLabel(bool enable)
    {
        NoEquippedScrollsLabel.SetActive(enable);
    }
    public void SetConsumedScroll(CustomizationScrollData scrollData)
    {

        WaterWheelController.SetScrollConsumed(scrollData);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        TipLabel.SetText(GetRandomTip());
    }

    public void SpinRoleWheel()
    {

        WaterWheelController.Spin();
    }

    public void Hide()
    {

        WaterWheelController.Hide();
    }

    public void HandleOnDetailViewToggle(bool isOn)
    {

        // Simple and detail components are set opposite to each other, so only one view shows at a
        // time.
        foreach (GameObject gameObject in SimpleViewComponents)
        {
            gameObject.SetActive(!isOn);
        }

        foreach (GameObject gameObject in DetailViewComponents) {
            gameObject.SetActive(isOn);
        }
    }

    public void HandleMoreInfoToggle()
    {

        RoleInfoListPanel.Toggle();
    }

    private string GetRandomTip()
    {
        int numTips = 0;

        // Counts GUI_TIP0, GUI_TIP1 and so on up to the first missing key. With GUI_TIP0 to
        // GUI_TIP4 present, numTips is 5.
        int i = 0;
        while (true)
        {
            String tipKey = String.Format("GUI_TIP{0}", i);
            if (GlobalServiceLocator.LocalizationService.StringExists(tipKey))
            {
                numTips++;
                i++;
            }
            else
            {
                break;
            }
        }

        // Seeds with the current second (0 to 59). The integer Range excludes its upper bound, so
        // the example picks an index from 0 to 4.
        Random.InitState(DateTime.Now.Second);
        int newTipIndex = Random.Range(0, numTips);

        // When no tip key exists, the tip label gets an empty string.
        if (numTips <= 0)
        {
            return string.Empty;
        }

        return l10n(String.Format("GUI_TIP{0}", newTipIndex));
    }
}
