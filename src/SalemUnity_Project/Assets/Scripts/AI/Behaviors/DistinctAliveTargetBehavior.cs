/// <summary>
/// Base rules plus a connected target without the Dead tag that is not already in the user's
/// AbilityTargets.
/// </summary>
public class DistinctAliveTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        return base.IsValidAbilityTarget(gameState, player, target) && 
               !target.Tags.IsSet(PlayerTag.Dead) && target.IsConnected && !player.AbilityTargets.Contains(target);
    }
}
