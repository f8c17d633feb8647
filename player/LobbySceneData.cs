// What the lobby and pre-game scene files hold beyond what the Unity stand-in fills: the scene's chat
// listener beside its chat box (pointed at that chat box), the lobby's add-role button, invalid-list and
// list-full messages inside the objects shown and hidden for them, the role reveal's icon atlas, and the
// labels and frames of the water wheel's role slots (deeper than the stand-in fills).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;
using TMPro;

static class LobbySceneData
{
    public static void Complete(Component c)
    {
        if (c is BaseLobbySceneController lobby)
        {
            AddListener(lobby.ChatBox, typeof(LobbySceneChatListener));
            lobby.AddRoleButton.transform.SetParent(lobby.AddRoleButtonGO.transform, false);
            lobby.InvalidRoleListMessageLabel.transform.SetParent(lobby.InvalidRoleListMessageGO.transform, false);
            lobby.RoleListInfoPanelMessage.transform.SetParent(lobby.RoleListInfoPanel.transform, false);
        }
        if (c is BasePreGameSceneController pregame) AddListener(pregame.ChatboxController, typeof(PreGameSceneChatListener));
        if (c is RoleRevealController reveal && reveal.RoleIconAtlas == null) reveal.RoleIconAtlas = new SpriteAtlas();
        if (c is WaterWheelRoleController slot && slot.RoleLabel == null)
        {
            slot.RoleLabel = Child<TextMeshProUGUI>(slot, "RoleLabel");
            slot.OddsLabel = Child<TextMeshProUGUI>(slot, "OddsLabel");
            slot.Viewport = Child<RectTransform>(slot, "Viewport");
            slot.TextContainer = Child<RectTransform>(slot, "TextContainer");
        }
    }

    /// The listener sits on the chat box's object; its own chat box fields point at that chat box.
    static void AddListener(ChatController chat, System.Type listenerType)
    {
        if (chat == null || chat.GetComponent(listenerType) != null) return;
        Component listener = chat.gameObject.AddComponent(listenerType);
        foreach (FieldInfo f in listenerType.GetFields().Where(f => f.FieldType == typeof(ChatController)))
        {
            if (f.GetValue(listener) is ChatController made) Object.DestroyImmediate(made.gameObject);
            f.SetValue(listener, chat);
        }
    }

    static T Child<T>(Component owner, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }
}
