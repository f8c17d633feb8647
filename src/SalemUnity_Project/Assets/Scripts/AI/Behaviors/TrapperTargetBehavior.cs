public class TrapperTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        // With TrapReady only others can be chosen, and with TrapSet only self.
        return base.IsValidAbilityTarget(gameState, player, target) && target.IsAlive &&
            ((player.Tags.IsSet(PlayerTag.TrapReady) && player != target) ||
             (player.Tags.IsSet(PlayerTag.TrapSet) && player == target));
    }
}
