/*
 * Raises game events locally rather than from network messages: callers pick a phase or an
 * outcome, and each public method raises the matching base-class event with values set here.
 * StartPhase stores the phase, raises the phase-changed event, then runs the handler the
 * constructor registered for that phase. Several handlers bump the ActiveGameState day and night
 * counters before raising, so the counters advance only when transition phases are started.
 * WhoDiedAndHow and DebugChatStrings also write ActiveGameState.TrialPosition.
 */
using System;
using System.Collections.Generic;

public class DebugGameService : GameService
{
    /// <summary>
    /// Fills the phase table once, and Dictionary.Add throws on a repeated key, so each phase can
    /// hold only one handler. Phases left out, such as LastWords, get only the phase-changed event
    /// from StartPhase.
    /// </summary>
    public DebugGameService(INetworkService networkService, BMG.IServiceLogger logger) : base(networkService, logger)
    {
        gamePhaseEvents.Add(GameState.Phase.RoleInfo, RaiseOnRoleInfo);
        gamePhaseEvents.Add(GameState.Phase.FirstDay, () =>
        {
            RaiseOnFirstDay();
        });
        gamePhaseEvents.Add(GameState.Phase.FirstDayTransition, () =>
        {
            // The day counter rises before the event is raised, so listeners of the first-day
            // transition already see the new day number.
            ActiveGameState.DayNumber++;
            RaiseOnFirstDayTransition();
        });
        gamePhaseEvents.Add(GameState.Phase.Day, () =>
        {
            RaiseOnDay(ActiveGameState.DayNumber);
        });
        gamePhaseEvents.Add(GameState.Phase.DayTransition, () =>
        {
            // Pre-increment passes the new value: with DayNumber at 1, DayTransition makes it 2
            // and raises with 2, and a following Day phase also reports 2.
            RaiseOnDayTransition(++ActiveGameState.DayNumber);
        });
        gamePhaseEvents.Add(GameState.Phase.NightTransition, () =>
        {
            // NightNumber rises only here, so Night reports the number set by the last
            // NightTransition; starting Night twice without a transition repeats the same number.
            RaiseOnNightTransition(++ActiveGameState.NightNumber);
        });
        gamePhaseEvents.Add(GameState.Phase.Night, () =>
        {
            RaiseOnNight(ActiveGameState.NightNumber);
        });
        gamePhaseEvents.Add(GameState.Phase.Discussion, RaiseOnDiscussion);
        gamePhaseEvents.Add(GameState.Phase.DefenseTransition, RaiseOnDefenseTransition);
        gamePhaseEvents.Add(GameState.Phase.Defense, RaiseOnStartDefense);
        gamePhaseEvents.Add(GameState.Phase.Voting, () =>
        {
            RaiseOnVoting(30);
        });
        gamePhaseEvents.Add(GameState.Phase.Judgement, RaiseOnStartJudgement);
        gamePhaseEvents.Add(GameState.Phase.Innocent, () =>
        {
            RaiseOnInnocent(0, 0);
        });
    }

    public void Start()
    {
        RaiseOnCustomizationsReceived();
    }

    public void StartPhase(GameState.Phase phase)
    {
        // The phase is stored before the change event so listeners see the new phase; the key
        // check skips phases that have no handler.
        ActiveGameState.CurrentPhase = phase;
        RaiseOnGamePhaseChanged();
        if (gamePhaseEvents.ContainsKey(phase))
        {
            gamePhaseEvents[phase].Invoke();
        }
    }

    public void RoleLotInfo(List<RoleLotInfo> roleLots)
    {
        RaiseOnRoleLotsInfo(roleLots);
    }

    public void RoleList()
    {
        RaiseOnRoleList();
    }

    public void WhoDiedAndHow(Player player)
    {
        // A lynch death clears the trial position to -1 before the death event is raised.
        if (player.DeathInfo.WasLynched)
        {
            ActiveGameState.TrialPosition = -1;
        }
        RaiseOnPlayerDied(player);
    }

    public void TellLastWill(Player player)
    {
        RaiseOnTellLastWill(player);
    }

    public void TellDeathNote(Player player)
    {
        RaiseOnDeathNote(player);
    }

    public void SetCustomizationsReceived(bool received)
    {
        CustomizationsReceived = received;
    }

    public void Guilty()
    {
        // Uses the base SetGamePhase rather than StartPhase, so the private phase table is not
        // consulted for LastWords.
        SetGamePhase(GameState.Phase.LastWords);
        RaiseOnGuilty(0, 13);
    }

