// What the home scene file holds beyond what the Unity stand-in fills: the scene starts on the Home
// view, and each view shows its panels (BaseHomeSceneController.ViewStates): a panel the home
// controller names in a field, or a view's own controller that the scene holds beside it. The home
// view's live tiles show the "Home" tiles; the name change popup waits hidden. In every scene, a
// settings panel's toggles and sliders set the property of their name (MusicEnabledToggle -> MusicEnabled)
// and each of its dropdowns sits in the object shown and hidden for it (queueLanguageGO...); the desktop
// anti-aliasing slider steps from off to 8x (0 to 3); a burger menu's button opens and closes its
// settings panel and fills the panel's dropdowns; live tiles' page pips are one toggle group.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using View = BaseHomeSceneController.View;

static class HomeSceneData
{
    const int AntiAliasSteps = 3;
    static readonly Dictionary<View, string> Views = new Dictionary<View, string>
    {
        { View.Home, "LiveTilesController" },
        { View.GameModeSelect, "GameModeController" },
        { View.Cauldron, "CauldronController" },
        { View.Party, "PartyViewController" },
        { View.Shop, "ShopController" },
        { View.Customization, "CustomizationMenuListController" },
        { View.Achievements, "AchievementsViewController" },
        { View.Statistics, "RankedProfileController" },
    };

    public static void Complete(Component c)
    {
        if (c is BaseSettingsController settings)
        {
            WireSettings(settings);
            settings.queueLanguageDropdown.transform.SetParent(settings.queueLanguageGO.transform, false);
            settings.UILanguageDropdown.transform.SetParent(settings.UILanguageGO.transform, false);
            settings.tutorialBehaviorDropdown.transform.SetParent(settings.tutorialGO.transform, false);
        }
        if (c is BigSettingsController big)
        {
            big.AntiAliasSlider.maxValue = AntiAliasSteps;
            big.AntiAliasSlider.wholeNumbers = true;
        }
        if (c is BaseBurgerMenuController burger)
        {
            var button = new GameObject("BurgerButton");
            button.transform.SetParent(burger.transform, false);
            Button.ButtonClickedEvent click = button.AddComponent<Button>().onClick;
            click.AddListener(burger.RequestToggleBurgerMenu);
            click.AddListener(() => burger.SettingsPanel.InitializeDropdowns());
        }
        if (c is LiveTilesController live && live.PipContainer.GetComponent<ToggleGroup>() == null) live.PipContainer.gameObject.AddComponent<ToggleGroup>();
        // The AFK timer display is a part of the AFK warning: it shows and hides with it.
        if (c is AFKDetectorController afk) afk.TimerDisplay.transform.SetParent(afk.AFKDisplayDialog.transform, false);
        if (!(c is BaseHomeSceneController home)) return;
        home.StartingView = View.Home;
        home.nameChangePopup.gameObject.SetActive(false);
        foreach (var view in Views)
        {
            var field = typeof(BaseHomeSceneController).GetField(view.Value);
            GameObject panel = field != null ? ((Component)field.GetValue(home)).gameObject : new GameObject(view.Value);
            panel.SetActive(false);
            if (field == null)
            {
                panel.transform.SetParent(home.transform, false);
                Component controller = panel.AddComponent(Type.GetType(view.Value + ", Game"));
                if (controller is LiveTilesController tiles) tiles.LiveTileDefinitionId = "Home";
            }
            home.ViewStates[view.Key] = new BaseHomeSceneController.ViewControllerState { Views = new List<GameObject> { panel } };
        }
    }

    static void WireSettings(BaseSettingsController settings)
    {
        foreach (FieldInfo f in settings.GetType().GetFields())
        {
            PropertyInfo p = settings.GetType().GetProperty(f.Name.Replace("Toggle", "").Replace("Slider", ""));
            if (p == null || !p.CanWrite) continue;
            if (f.GetValue(settings) is Toggle toggle && p.PropertyType == typeof(bool))
                toggle.onValueChanged.AddListener(v => p.SetValue(settings, v));
            else if (f.GetValue(settings) is Slider slider && p.PropertyType == typeof(float))
                slider.onValueChanged.AddListener(v => p.SetValue(settings, v));
        }
    }
}
