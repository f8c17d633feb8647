/// <summary>
/// Base rules plus a target without the Dead tag; connection is not checked, and the user may pick
/// itself.
/// </summary>
public class AnyAliveTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        return base.IsValidAbilityTarget(gameState, player, target) && !target.Tags.IsSet(PlayerTag.Dead);
    }
}
