// What the game scene file holds beyond what the Unity stand-in fills: the panels that start hidden,
// the target list's filter tabs wired to its filters, the notepad's controller, the chat listeners
// beside the chat box, the players' name colour, the sprite atlases, the scrim's image, the name
// plates' sorting group, the single target menu's button, the second target menus' drawer, the
// forger's animator, the pirate menus' options, the jailor's note reasons, the input wiring of wills
// and notes, the who-died panel's animator and killer icons, the desktop target list's items and
// action panels (with their configs), the death note prefabs by kind and the aux ability menus by
// their GameRules.xml names (those switched on to show start switched off), the Hypnotist's choices
// (night messages by string table id: doused, gasoline washed off, cured of poison, poisoned); and a
// dialog's title in a title bar of its own (a dialog without a title hides the bar, not itself).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.U2D;
using UnityEngine.UI;

static class GameSceneData
{
    const int KillerIcons = 4, JailorReasons = 4;
    static readonly int[] HypnotistChoices = { 12, 92, 130, 132 };

    static readonly Dictionary<string, Type> AuxMenus = new Dictionary<string, Type>
    {
        { "SecondaryTarget", typeof(SecondaryTargetController) },
        { "Necromancer", typeof(NecromancerAbilityMenuController) },
        { "CovenLeader", typeof(CovenLeaderAbilityMenuController) },
        { "Transporter", typeof(SecondaryTargetController) },
        { "Forger", typeof(ForgerAbilityController) },
        { "Hypnotist", typeof(HypnotistAuxAbilityMenuController) },
        { "PotionMaster", typeof(PotionMasterAbilityMenuController) },
    };

    public static void Complete(Component c)
    {
        if (c is BaseGameSceneUIController game) CompleteGame(game);
        if (c is ActionPanelController panel && panel.RoleIconSpriteAtlas == null) panel.RoleIconSpriteAtlas = new SpriteAtlas();
        if (c is BaseActionPanelController && c.GetComponent<ActionWiring>() == null) c.gameObject.AddComponent<ActionWiring>();
        if (c is BaseTargetMenuItemController item && item.RoleIconAtlas == null)
        {
            item.RoleIconAtlas = new SpriteAtlas();
            item.ActionPanelContainer.SetActive(false);
        }
        if (c is SecondaryTargetController) c.gameObject.AddComponent<Drawer>();
        if (c is ForgerAbilityController forger)
        {
            forger.gameObject.AddComponent<Animator>();
            forger.ForgedWillInput.onValueChanged.AddListener(forger.OnValueChanged);
        }
        if (c is PirateMenuController pirate)
        {
            pirate.Options = Children(pirate, "Option", 3);
            pirate.SelectedOptions = Children(pirate, "SelectedOption", 3);
            pirate.Results = Children(pirate, "Result", 3);
            pirate.ActiveResults = Children(pirate, "ActiveResult", 3);
        }
        if (c is JailorDeathNoteController jailorNote)
        {
            ToggleGroup reasons = jailorNote.gameObject.AddComponent<ToggleGroup>();
            jailorNote.ReasonToggles = Children(jailorNote, "Reason", JailorReasons).Select(r => r.AddComponent<Toggle>()).ToArray();
            foreach (Toggle reason in jailorNote.ReasonToggles) reason.group = reasons;
        }
        if (c is DeathNoteController note) note.DeathNoteInput.onValueChanged.AddListener(note.OnValueChanged);
        if (c is LastWillController will) will.LastWillInput.onValueChanged.AddListener(will.OnValueChanged);
        if (c is HypnotistAuxAbilityMenuController hypnotist)
        {
            hypnotist.Choices = HypnotistChoices;
            hypnotist.ChoiceContainer.ItemTemplate.AddComponent<Image>();
        }
        if (c is SingleTargetMenuController single) single.gameObject.AddComponent<Button>();
        if (c is WhoDiedAndHowController whoDied)
        {
            whoDied.gameObject.AddComponent<Animator>();
            whoDied.RoleAtlas = new SpriteAtlas();
            whoDied.RoleIcons = new Image[KillerIcons];
            for (int i = 0; i < KillerIcons; i++)
            {
                var icon = new GameObject("RoleIcon" + i);
                icon.transform.SetParent(whoDied.transform, false);
                whoDied.RoleIcons[i] = icon.AddComponent<Image>();
            }
        }
        if (c is DialogController dialog && dialog.title != null && dialog.title.transform.parent == dialog.transform)
        {
            var bar = new GameObject("TitleBar");
            bar.transform.SetParent(dialog.transform, false);
            dialog.title.transform.SetParent(bar.transform, false);
        }
        if (c is GameSceneWorldController world) world.CharacterNameLabel.gameObject.AddComponent<SortingGroup>();
    }

