/// <summary>
/// Skips the base checks and needs an unblocked, living user and a living target. The user may pick
/// itself while abilities are nonzero, and others only with the Necronomicon tag and when they are
/// outside its faction; the phase must match a night or day role ability.
/// </summary>
public class MedusaTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        if (player.Tags.IsSet(PlayerTag.RoleBlocked) || !target.IsAlive || !player.IsAlive)
            return false;

        if (!((player == target && player.AbilitiesRemaining != 0) || (player.Tags.IsSet(PlayerTag.Necronomicon) 
                && (target.CurrentRole == null || target.CurrentRole.Faction != player.CurrentRole.Faction))))
            return false;

        return (gameState.InNightAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.NightAbility)) ||
               (gameState.InDayAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.DayAbility));
    }
}
