/*
 * Holds one seat's state during a game: its identity, tags, targets, votes, death details, notes,
 * cosmetics and potion cooldowns. Most flags live in the Tags set, and IsAlive, IsCleaned and
 * IsStoned read it. Setting CurrentRole adds that role's initial tags and attack and defense
 * types, and toggling IsAlive changes the Dead tag. CanTarget chooses which of the role's
 * TargetBehaviors to ask from how many AbilityTargets are already chosen, so that list must be
 * kept in step with the choices made. The Is* role checks compare the role's Id and are false
 * while no role is set.
 */
using System;
using System.Collections.Generic;

/// A player of the game, by seat (0-14).
public class Player
{
    public readonly int Position;
    public string Name;
    public TagSet<PlayerTag> Tags = new TagSet<PlayerTag>();
    public bool IsConnected = true;
    public bool WasLynched;
    public bool IsCurrentPirateDuelTarget;
    public bool Ignored;
    public bool IsGhouling;
    public bool SafeZombieForTeammates;
    public int AbilitiesRemaining = -1;
    public List<Player> AbilityTargets = new List<Player>();
    public int PendingTargetForClientSideTracking = -1;
    public Player VoteTarget;
    public Player GoalTarget;
    public Player FixedTarget;
    public int VoteCount;
    public List<int> NonInnocentVoters = new List<int>();
    public PlayerDeathInfo DeathInfo;
    public int DeathOrder;
    public int DeathDate;
    public GameState.Phase DeathPhase;
    public string LastWill = "";
    public string MyLastWill = "";
    public string DeathNote;
    public string MurderNote;
    public DeathNoteType DeathNoteType;
    public DeathAnimation DeathAnimation;
    public int CharacterId;
    public int PetId = -1;
    public int HouseId;
    public int HealPotionCooldown;
    public int AttackPotionCooldown;
    public int InvestigatePotionCooldown;
    public AttackType AttackType;
    public DefenseType DefenseType;

    private Role currentRole_;

    public Player(int position)
    {
        Position = position;
    }

    /// Taking a role gives the player its tags, attack and defense.
    public Role CurrentRole
    {
        get { return currentRole_; }
        set
        {
            currentRole_ = value;
            if (value != null)
            {
                // Set adds to the tags already held, so tags from an earlier role, or Dead, stay
                // set. A null role changes only the field.
                Tags.Set(value.InitialPlayerTags.ToArray());
                AttackType = value.InitialAttackType;
                DefenseType = value.InitialDefenseType;
            }
        }
    }

    public bool IsAlive
    {
        // Alive means the Dead tag is absent, so a new Player counts as alive.
        get { return !Tags.IsSet(PlayerTag.Dead); }
        set
        {
            if (value) Tags.Unset(PlayerTag.Dead);
            else Tags.Set(PlayerTag.Dead);
        }
    }

    public bool IsCleaned => Tags.IsSet(PlayerTag.Cleaned);
    public bool IsStoned => Tags.IsSet(PlayerTag.Stoned);
    public bool IsRoleKnown => !IsCleaned && !IsStoned;

    /// Asks the behaviour of the next target to choose (the last one once all are chosen).
    public bool CanTarget(GameState gameState, Player target)
    {
        if (CurrentRole == null || CurrentRole.TargetBehaviors.Count == 0)
            return false;
        // With three behaviors and one target chosen, index 1 is asked. With five chosen, Math.Min
        // clamps the index to 2, so the last behavior judges every further target.
        TargetBehavior behavior = CurrentRole.TargetBehaviors[Math.Min(AbilityTargets.Count, CurrentRole.TargetBehaviors.Count - 1)];
        return behavior != null && behavior.IsValidAbilityTarget(gameState, this, target);
    }

    public bool CanVoteFor(GameState gameState, Player target)
    {
        // Rejects only null, self and dead targets; gameState is not consulted.
        return target != null && target != this && target.IsAlive;
    }

    private bool IsRole(int roleId)
    {
        // With no role set, every Is* check below returns false.
        return CurrentRole != null && CurrentRole.Id == roleId;
    }

    public bool IsArsonist() { return IsRole(RoleId.Arsonist); }
    public bool IsHexmaster() { return IsRole(RoleId.HexMaster); }
    public bool IsHypnotist() { return IsRole(RoleId.Hypnotist); }
    public bool IsJanitor() { return IsRole(RoleId.Janitor); }
    public bool IsJester() { return IsRole(RoleId.Jester); }
    public bool IsMedium() { return IsRole(RoleId.Medium); }
    public bool IsPirate() { return IsRole(RoleId.Pirate); }
    public bool IsPoisoner() { return IsRole(RoleId.Poisoner); }
    public bool IsPotionMaster() { return IsRole(RoleId.PotionMaster); }
    public bool IsTrapper() { return IsRole(RoleId.Trapper); }
    public bool IsWitch() { return IsRole(RoleId.Witch); }
    public bool IsADisguisedDisguiser() { return IsRole(RoleId.Disguiser); }
}
