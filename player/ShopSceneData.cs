// What the home scene file holds for its shop, customization, cauldron, achievements and profile views
// beyond what the Unity stand-in fills: the shop's default category (a common grid of items); each
// purchase popup's buttons, one per currency; the customization menu's buttons, one per slot, wired to
// the menu and its selection popup, and a button opening the scroll popup (a prefab); the cauldron pointing at
// the scene's home and popups; the ranked profile's tabs (by permission level, one on at a time); the achievements'
// genre items with their role lists, the labels the item prefabs hold and the icons' atlas; the
// customization profile popup, a hidden panel of the home, with the account's currencies and its tabs
// (one shown at a time): the home's referral panel, scrolls, taunts, tickets and account items. The
// customization menu's selection popup is a prefab too: a closed one is opened anew.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

static class ShopSceneData
{
    public static void Complete(Component c)
    {
        switch (c)
        {
            case BaseHomeSceneController home when home.transform.parent == null:
                home.profilePopupPrefab = Panel<CustomizationProfilePopupController>(home.SafeZone, "ProfilePopup");
                AddProfileTabs(home.profilePopupPrefab, home.friendReferralProfileController);
                break;
            case CauldronViewController cauldron when cauldron.homeSceneController != null:
                Object.DestroyImmediate(cauldron.popupsController.gameObject);
                cauldron.popupsController = cauldron.homeSceneController.PopupController;
                break;
            case CustomizationSelectionPopupController selection:
                selection.headerText = Child<TextMeshProUGUI>(selection.transform, "headerText");
                break;
            case ShopController shop:
                shop.DefaultCategoryController = Resources.Load<GameObject>("ShopCategory").AddComponent<ShopCommonCategoryController>();
                break;
            case PurchaseProductController purchase:
                foreach (CurrencyType currency in Enum.GetValues(typeof(CurrencyType)))
                    purchase.PurchaseButtons[currency] = Child<ShopPurchaseButtonController>((purchase.ButtonsPanel ?? purchase.gameObject).transform, currency + "Button", typeof(Button));
                break;
            case CustomizationMenuListController menu:
                AddMenuButtons(menu);
                break;
            case AchievementsGenreListItem genre:
                genre.gameObject.AddComponent<AchievementsRoleListController>();
                Label(genre.genreButton, "genreName");
                break;
            case AchievementsRoleListController roles:
                Label(roles.roleButtonTemplate, "roleName");
                break;
            case RankedProfileController ranked:
                ranked.tabToggles = new[] { "Classic", "Coven" }.Select(tab => Child<Toggle>(ranked.transform, tab + "Tab")).ToArray();
                var tabs = ranked.gameObject.AddComponent<ToggleGroup>();
                foreach (Toggle tab in ranked.tabToggles)
                {
                    tab.isOn = false;
                    tab.group = tabs;
                }
                break;
            case CustomizationSelectionListItem cell:
                cell.scrollButtonSprites = cell.otherButtonSprites = new Sprite[4];
                break;
            case AchievementsContentItem item:
                item.imageAtlas = new SpriteAtlas();
                break;
        }
    }

    static void AddMenuButtons(CustomizationMenuListController menu)
    {
        Object.DestroyImmediate(menu.selectionPopupInstance.gameObject);
        var selection = Resources.Load<GameObject>("SelectionPopup").AddComponent<CustomizationSelectionPopupController>();
        menu.onSelect.AddListener(type =>
        {
            if (menu.selectionPopupInstance == null)
            {
                menu.selectionPopupInstance = Object.Instantiate(selection, menu.transform);
                menu.selectionPopupInstance.OnSelectCustomizationItem += menu.OnCustomizationItemSelected;
            }
            menu.selectionPopupInstance.ShowPopup(type);
        });
        foreach (Customization.CustomizationType type in Enum.GetValues(typeof(Customization.CustomizationType)))
        {
            var button = Panel<CustomizationMenuButtonController>(menu.transform, type + "Button", typeof(Button), typeof(Image));
            button.type = type;
            button.gameObject.SetActive(true);
            button.GetComponent<Button>().onClick.AddListener(() => menu.HandleButtonClick(button));
            menu.menuButtons.Add(button);
        }
        var scrolls = Resources.Load<GameObject>("ScrollPopup").AddComponent<CustomizationScrollPopupController>();
        Child<Button>(menu.transform, "ScrollsButton").onClick.AddListener(() => Object.Instantiate(scrolls, menu.transform).ShowPopup());
    }

    static void AddProfileTabs(CustomizationProfilePopupController popup, FriendReferralProfileController referrals)
    {
        Child<CustomizationProfileCurrencyPanelController>(popup.transform, "CurrencyPanel");
        referrals.gameObject.SetActive(false);
        referrals.transform.SetParent(popup.transform, false);
        var views = new List<GameObject> { referrals.gameObject };
        foreach (UserItemType type in new[] { UserItemType.Scroll, UserItemType.Taunt, UserItemType.Ticket })
        {
            var list = Panel<CustomizationProfileShopItemListController>(popup.transform, type + "List");
            list.itemType = type;
            views.Add(list.gameObject);
        }
        views.Add(Panel<CustomizationAccountListController>(popup.transform, "AccountList").gameObject);
        TabViewController tabs = popup.RAFScrollsTauntsTabViewController;
        var group = tabs.gameObject.AddComponent<ToggleGroup>();
        string[] names = { "Referrals", "Scrolls", "Taunts", "Tickets", "Account" };
        tabs.Tabs = views.Select((view, i) =>
        {
            Toggle tab = Child<Toggle>(tabs.transform, names[i] + "Tab");
            tab.group = group;
            tab.onValueChanged.AddListener(view.SetActive);
            return tab.gameObject;
        }).ToArray();
        tabs.Tabs[0].GetComponent<Toggle>().isOn = true;
    }

    /// A child object holding the component (and the others given), active.
    static T Child<T>(Transform parent, string name, params Type[] others) where T : Component
    {
        T component = Panel<T>(parent, name, others);
        component.gameObject.SetActive(true);
        return component;
    }

    /// A hidden child object holding the component (and the others given): it starts once shown.
    static T Panel<T>(Transform parent, string name, params Type[] others) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        foreach (Type type in others) go.AddComponent(type);
        return go.AddComponent<T>();
    }

    /// The label a prefab holds that the stand-in, past its depth, left out.
    static void Label(Component owner, string field)
    {
        var info = owner.GetType().GetField(field);
        if (info.GetValue(owner) == null) info.SetValue(owner, Child<TextMeshProUGUI>(owner.transform, field));
    }
}
