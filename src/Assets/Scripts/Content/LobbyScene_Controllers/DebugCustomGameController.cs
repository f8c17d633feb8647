/*
 * CustomGameSetup is a ScriptableObject asset that holds a player role and additional roles from
 * its own nested Role enum. DebugCustomGameController waits for services and subscribes to user
 * joins. It calls SetupGame when the local user hosts a lobby whose game mode has a catalog: once
 * at start, and again when the joining user is the local user. OnDestroy removes the join handler.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Lets designers create instances from Unity's asset creation menu.
/// </summary>
[CreateAssetMenu]
public class CustomGameSetup : ScriptableObject
{
    public Role PlayerRole;

    /// <summary>
    /// Values come from the nested enum below, not the lobby's Role type.
    /// </summary>
    public Role[] AdditionalRoles;

    /// <summary>
    /// Inside CustomGameSetup this name hides any outer Role type. Values are explicit and
    /// contiguous from 0 to 76, grouped by the comments.
    /// </summary>
    public enum Role
    {
        /// <summary>
        /// The only negative value, outside the 0-based range.
        /// </summary>
        NO_ROLE = -2,
        // Town
        BODYGUARD = 0,
        DOCTOR = 1,
        ESCORT = 2,
        INVESTIGATOR = 3,
        JAILOR = 4,
        LOOKOUT = 5,
        MAYOR = 6,
        MEDIUM = 7,
        RETRIBUTIONIST = 8,
        SHERIFF = 9,
        SPY = 10,
        TRANSPORTER = 11,
        VAMPIRE_HUNTER = 12,
        VETERAN = 13,
        VIGILANTE = 14,

        //Mafia
        BLACKMAILER = 15,
        CONSIGLIERE = 16,
        CONSORT = 17,
        DISGUISER = 18,
        FORGER = 19,
        FRAMER = 20,
        GODFATHER = 21,
        JANITOR = 22,
        MAFIOSO = 23,

        //Exeptions
        AMNESIAC = 24,
        ARSONIST = 25,
        EXECUTIONER = 26,
        JESTER = 27,
        SERIALKILLER = 28,
        SURVIVOR = 29,
        VAMPIRE = 30,
        WEREWOLF = 31,
        WITCH = 32,

        //Catalog Roles
        RANDOM_TOWN = 33,
        TOWN_INVESTIGATIVE = 34,
        TOWN_PROTECTIVE = 35,
        TOWN_KILLING = 36,
        TOWN_SUPPORT = 37,
        RANDOM_MAFIA = 38,
        MAFIA_SUPPORT = 39,
        MAFIA_DECEPTION = 40,
        RANDOM_NEUTRAL = 41,
        NEUTRAL_BENIGN = 42,
        NEUTRAL_EVIL = 43,
        NEUTRAL_KILLING = 44,
        ANY = 45,

        // Catalog Roles KCCE
        CRUSADER = 46,
        TRACKER = 47,
        TRAPPER = 48,

        //Catalog Roles TOH2
        PSYCHIC = 49,
        HYPNOTIST = 50,
        AMBUSHER = 51,
        PLAGUEBEARER = 52,
        JUGGERNAUT = 53,
        GUARDIAN_ANGEL = 54,
        PIRATE = 55,

        //Coven Roles
        COVEN_LEADER = 56,
        POTION_MASTER = 57,
        HEX_MASTER = 58,
        NECROMANCER = 59,
        POISONER = 60,
        MEDUSA = 61,

        //Catalog Roles TOH3
        COVEN_RANDOM_COVEN = 62,
        COVEN_RANDOM_TOWN = 63,
        COVEN_TOWN_INVESTIGATIVE = 64,
        COVEN_TOWN_PROTECTIVE = 65,
        COVEN_TOWN_KILLING = 66,
        COVEN_TOWN_SUPPORT = 67,
        COVEN_RANDOM_MAFIA = 68,
        COVEN_MAFIA_SUPPORT = 69,
        COVEN_MAFIA_DECEPTION = 70,
        COVEN_RANDOM_NEUTRAL = 71,
        COVEN_NEUTRAL_BENIGN = 72,
        COVEN_NEUTRAL_EVIL = 73,
        COVEN_NEUTRAL_KILLING = 74,
        COVEN_ANY = 75,
        COVEN_NEUTRAL_CHAOS = 76,

        /// <summary>
        /// Implicitly 77, one past COVEN_NEUTRAL_CHAOS, which equals the number of values from 0 to
        /// 76.
        /// </summary>
        COUNT,
    }
}

public class DebugCustomGameController : MonoBehaviour
{
    public CustomGameSetup setup;

    IEnumerator Start()
    {
        // LobbyService must not be used before services finish initializing.
        yield return new WaitForServiceInitialization();

        GlobalServiceLocator.LobbyService.OnUserJoinedLobby += HandleServerOnUserJoinedLobby;

        var lobby = GlobalServiceLocator.LobbyService.CurrentLobby;
        // Each link is null-checked before it is read, and setup runs only for the host.
        if (lobby != null && lobby.Me != null && lobby.IAmHost && lobby.GameMode != null && lobby.GameMode.Catalog != null)
        {
            SetupGame();
        }
    }

    protected void HandleServerOnUserJoinedLobby(LobbyUser user, bool shouldShowJoin)
    {
        var lobby = GlobalServiceLocator.LobbyService.CurrentLobby;
        // Matches by Position, so only the local user's own join triggers setup; setup must be
        // assigned on this path.
        if (setup != null && lobby.Me != null && user.Position == lobby.Me.Position && lobby.IAmHost && lobby.GameMode != null && lobby.GameMode.Catalog != null)
        {
            SetupGame();
        }
    }

    private void SetupGame()
    {
    }

    void OnDestroy()
    {
        // Removes the single handler added in Start.
        GlobalServiceLocator.LobbyService.OnUserJoinedLobby -= HandleServerOnUserJoinedLobby;
    }
}
