// What the end-game scene file holds beyond what the Unity stand-in fills: the details panel's players
// panel holds the party member list and its stats panel the stats; the chat box holds the end-game
// chat listener; the merit points earned label its quick ping; the scene the skins of the character
// and pet, and the Facebook share, whose popups are prefabs.
using UI.EndGame;
using UnityEngine;

static class EndGameSceneData
{
    public static void Complete(Component c)
    {
        // Acts only on the root end-game scene controller, one with no parent. Any other
        // component, or a nested scene controller, is left alone.
        if (!(c is BaseEndGameSceneController scene) || c.transform.parent != null) return;
        scene.endGameDetailsPanelController.playersPanel.AddComponent<EndGamePartyMembersListController>();
        scene.endGameDetailsPanelController.endGameStatsPanel.AddComponent<EndGameStatsPanelController>();
        scene.meritPointsEarnedLabel.gameObject.AddComponent<EndGameQuickPingController>();

        EndGameChatController chat = scene.chatController.gameObject.AddComponent<EndGameChatController>();
        // Whatever chat box the new controller holds is destroyed at once, and the scene's own
        // chat box is put in its place.
        Object.DestroyImmediate(chat.chatController.gameObject);
        chat.chatController = scene.chatController;

        var holder = new GameObject("EndGameSkinsController");
        // The holder stays inactive until the skins controller points at this scene, so the
        // controller does not wake up with its own scene object.
        holder.SetActive(false);
        holder.transform.SetParent(scene.transform, false);
        EndGameSkinsController skins = holder.AddComponent<EndGameSkinsController>();
        Object.DestroyImmediate(skins.baseEndGameSceneController.gameObject);
        skins.baseEndGameSceneController = scene;
        holder.SetActive(true);

        FacebookShareController share = scene.gameObject.AddComponent<FacebookShareController>();
        // Each popup the share controller holds is destroyed and replaced with the prefab loaded
        // from Resources.
        Object.DestroyImmediate(share.shareWinPopup.gameObject);
        Object.DestroyImmediate(share.shareAchievementPopup.gameObject);
        share.shareWinPopup = Resources.Load<GameObject>("ShareWinPopup").AddComponent<ShareWinPopupController>();
        share.shareAchievementPopup = Resources.Load<GameObject>("ShareAchievementPopup").AddComponent<ShareAchievementPopupController>();
    }
}
