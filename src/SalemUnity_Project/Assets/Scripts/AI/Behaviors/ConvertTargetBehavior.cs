/// <summary>
/// Base rules, then a living, connected target outside the user's faction, where a target with no
/// role counts as outside; the user must also carry CanConvert.
/// </summary>
public class ConvertTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        return base.IsValidAbilityTarget(gameState, player, target) &&
               (target.CurrentRole == null || target.CurrentRole.Faction != player.CurrentRole.Faction) &&
               target.IsAlive && target.IsConnected && player.Tags.IsSet(PlayerTag.CanConvert);
    }
}
