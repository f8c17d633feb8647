/// <summary>
/// Base rules, then a living target whose role is missing or belongs to another faction; connection
/// is not checked.
/// </summary>
public class NonFactionAliveTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        if (!base.IsValidAbilityTarget(gameState, player, target))
            return false;

        return (target.CurrentRole == null || target.CurrentRole.Faction != player.CurrentRole.Faction) &&
            target.IsAlive;
    }
}
