/// <summary>
/// Skips the base checks; both players must be alive and different. At night after the first, a
/// night role with abilities left may pick only its FixedTarget; in the expanded day phase, any
/// connected target qualifies.
/// </summary>
public class JailorTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        return player != target && player.IsAlive && target.IsAlive && 
               ((player.AbilitiesRemaining > 0 && gameState.InNightAbilityPhase() && player.CurrentRole.Tags.IsSet (RoleTag.NightAbility) && 
                 gameState.NightNumber > 1 && player.FixedTarget == target) || (gameState.InDayExpandedAbilityPhase() && target.IsConnected && 
                 player.CurrentRole.Tags.IsSet(RoleTag.DayExpandedAbility)));
    }
}
