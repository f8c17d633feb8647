// What the scene and prefab files hold beyond what the Unity stand-in fills from the fields, for
// every scene: a list's item template holds the list item of its kind (with a Button when the item
// has none of its own); a chat box holds its line renderer and a chat style for each style name the
// program uses (the *ChatStyle constants, the string table's styles and the names written inline);
// the chat test's box holds a second line renderer, for its line with no sender; the state machine
// test's button starts the test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

static class SceneData
{
    static readonly string[] InlineStyles = { "", "error", "notice", "system", "dead_chat", "jailor", "medium" };
    static readonly Assembly Game = typeof(ListItem<>).Assembly;
    static List<string> styleNames_;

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
