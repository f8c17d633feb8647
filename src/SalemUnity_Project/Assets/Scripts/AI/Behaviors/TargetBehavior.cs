/// <summary>
/// Base test that subclasses may call before adding their own target rules. The user needs a role,
/// no RoleBlocked tag, life and a nonzero ability count. Deferred roles wait until after night one,
/// FullmoonAttack users need a full moon, and the phase must match a night, day or expanded-day
/// role tag. The target is only null-checked.
/// </summary>
public class TargetBehavior
{
    public virtual bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        if (player.Tags.IsSet(PlayerTag.RoleBlocked) || !player.IsAlive)
            return false;

        if (player.CurrentRole.Tags.IsSet(RoleTag.DeferredAbilityUse) && gameState.NightNumber <= 1)
            return false;

            //Stops Guessed Full Moons
        if (player.Tags.IsSet(PlayerTag.FullmoonAttack) && !gameState.Tags.IsSet(GameTag.FullMoon))
            return false;

        if (player.AbilitiesRemaining == 0)
            return false;

        return (gameState.InNightAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.NightAbility)) ||
               (gameState.InDayAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.DayAbility)) ||
               (gameState.InDayExpandedAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.DayExpandedAbility));
    }

}
