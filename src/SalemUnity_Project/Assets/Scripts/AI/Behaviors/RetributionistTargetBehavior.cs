/// <summary>
/// Base rules, then a connected target of the user's own faction whose tags match Dead but not
/// Cleaned or Stoned; both players need a role.
/// </summary>
public class RetributionistTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null || target.CurrentRole == null)
            return false;

        return base.IsValidAbilityTarget(gameState, player, target) &&
            target.Tags.Matches(new[] { PlayerTag.Dead }, null, new[] { PlayerTag.Cleaned, PlayerTag.Stoned }) &&
            target.CurrentRole.Faction == player.CurrentRole.Faction && target.IsConnected;
    }
}
