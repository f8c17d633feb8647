
/// <summary>
/// A representation of an active target
/// </summary>
public class CovenLeaderAbilityMenuController : SecondaryTargetController {

    public override void RaiseFirstTargetChatMessage() {
        // The key is built from the role Id, then X2 or X1 depending on HadPreviousTarget, then
        // _ALT1 when the Necronomicon tag is set. For example, role 5 with a previous target and
        // the tag gives GUI_ROLE_5_TARGETING_X2_ALT1.
        string firstTargetMsg = l10n($"GUI_ROLE_{ActiveGameState.Me.CurrentRole.Id}_TARGETING_X{(HadPreviousTarget ? "2" : "1")}{(ActiveGameState.Me.Tags.IsSet(PlayerTag.Necronomicon) ? "_ALT1" : "")}");

        firstTargetMsg = firstTargetMsg
            .Replace("%target%", $"<b>{StringUtils.GetPlayerSpriteTag(firstTarget_.Position) + firstTarget_.Name}</b>");

        RaiseChatFeedback(firstTargetMsg, true);
    }
}