    static void CompleteGame(BaseGameSceneUIController game)
    {
        if (game.ScrimPanel.GetComponent<Image>() == null) game.ScrimPanel.AddComponent<Image>();
        foreach (GameObject hidden in new[] { game.ScrimPanel, game.SomeoneHasWonPanel.gameObject, game.JudgementPanel, game.BloodAnimGO, game.Notepad, game.ChatLog,
            game.LastWillPanel, game.DeathNotePanel, game.ChatLogPanel, game.WhoDiedLastWill.gameObject, game.MyLastWill.gameObject, game.OtherLastWill.gameObject })
            hidden.SetActive(false);
        game.SingleTargetMenu.GetComponent<Button>().onClick.AddListener(game.HandleSingleTargetMenuClicked);
        game.Notepad.AddComponent<NotepadController>();
        TargetMenuFilterController filters = game.TargetMenuFilters;
        ToggleGroup tabs = filters.gameObject.AddComponent<ToggleGroup>();
        foreach (Toggle tab in new[] { filters.AllToggle, filters.GraveyardToggle, filters.FactionToggle, filters.TargetToggle }) tab.group = tabs;
        filters.AllToggle.onValueChanged.AddListener(on => game.TargetMenuController.FilterByAlive = on);
        filters.GraveyardToggle.onValueChanged.AddListener(on => game.TargetMenuController.FilterByDead = on);
        filters.FactionToggle.onValueChanged.AddListener(on => game.TargetMenuController.FilterByFaction = on);
        filters.TargetToggle.onValueChanged.AddListener(on => game.TargetMenuController.FilterTargetable = on);
        var listener = game.ChatboxController.gameObject.AddComponent<GameSceneChatListener>();
        UnityEngine.Object.DestroyImmediate(listener.chatBox.gameObject);
        UnityEngine.Object.DestroyImmediate(listener.chatLog.gameObject);
        listener.chatBox = game.ChatboxController;
        listener.chatLog = game.ChatlogController;
        game.PlayerNameColor = listener.PlayerNameColor = Color.white;
        game.ChatboxController.gameObject.AddComponent<ModeratorChatListener>();
        game.RoleAbilityAtlas = new SpriteAtlas();
        game.FactionIconAtlas = new SpriteAtlas();
        game.TargetMenuController.TargetListItemPrefab = Prefab<BigTargetMenuItemController>("TargetListItem");
        game.RoleActionPanelConfig = Config(Prefab<BigBasicActionPanelController>("ActionPanel"));
        BigBasicActionPanelController inline = Prefab<BigBasicActionPanelController>("InlineActionPanel");
        inline.IsInlinePanel = true;
        game.InlineRoleActionPanelConfig = Config(inline);
        game.DeathNotePrefabs[DeathNoteType.Default] = Prefab<DeathNoteController>("DeathNote");
        game.DeathNotePrefabs[DeathNoteType.Jailor] = Prefab<JailorDeathNoteController>("JailorDeathNote");
        game.AuxAbilityMenus = new AuxAbilityMenuDictionary();
        foreach (var menu in AuxMenus)
        {
            var prefab = (AuxAbilityMenuController)Prefab(menu.Value, menu.Key + "Menu");
            if (prefab.GetComponent<Drawer>() == null && prefab.GetComponent<Animator>() == null) prefab.gameObject.AddComponent<StartsHidden>();
            game.AuxAbilityMenus[menu.Key] = prefab;
        }
        if (game is BigGameSceneUIController big)
        {
            var graveyard = ScriptableObject.CreateInstance<GraveyardActionPanelConfig>();
            graveyard.ActionPanelDefaultPrefab = Prefab<GraveyardActionPanelController>("GraveyardActionPanel");
            graveyard.ActionPanelPrefabs = new List<GraveyardActionPanelConfig.ActionPanelItem>();
            big.BigGraveyardActionPanelConfig = graveyard;
        }
    }

    /// An action panel prefab's buttons call its handler of the same name (AbilityButton -> HandleToggleAbilityAction,
    /// TauntButton -> HandleClickTauntAction); it sits on the prefab, so each copy wires its own buttons.
    class ActionWiring : MonoBehaviour
    {
        void Awake()
        {
            var panel = GetComponent<BaseActionPanelController>();
            foreach (var field in panel.GetType().GetFields().Where(f => f.FieldType == typeof(Button) && f.Name.EndsWith("Button")))
            {
                string action = field.Name.Substring(0, field.Name.Length - 6) + "Action";
                var handler = panel.GetType().GetMethod("HandleToggle" + action) ?? panel.GetType().GetMethod("HandleClick" + action);
                if (handler != null) ((Button)field.GetValue(panel)).onClick.AddListener(() => handler.Invoke(panel, null));
            }
        }
    }

    /// A menu shown by switching it on (no drawer or animator of its own) is saved switched off: each copy starts so.
    class StartsHidden : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(false);
        }
    }

    static GameObject[] Children(Component owner, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            var child = new GameObject(name + i);
            child.transform.SetParent(owner.transform, false);
            return child;
        }).ToArray();
    }

    static RoleActionPanelConfig Config(ActionPanelController panel)
    {
        var config = ScriptableObject.CreateInstance<RoleActionPanelConfig>();
        config.ActionPanelDefaultPrefab = panel;
        config.ActionPanelPrefabs = new List<RoleActionPanelConfig.ActionPanelItem>();
        return config;
    }

    static T Prefab<T>(string name) where T : Component
    {
        return (T)Prefab(typeof(T), name);
    }

    static Component Prefab(Type type, string name)
    {
        return Resources.Load<GameObject>(name).AddComponent(type);
    }
}
