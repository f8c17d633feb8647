// What the scene and prefab files hold beyond what the Unity stand-in fills from the fields, for
// every scene: a desktop scene (one with a Big* root controller) holds the desktop variant (Big*) of
// a part whose type has one; a list's item template holds the list item of its kind (with a Button
// when the item has none of its own); a chat box holds its line renderer and a chat style for each
// style name the program uses (the *ChatStyle constants, the string table's styles and the names
// written inline); the chat test's box holds a second line renderer, for its line with no sender; the
// state machine test's button starts the test. The debug panel's testers hold their popups as prefabs;
// the share-win popup holds a (blank) icon for each winning group the debug panel offers; the credits
// hold their text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class SceneData
{
    static readonly string[] InlineStyles = { "", "error", "notice", "system", "dead_chat", "jailor", "medium" };
    const int WinningGroups = 19;
    const string Credits = "Town of Salem\n\nThe game client, run on a stand-in of its engine.\n\nThanks for playing!";
    static readonly Assembly Game = typeof(ListItem<>).Assembly;
    static List<string> styleNames_;
    static readonly Type[] DesktopTypes = Game.GetTypes().Where(t => t.Name.StartsWith("Big") && !t.IsAbstract).ToArray();

    /// In a desktop scene, the one desktop subclass of a (concrete) part's type, if it has one; else the type.
    public static Type Desktop(Type type)
    {
        if (type.IsAbstract || !SceneManager.Scenes.TryGetValue(SceneManager.GetActiveScene().name, out Type[] roots)
            || !roots.Any(r => r.Name.StartsWith("Big"))) return type;
        Type[] desktop = DesktopTypes.Where(t => t != type && type.IsAssignableFrom(t)).ToArray();
        return desktop.Length == 1 ? desktop[0] : type;
    }

    public static void Complete(Component c)
    {
        Type list = GenericBase(c.GetType(), typeof(SimpleListController<>));
        if (list != null)
            CompleteTemplate(c, list.GetGenericArguments()[0], (GameObject)list.GetField("ItemTemplate").GetValue(c));
        if (c is ChatController chat)
        {
            chat.ListItemRenderers = Renderers(chat.ListItemRenderers);
            FillStyles(chat.ChatStyles);
        }
        if (c is ChatLogController log)
        {
            log.ListItemRenderers = Renderers(log.ListItemRenderers);
            FillStyles(log.ChatStyles);
        }
        if (c is StateMachineTestController fsm)
            fsm.submitButton.onClick.AddListener(fsm.onSubmitButtonClick);
        if (c is TestChat test)
            test.chat.ListItemRenderers = new[] { test.chat.ListItemRenderers[0], test.chat.ListItemRenderers[0] };
        if (c is DebugPanelTestersController testers)
            foreach (FieldInfo f in testers.GetType().GetFields().Where(f => f.FieldType.Assembly == Game && typeof(Component).IsAssignableFrom(f.FieldType)))
                if (f.GetValue(testers) is Component popup && popup.transform.parent == testers.transform)
                {
                    Object.DestroyImmediate(popup.gameObject);
                    f.SetValue(testers, Resources.Load<GameObject>(f.Name).AddComponent(f.FieldType));
                }
        if (c is ShareWinPopupController win)
            win.WinnerIcons = Enumerable.Range(1, WinningGroups).Select(i => Resources.Load<Sprite>("WinnerIcon" + i)).ToArray();
        if (c is ScrollingTextController credits) credits.scrollingText.text = Credits;
    }

    static Type GenericBase(Type type, Type definition)
    {
        for (; type != null; type = type.BaseType)
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition) return type;
        return null;
    }

    /// The item whose name best matches the list's (or the component holding the list): the longest common start, then the shortest name.
    static void CompleteTemplate(Component list, Type data, GameObject template)
    {
        Type itemBase = typeof(ListItem<>).MakeGenericType(data);
        if (template == null || template.GetComponent(itemBase) != null) return;
        var names = new List<string> { list.GetType().Name };
        if (list.transform.parent != null)
            names.AddRange(list.transform.parent.GetComponents<Component>().Select(o => o.GetType().Name));
        Type item = Game.GetTypes().Where(t => !t.IsAbstract && itemBase.IsAssignableFrom(t))
            .OrderByDescending(t => names.Max(n => Common(n, t.Name))).ThenBy(t => t.Name.Length).FirstOrDefault();
        if (item == null) return;
        Type desktop = Desktop(item.BaseType);
        if (desktop != item.BaseType) item = desktop;
        template.AddComponent(item);
        if (!item.GetFields().Any(f => typeof(Button).IsAssignableFrom(f.FieldType)) && template.GetComponent<Button>() == null)
            template.AddComponent<Button>();
    }

    static int Common(string a, string b)
    {
        int i = 0;
        while (i < a.Length && i < b.Length && a[i] == b[i]) i++;
        return i;
    }

    static BasicChatListItem[] Renderers(BasicChatListItem[] renderers)
    {
        if (renderers != null && renderers.Length > 0) return renderers;
        return new[] { (BasicChatListItem)Resources.Load<GameObject>("ChatLine").AddComponent(typeof(BasicChatListItem)) };
    }

    static void FillStyles(ChatStyleDictionary styles)
    {
        foreach (string name in StyleNames())
            if (!styles.ContainsKey(name)) styles[name] = ScriptableObject.CreateInstance<ChatStyle>();
    }

    static List<string> StyleNames()
    {
        if (styleNames_ != null) return styleNames_;
        var names = new HashSet<string>(InlineStyles);
        foreach (Type t in Game.GetTypes().Where(t => t.Name.EndsWith("ChatStyle") && t != typeof(ChatStyle)))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(string)))
                names.Add((string)f.GetValue(null));
        string table = Path.Combine(Application.streamingAssetsPath, "res", "WebAssets", "XMLData", "StringTable.en.xml");
        if (File.Exists(table))
        {
            var doc = new XmlDocument();
            doc.Load(table);
            foreach (XmlAttribute style in doc.SelectNodes("//@style")) names.Add(style.Value);
        }
        return styleNames_ = names.ToList();
    }
}
