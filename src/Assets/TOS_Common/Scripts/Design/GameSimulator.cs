/*
 * Plays a scripted match on the local debug game service. The Start coroutine waits for services,
 * casts the global game service to DebugGameService, and builds fourteen players plus a local
 * player at position 14. It then starts phases one after another, waiting between them for times
 * taken from the game mode's TimingProfile or from explicit durations. Kill queues deaths in
 * DeadPlayers, and the next day transition reports them with their last wills and death notes,
 * then empties the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameSimulator : MonoBehaviour
{
    private DebugGameService GameService;
    private GameState ActiveGameState;
    private GameRules GameRules;

    public ChatController chatController;

    /// <summary>
    /// Players killed since the last day transition; Kill appends and DayTransition reports, then
    /// clears them.
    /// </summary>
    List<Player> DeadPlayers = new List<Player>();

    IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        // Throws InvalidCastException unless the active locator supplies a DebugGameService, as
        // DebugServiceLocator does.
        GameService = (DebugGameService)GlobalServiceLocator.GameService;
        GameRules = GlobalServiceLocator.GameRulesService.GetGameRules();
        Debug.LogFormat("Safe Area: {0}", Screen.safeArea);

        // Must run before ActiveGameState is used, since InitGame caches it; mode 10 matches the
        // role list read below.
        InitGame(10);

        List<RoleLotInfo> roleLotInfo = new List<RoleLotInfo>();

        ActiveGameState.RoleList = GameRules.GameModes[10].RoleList;

        int myPosition = 1;

        // Initialize the players
        for (int i = 0; i < 14; i++)
        {
            Player p = new Player(i);
            p.Name = "Player Number #" + i;
            p.CharacterId = 52;
            p.PetId = 15 + i;
            p.DeathAnimation = DeathAnimation.BlastOff;
            ActiveGameState.Players.Add(p);

            // Only the slot at myPosition gets a different lot id; the loop adds one lot per
            // player, fourteen in all, and the local player's lot below brings the list to
            // fifteen.
            if (myPosition == i)
                roleLotInfo.Add(new RoleLotInfo(28, 150, 10));
            else
                roleLotInfo.Add(new RoleLotInfo(i, 150, 10));
        }

        Player mePlayer = new Player(14);
        mePlayer.Name = "Me";
        mePlayer.CharacterId = 52;
        mePlayer.PetId = 15;
        mePlayer.DeathAnimation = DeathAnimation.Lightning;
        mePlayer.CurrentRole = GameRules.Roles[myPosition];
        ActiveGameState.Players.Add(mePlayer);
        mePlayer.AbilitiesRemaining = -1;
        roleLotInfo.Add(new RoleLotInfo(myPosition, 150, 10));
        mePlayer.Tags.Set(PlayerTag.Necronomicon);

        ActiveGameState.Me = mePlayer;

        GlobalServiceLocator.UserService.Selections.scrolls = new int[] { 1, 2, 3 };
        GlobalServiceLocator.UserService.Selections.background = 3;

        // Player 3 carries both a last will and a death note, so the day-transition reveal raises
        // both events for it and waits 14 + 6 + 8 = 28 seconds instead of 14.
        ActiveGameState.Players[3].LastWill = "I'm dead. RIP";
        ActiveGameState.Players[3].DeathNote = "Yup, you dead!";
        ActiveGameState.Players[3].CurrentRole = GameRules.Roles[4];

        GameService.SetCustomizationsReceived(true);

        GameService.Start();

        yield return new WaitForSeconds(3);

        RoleLotsInfo(roleLotInfo);

        // Role Info
        yield return RoleInfo();

        RoleList();

        // First Day Transition
        yield return FirstDayTransition();

        // First Day
        yield return FirstDay();

        // Night Transition
        yield return NightTransition();

        // Night
        yield return Night(5);

        // All dead
        for (int i = 0; i < 15; i++)
        {
            // Kills positions 0 to 14, every player including the local one, each with the same
            // how list.
            Kill(i, new int[] { 1});
        }
        
        // Mark player 3 as cleaned and change its role.
        ActiveGameState.Players[3].CurrentRole = GameRules.Roles[200];
        // Applied after the kills but before DayTransition reports deaths, so player 3's reveal
        // sees the replaced role and the Cleaned tag.
        ActiveGameState.Players[3].Tags.Set(PlayerTag.Cleaned);

        // Day Transition
        yield return DayTransition();

        // Day
        yield return Day();

        // Discusion
        yield return Discussion();
    }

    void InitGame(int mode)
    {
        // Sets the rules before the mode, then caches the service's ActiveGameState for the rest
        // of the script.
        GameService.SetGameRules(GlobalServiceLocator.GameRulesService.GetGameRules());
        GameService.SetGameMode(GlobalServiceLocator.GameRulesService.GetGameRules().GameModes[mode]);
        ActiveGameState = GameService.ActiveGameState;
    }

    void Kill(int position, int[] how)
    {
        Player deadPlayer = ActiveGameState.Players[position];

        // Create DeathInfo
        deadPlayer.DeathInfo = new PlayerDeathInfo();
        // Test to make sure player role is set
        if (deadPlayer.CurrentRole == null)
        {
            // A player with no role takes the game mode's role list entry at its own position, so
            // the reveal has a role to show.
            deadPlayer.CurrentRole = ActiveGameState.GameMode.RoleList[ActiveGameState.Players[position].Position];
        }
        deadPlayer.WasLynched = false;
        deadPlayer.DeathInfo.WasLynched = false;
        deadPlayer.DeathInfo.How = new List<int>(how);

        // The player is only marked dead and queued here; nothing is raised until DayTransition
        // calls WhoDiedAndHow.
        ActiveGameState.Players[position].IsAlive = false;
        DeadPlayers.Add(deadPlayer);
    }

    void RoleLotsInfo(List<RoleLotInfo> roleLotInfo)
    {
        GameService.RoleLotInfo(roleLotInfo);
    }

    IEnumerator RoleInfo(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.RoleInfo);
        // A negative duration, the default -1, selects the TimingProfile entry, and the other
        // phase coroutines that take a duration use the same rule; Night(5) therefore waits 5
        // seconds whatever the profile says.
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["role_info"] : duration);
    }

    void RoleList()
    {
        GameService.RoleList();
    }

    IEnumerator FirstDay(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.FirstDay);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["first_day"] : duration);
    }

    IEnumerator FirstDayTransition()
    {
        GameService.StartPhase(GameState.Phase.FirstDayTransition);
        yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["first_day_transition"]);
    }

    IEnumerator NightTransition()
    {
        GameService.StartPhase(GameState.Phase.NightTransition);
        yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["night_transition"]);
    }

    IEnumerator Night(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.Night);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["night"] : duration);
    }

    IEnumerator Day()
    {
        // Clears the local player's ability targets before the Day phase starts, then waits a
        // fixed second rather than a profile time.
        ActiveGameState.Me.AbilityTargets.Clear();
        GameService.StartPhase(GameState.Phase.Day);
        yield return new WaitForSeconds(1f);
    }

    IEnumerator DayTransition()
    {
        GameService.StartPhase(GameState.Phase.DayTransition);
        yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["start_day_transition"]);

        // Each death waits 14 seconds, plus 6 for a last will and 8 for a death note, so the
        // reveals play one after another.
        foreach (Player player in DeadPlayers)
        {
            float time = 14f;
            GameService.WhoDiedAndHow(player);

            if (!string.IsNullOrEmpty(player.LastWill))
            {
                time += 6f;
                GameService.TellLastWill(player);
            }

            if (!string.IsNullOrEmpty(player.DeathNote))
            {
                time += 8f;
                GameService.TellDeathNote(player);
            }

            yield return new WaitForSeconds(time);
        }

        // Emptied after reporting so the next day transition does not announce the same deaths
        // again.
        DeadPlayers.Clear();
    }

    IEnumerator Discussion(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.Discussion);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["discussion"] : duration);
    }

    IEnumerator Voting(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.Voting);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["voting"] : duration);
    }

    IEnumerator DefenseTransition()
    {
        GameService.StartPhase(GameState.Phase.DefenseTransition);
        yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["defense_transition"]);
    }

    IEnumerator Defense(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.Defense);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["defense"] : duration);
    }

    IEnumerator LastWords(float duration = -1)
    {
        // DebugGameService registers no LastWords handler, so this raises only the phase-changed
        // event.
        GameService.StartPhase(GameState.Phase.LastWords);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["last_words"] : duration);
    }

    IEnumerator Judgement(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.Judgement);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["judgement"] : duration);
    }

    IEnumerator Innocent(float duration = -1)
    {
        GameService.StartPhase(GameState.Phase.Innocent);
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["innocent"] : duration);
    }

    IEnumerator Guilty(float duration = -1)
    {
        // Goes through DebugGameService.Guilty, which sets the LastWords phase and raises the
        // guilty event, instead of StartPhase.
        GameService.Guilty();
        yield return new WaitForSeconds(duration < 0 ? ActiveGameState.GameMode.TimingProfile["notice_judgement"] : duration);
    }

    IEnumerator LynchPlayer(Player player)
    {
        GameService.LynchUser();
        yield return new WaitForSeconds(3);
        player.DeathInfo = new PlayerDeathInfo();
        player.WasLynched = true;
        // WasLynched must be set before WhoDiedAndHow, which resets the trial position to -1 only
        // for lynch deaths.
        player.DeathInfo.WasLynched = true;
        GameService.WhoDiedAndHow(player);
        yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["execute"]);
        // The last-will notice wait is added only when the player has a will, and it comes before
        // the role-reveal wait.
        if (!String.IsNullOrEmpty(player.LastWill))
        {
            yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["notice_last_will"]);
        }
        yield return new WaitForSeconds((float)ActiveGameState.GameMode.TimingProfile["notice_role_reveal"]);
    }

    void Judge(int position, int vote)
    {
        // Forwards one judgement vote, which DebugGameService raises as a told judgement vote for
        // that position.
        GameService.Vote(position, vote);
    }
}
