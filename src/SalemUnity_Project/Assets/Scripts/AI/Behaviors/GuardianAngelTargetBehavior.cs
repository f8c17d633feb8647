/// <summary>
/// Skips the base checks: only the user's living GoalTarget qualifies, and only while the user is
/// unblocked, has a nonzero ability count, and is in a night or day phase its role acts in.
/// </summary>
public class GuardianAngelTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        return !player.Tags.IsSet(PlayerTag.RoleBlocked) &&
            target.IsAlive && player.GoalTarget == target &&
            player.AbilitiesRemaining != 0 &&
            ((gameState.InNightAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.NightAbility)) ||
             (gameState.InDayAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.DayAbility)));
    }
}