    public void LynchUser()
    {
        RaiseOnPlayerLynched(ActiveGameState.PlayerOnTrial);
    }

    public void Vote(int position, int vote)
    {
        RaiseOnTellJudgmentVotes(position, vote);
    }

    public void DebugChatStrings()
    {
        // The trial position is set first so the trial-related events below are raised while a
        // player is on trial; Players needs an entry at 0 and ActiveGameRules.Roles one at 1.
        ActiveGameState.TrialPosition = 2;
        RaiseOnUserLeftGame(ActiveGameState.Players[0]);

        RaiseOnStringTableMessage(0);
        RaiseOnUserVoted(0, 1);
        RaiseOnUserChangedVote(0, 1, 2);
        RaiseOnUserCanceledVote(0, 2);
        RaiseOnFullMoonNight();
        RaiseOnTellJudgmentVotes(0, 1);
        RaiseOnTellJudgmentVotes(1, 2);
        RaiseOnTellJudgmentVotes(2, 3);
        RaiseOnInnocent(3, 1);
        RaiseOnGuilty(1, 3);
        RaiseOnLookoutNightAbilityMessage(0);
        RaiseOnSpyNightInfo(new int[] { 6, 8 });
        RaiseOnBeingJailed();
        RaiseOnJailedTarget(0, false);
        RaiseOnJudgementVoted(0);
        RaiseOnChangedJudgementVote(0);
        RaiseOnCanceledJudgementVote(0);
        RaiseOnExecutionerCompletedGoal();
        RaiseOnJesterCompletedGoal();
        RaiseOnMayorRevealed(0);
        RaiseOnTellTownAmnesiacChangedRole(ActiveGameRules.Roles[1]);
        RaiseOnTrapperTrapReady(TrapStatus.Building);
        RaiseOnVampiresCanConvert(false);
        RaiseOnVampiresCanConvert(true);
        RaiseOnMediumCommunicating();
        RaiseOnTellJanitorTargetsRole(0);
        RaiseOnTellJanitorTargetsWill(0, "Will Text");
        RaiseOnMafiosoPromoted();
        RaiseOnMafiaPromoted();
        RaiseOnExecutionerConverted();
        RaiseOnMafiaWasJailed(0);
        RaiseOnInvalidName(1);
        RaiseOnInvalidName(2);
        RaiseOnVigilanteKilledTown();
        RaiseOnNotifyUsersOfPrivateMessage(0, 1);
        RaiseOnPrivateMessageCommunicated(0, 1, "Private Message");
        RaiseOnSpyNightAbilityMessage(1, 0);
        RaiseOnSpyNightAbilityMessage(2, 0);
        RaiseOnOneDayBeforeStalemate();
        RaiseOnVampireHunterPromoted();
        RaiseOnVampireVisited(0);
        RaiseOnTrackerNightAbility(0);
        RaiseOnAmbusherNightAbility(0);
        RaiseOnGuardianAngelProtection(0);
        RaiseOnHasNecronomicon(false, 2);
        RaiseOnHasNecronomicon(false, 1);
        RaiseOnHasNecronomicon(true, 0);
        RaiseOnCovenGotNecronomicon(1);
        RaiseOnNecronomiconChangedHands(0, 1);
        List<int> targets = new List<int>();
        targets.Add(0);
        targets.Add(1);
        targets.Add(2);
        RaiseOnPsychicNightAbility(targets);
        List<int> targets2 = new List<int>();
        targets2.Add(0);
        targets2.Add(1);
        RaiseOnPsychicNightAbility(targets2);
        RaiseOnTrapperNightAbility(0);
        RaiseOnPestilenceConversion();
        RaiseOnJuggernautKills(1);
        RaiseOnJuggernautKills(2);
        RaiseOnJuggernautKills(3);
        RaiseOnJuggernautKills(4);
        RaiseOnGuardianAngelPromoted();
        RaiseOnVIPTarget(ActiveGameState.Me.Position);
        // Picks a VIP target other than the local player: with Me at position 0 the target is 1,
        // otherwise it is 0.
        int vipTargetPos = 0;
        if (ActiveGameState.Me.Position == 0)
            vipTargetPos = 1;
        RaiseOnVIPTarget(vipTargetPos);
        RaiseOnLoverTarget(0);
        RaiseOnRivalTarget(0);
        RaiseOnPlagueSpread(0);
    }

    /// <summary>
    /// Maps each phase to the action StartPhase runs after the change event; filled only by the
    /// constructor.
    /// </summary>
    private Dictionary<GameState.Phase, Action> gamePhaseEvents = new Dictionary<GameState.Phase, Action>();
}
