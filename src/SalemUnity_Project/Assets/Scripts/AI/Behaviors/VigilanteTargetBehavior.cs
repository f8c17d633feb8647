public class VigilanteTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;
            
        // Once tagged VigilanteKilledTown, the player can no longer target anyone.
        return base.IsValidAbilityTarget(gameState, player, target) && target.IsAlive && target.IsConnected &&
               !player.Tags.IsSet(PlayerTag.VigilanteKilledTown) && player != target;
    }
}
