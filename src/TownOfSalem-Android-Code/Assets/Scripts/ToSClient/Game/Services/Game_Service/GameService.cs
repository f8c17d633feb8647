/*
 * Keeps the client's model of a running game in step with the server and sends the local player's
 * actions back to it. The constructor binds server message types to handlers. Each handler casts
 * the message, updates the shared ActiveGameState, ActiveGameRules or ActiveEndGameData, then
 * calls an inherited Raise method so listeners can react. A PickNames message starts a game by
 * replacing ActiveGameState. Most in-game handlers also need the local player (Me), which
 * RoleAndPosition assigns; without it they log a stray-message error and change nothing.
 * End-screen messages then build and update ActiveEndGameData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BMG;

/// <summary>
/// Implements the abstract members of IGameService. State lives in inherited properties
/// (ActiveGameState, ActiveGameRules, ActiveEndGameData, ReportedPlayers, CustomizationsReceived),
/// and every notification goes through inherited Raise methods, so this class only changes state
/// and decides when to notify.
/// </summary>
public class GameService : IGameService
{
    #region Class Variables
    /// <summary>
    /// Carries both directions of traffic. Outgoing client messages are sent through it, and in the
    /// constructor it receives the handler registration for each server message type.
    /// </summary>
    protected INetworkService networkService_ = null;
    /// <summary>
    /// Used only for the warning in OnServerPrivateMessage when a private message has an
    /// unrecognised source type; everything else logs through Unity's Debug.
    /// </summary>
    private IServiceLogger logger_            = null;
    #endregion

    #region Methods
    #region Constructors
    /// <summary>
    /// Registration happens once, here, so every handler below can receive messages as soon as the
    /// service exists, including those that arrive before a game starts. networkService must not be
    /// null, because the first RegisterCallback call dereferences it. Each message type maps to one
    /// handler. The name of the target does not always match the type, for example MafiaTargeting
    /// goes to OnServerFactionTargeting and MafiosoPromotedTellMafia goes to
    /// OnServerMafiosoPromotedUpdateMafia.
    /// </summary>
    public GameService(INetworkService networkService, IServiceLogger logger)
    {
        networkService_ = networkService;
        logger_         = logger;
        // The four customization messages (death animations, characters, pets, houses) all use
        // GetOrCreatePlayerAt. They can therefore arrive in any order and before any names, and
        // the player list grows to fit the highest position seen.
        networkService_.RegisterCallback(Server.MessageType.DeathAnimationsChosen, OnServerDeathAnimationsChosen);
        networkService_.RegisterCallback(Server.MessageType.CharactersChosen, OnServerCharactersChosen);
        networkService_.RegisterCallback(Server.MessageType.PetsChosen, OnServerPetsChosen);
        networkService_.RegisterCallback(Server.MessageType.HousesChosen, OnServerHousesChosen);
        networkService_.RegisterCallback(Server.MessageType.PickNames, OnServerPickNames);
        networkService_.RegisterCallback(Server.MessageType.RoleLotsInfo, OnServerRoleLotsInfo);
        networkService_.RegisterCallback(Server.MessageType.HowManyAbilitiesLeft, OnServerHowManyAbilitiesLeft);
        networkService_.RegisterCallback(Server.MessageType.NamesAndPositions, OnServerNamesAndPositions);
        networkService_.RegisterCallback(Server.MessageType.RoleAndPosition, OnServerRoleAndPosition);
        networkService_.RegisterCallback(Server.MessageType.RoleList, OnServerRoleList);
        networkService_.RegisterCallback(Server.MessageType.FirstDayTransition, OnServerFirstDayTransition);
        networkService_.RegisterCallback(Server.MessageType.StartFirstDay, OnServerStartFirstDay);
        networkService_.RegisterCallback(Server.MessageType.StartNightTransition, OnServerStartNightTransition);
        networkService_.RegisterCallback(Server.MessageType.StartNight, OnServerStartNight);
        networkService_.RegisterCallback(Server.MessageType.StartDayTransition, OnServerStartDayTransition);
        networkService_.RegisterCallback(Server.MessageType.StartDay, OnServerStartDay);
        networkService_.RegisterCallback(Server.MessageType.StartDiscussion, OnServerStartDiscussion);
        networkService_.RegisterCallback(Server.MessageType.StartVoting, OnServerStartVoting);
        networkService_.RegisterCallback(Server.MessageType.StartDefenseTransition, OnServerStartDefenseTransition);
        networkService_.RegisterCallback(Server.MessageType.StartDefense, OnServerStartDefense);
        networkService_.RegisterCallback(Server.MessageType.WhoDiedAndHow, OnServerWhoDiedAndHow);
        networkService_.RegisterCallback(Server.MessageType.TellLastWill, OnServerTellLastWill);
        networkService_.RegisterCallback(Server.MessageType.SomeoneHasWon, OnServerSomeoneHasWon);
        networkService_.RegisterCallback(Server.MessageType.UserVoted, OnServerUserVoted);
        networkService_.RegisterCallback(Server.MessageType.UserChangedVote, OnServerUserChangedVote);
        networkService_.RegisterCallback(Server.MessageType.UserCanceledVote, OnServerUserCanceledVote);
        networkService_.RegisterCallback(Server.MessageType.StartJudgement, OnServerStartJudgement);
        networkService_.RegisterCallback(Server.MessageType.TellJudgementVotes, OnServerTellJudgementVotes);
        networkService_.RegisterCallback(Server.MessageType.JudgementVoted, OnServerJudgementVoted);
        networkService_.RegisterCallback(Server.MessageType.ChangedJudgementVote, OnServerChangedJudgementVote);
        networkService_.RegisterCallback(Server.MessageType.CanceledJudgementVote, OnServerCanceledJudgementVote);
        networkService_.RegisterCallback(Server.MessageType.TrialNotGuilty, OnServerTrialNotGuilty);
        networkService_.RegisterCallback(Server.MessageType.TrialGuilty, OnServerTrialGuilty);
        networkService_.RegisterCallback(Server.MessageType.AfterGameScreenData, OnServerAfterGameScreenData);
        networkService_.RegisterCallback(Server.MessageType.AfterGameScreenChat, OnServerAfterGameScreenChat);
        networkService_.RegisterCallback(Server.MessageType.AfterGameScreenUserInfo, OnServerAfterGameScreenUserInfo);
        networkService_.RegisterCallback(Server.MessageType.UserDisconnected, OnServerUserDisconnected);
        networkService_.RegisterCallback(Server.MessageType.UserLeftGame, OnServerUserLeftGame);
        networkService_.RegisterCallback(Server.MessageType.FullMoonNight, OnServerFullMoonNight);
        networkService_.RegisterCallback(Server.MessageType.StringTableMessage, OnServerStringTableMessage);
        networkService_.RegisterCallback(Server.MessageType.UserChosenName, OnServerUserChosenName);
        networkService_.RegisterCallback(Server.MessageType.LookoutNightAbilityMessage, OnServerLookoutNightAbilityMessage);
        networkService_.RegisterCallback(Server.MessageType.UserDied, OnServerUserDied);
        networkService_.RegisterCallback(Server.MessageType.Resurrection, OnServerResurrection);
        networkService_.RegisterCallback(Server.MessageType.OtherMafia, OnServerOtherMafia);
        networkService_.RegisterCallback(Server.MessageType.TellTownAmnesiacChangedRole, OnServerTellTownAmnesiacChangedRole);
        networkService_.RegisterCallback(Server.MessageType.AmnesiacChangedRole, OnServerAmnesiacChangedRole);
        networkService_.RegisterCallback(Server.MessageType.BroughtBackToLife, OnServerBroughtBackToLife);
        networkService_.RegisterCallback(Server.MessageType.BeingJailed, OnServerBeingJailed);
        networkService_.RegisterCallback(Server.MessageType.JailedTarget, OnServerJailedTarget);
        networkService_.RegisterCallback(Server.MessageType.ExecutionerCompletedGoal, OnServerExecutionerCompletedGoal);
        networkService_.RegisterCallback(Server.MessageType.JesterCompletedGoal, OnServerJesterCompletedGoal);
        networkService_.RegisterCallback(Server.MessageType.MayorRevealed, OnServerMayorRevealed);
        networkService_.RegisterCallback(Server.MessageType.MayorRevealedAndAlreadyVoted, OnServerMayorRevealedAndAlreadyVoted);
        networkService_.RegisterCallback(Server.MessageType.MediumTalkingToUs, OnServerMediumTalkingToUs);
        networkService_.RegisterCallback(Server.MessageType.MediumCommunicating, OnServerMediumCommunicating);
        networkService_.RegisterCallback(Server.MessageType.MafiaTargeting, OnServerFactionTargeting);
        networkService_.RegisterCallback(Server.MessageType.TellJanitorTargetsRole, OnServerTellJanitorTargetsRole);
        networkService_.RegisterCallback(Server.MessageType.TellJanitorTargetsWill, OnServerTellJanitorTargetsWill);
        networkService_.RegisterCallback(Server.MessageType.MafiosoPromoted, OnServerMafiosoPromoted);
        networkService_.RegisterCallback(Server.MessageType.MafiosoPromotedTellMafia, OnServerMafiosoPromotedUpdateMafia);
        networkService_.RegisterCallback(Server.MessageType.MafiaPromoted, OnServerMafiaPromoted);
        networkService_.RegisterCallback(Server.MessageType.MafiaPromotedTellMafia, OnServerMafiaPromotedUpdateMafia);
        networkService_.RegisterCallback(Server.MessageType.ExecutionerConverted, OnServerExecutionerConverted);
        networkService_.RegisterCallback(Server.MessageType.AmnesiacConvertedToMafiaOrWitch, OnServerAmnesiacConvertedToMafiaOrWitch);
        networkService_.RegisterCallback(Server.MessageType.MafiaWasJailed, OnServerMafiaWasJailed);
        networkService_.RegisterCallback(Server.MessageType.InvalidName, OnServerInvalidName);
        networkService_.RegisterCallback(Server.MessageType.LynchUser, OnServerLynchUser);
        networkService_.RegisterCallback(Server.MessageType.DeathNote, OnServerDeathNote);
        networkService_.RegisterCallback(Server.MessageType.ResurrectionSetAlive, OnServerResurrectionSetAlive);
        networkService_.RegisterCallback(Server.MessageType.UserLeftDuringSelection, OnServerUserLeftDuringSelection);
        networkService_.RegisterCallback(Server.MessageType.VigilanteKilledTown, OnServerVigilanteKilledTown);
        networkService_.RegisterCallback(Server.MessageType.NotifyPrivateMessage, OnServerNotifyPrivateMessage);
        networkService_.RegisterCallback(Server.MessageType.PrivateMessage, OnServerPrivateMessage);
        networkService_.RegisterCallback(Server.MessageType.SpyNightAbility, OnServerSpyNightAbility);
        networkService_.RegisterCallback(Server.MessageType.OneDayBeforeStalemate, OnServerOneDayBeforeStalemate);
        networkService_.RegisterCallback(Server.MessageType.FacebookShareAchievement, OnServerFacebookShareAchievement);
        networkService_.RegisterCallback(Server.MessageType.FacebookShareWin, OnServerFacebookShareWin);
        networkService_.RegisterCallback(Server.MessageType.IdentifyMessage, OnServerIdentifyMessage);
        networkService_.RegisterCallback(Server.MessageType.VampirePromoted, OnServerVampirePromoted);
        networkService_.RegisterCallback(Server.MessageType.OtherVampires, OnServerOtherVampires);
        networkService_.RegisterCallback(Server.MessageType.AddVampire, OnServerAddVampire);
        networkService_.RegisterCallback(Server.MessageType.VampiresCanConvert, OnServerVampiresCanConvert);
        networkService_.RegisterCallback(Server.MessageType.VampireDied, OnServerVampireDied);
        networkService_.RegisterCallback(Server.MessageType.VampireHunterPromoted, OnServerVampireHunterPromoted);
        networkService_.RegisterCallback(Server.MessageType.VampireVisitedMessage, OnServerVampireVisited);
        networkService_.RegisterCallback(Server.MessageType.TauntResult, OnServerTauntResult);
        networkService_.RegisterCallback(Server.MessageType.TauntActivated, OnServerTauntActivated);
        networkService_.RegisterCallback(Server.MessageType.TauntConsumed, OnServerTauntConsumed);
        networkService_.RegisterCallback(Server.MessageType.TrackerNightAbility, OnServerTrackerNightAbility);
        networkService_.RegisterCallback(Server.MessageType.AmbusherNightAbility, OnServerAmbusherNightAbility);
        networkService_.RegisterCallback(Server.MessageType.GuardianAngelProtection, OnServerGuardianAngelProtection);
        networkService_.RegisterCallback(Server.MessageType.PirateDuel, OnServerPirateDuel);
        networkService_.RegisterCallback(Server.MessageType.DuelTarget, OnServerDuelTarget);
        networkService_.RegisterCallback(Server.MessageType.PotionMasterPotions, OnServerPotionMasterPotions);
        networkService_.RegisterCallback(Server.MessageType.HasNecronomicon, OnServerHasNecronomicon);
        networkService_.RegisterCallback(Server.MessageType.OtherWitches, OnServerOtherWitches);
        networkService_.RegisterCallback(Server.MessageType.PsychicNightAbility, OnServerPsychicNightAbility);
        networkService_.RegisterCallback(Server.MessageType.TrapperNightAbility, OnServerTrapperNightAbility);
        networkService_.RegisterCallback(Server.MessageType.TrapperTrapReady, OnServerTrapperTrapReady);
        networkService_.RegisterCallback(Server.MessageType.PestilenceConversion, OnServerPestilenceConversion);
        networkService_.RegisterCallback(Server.MessageType.JuggernautKills, OnServerJuggernautKills);
        networkService_.RegisterCallback(Server.MessageType.CovenGotNecronomicon, OnServerCovenGotNecronomicon);
        networkService_.RegisterCallback(Server.MessageType.GuardianAngelPromoted, OnServerGuardianAngelPromoted);
        networkService_.RegisterCallback(Server.MessageType.VIPPlayer, OnServerVIPPlayer);
        networkService_.RegisterCallback(Server.MessageType.PirateDuelOutcome, OnServerPirateDuelOutcome);
        networkService_.RegisterCallback(Server.MessageType.GhoulRotted, OnServerGhoulRotted);
        networkService_.RegisterCallback(Server.MessageType.LoverTarget, OnServerLoverTarget);
        networkService_.RegisterCallback(Server.MessageType.PlagueSpread, OnServerPlagueSpread);
        networkService_.RegisterCallback(Server.MessageType.RivalTarget, OnServerRivalTarget);
        networkService_.RegisterCallback(Server.MessageType.JailorDeathNote, OnServerJailorDeathNote);
        networkService_.RegisterCallback(Server.MessageType.ScrollConsumed, OnServerScrollConsumed);
        networkService_.RegisterCallback(Server.MessageType.SpyNightInfo, OnServerSpyNightInfo);
    }
    #endregion

    #region IGameService
    /// <summary>
    /// Writes into the current ActiveGameState, so that state must already exist. OnServerPickNames
    /// later replaces the whole state and takes the mode from ActiveGameRules.GameModes, so a mode
    /// set here does not survive into a newly started game.
    /// </summary>
    public override void SetGameMode(GameMode mode)
    {
        ActiveGameState.GameMode = mode;
    }

    /// <summary>
    /// OnServerPickNames reads the rules to validate the game mode, and role lookups in many
    /// handlers read them too, so they should be set before a game begins.
    /// </summary>
    public override void SetGameRules(GameRules gameRules)
    {
        ActiveGameRules = gameRules;
    }

    /// <summary>
    /// Grows ActiveGameState.Players so that the index exists, numbering each new Player by its
    /// slot. Example: with 3 players and index 5, players 3, 4 and 5 are added and player 5 is
    /// returned. With index 1 nothing is added and the existing player is returned. A negative
    /// index adds nothing, and then the list indexer throws.
    /// </summary>
    protected Player GetOrCreatePlayerAt(int index)
    {
        for (int i = ActiveGameState.Players.Count; i <= index; i++)
        {
            ActiveGameState.Players.Add(new Player(i));
        }
        return ActiveGameState.Players[index];
    }

    /// <summary>
    /// Every phase change goes through here, so phase-changed listeners always fire before the more
    /// specific event that each handler raises next. Any state a handler updates after this call is
    /// not yet visible to those listeners.
    /// </summary>
    protected void SetGamePhase(GameState.Phase phase)
    {
        ActiveGameState.CurrentPhase = phase;
        RaiseOnGamePhaseChanged();
    }
    #endregion
    #endregion

    #region Game actions
    /// <summary>
    /// Sends the global return-home message, while LeaveEndGame sends the in-game leave message.
    /// Neither changes local state; the client waits for the server's reply.
    /// </summary>
    public override void LeaveGame()
    {
        Client.Global.ReturnHomeMessage message = new Client.Global.ReturnHomeMessage();
        networkService_.SendMessage(message);
    }
    
    public override void LeaveEndGame()
    {
        Client.Game.LeaveGameMessage message = new Client.Game.LeaveGameMessage();
        networkService_.SendMessage(message);
    }

    /// <summary>
    /// Only sends the request. An accepted name comes back as UserChosenName and a rejected one as
    /// InvalidName, and both are handled below.
    /// </summary>
    public override void PickName(string name)
    {
        networkService_.SendMessage(new Client.Game.RequestNameMessage(name));
    }

    /// <summary>
    /// Sets the target with the specified targetId and position
    /// </summary>
    /// <param name="targetId">Identifier for the target (IE first target, second target)</param>
    /// <param name="position">Target position</param>
    /// <param name="preventServerTargetNotification">Prevents the target from being sent to the server. This should only be used when the target is being set based upon a message from the server</param>
    public override void TargetPosition(int targetId, int position, bool preventServerTargetNotification = false)
    {
        // targetId is 1-based, because slot targetId - 1 is written. The local target list changes
        // only when position is a valid player index, but the server messages further down are
        // still sent for any position.
        if (position < ActiveGameState.Players.Count)
        {
            // The list holds more entries than targetId, so later slots exist. CancelTarget clears
            // this slot and all later ones before it is set again. Example: targets [A, B] and
            // targetId 1 cancels both, then sets slot 0.
            if (ActiveGameState.Me.AbilityTargets.Count > targetId)
            {
                CancelTarget(targetId);
            }

            // Pads with nulls so the slot can be assigned. Example: an empty list with targetId 2
            // adds two nulls, then slot 1 is set and slot 0 stays null.
            while (targetId > ActiveGameState.Me.AbilityTargets.Count)
            {
                ActiveGameState.Me.AbilityTargets.Add(null);
            }
            ActiveGameState.Me.AbilityTargets[targetId - 1] = ActiveGameState.Players[position];

            RaiseOnAbilityTargetsChanged(ActiveGameState.Me.AbilityTargets);
        }
        // Only the first two target slots reach the server. For slot 1 the message depends on the
        // phase: DayTargetMessage in any phase except Night, NightTargetMessage at night, and
        // preventServerTargetNotification can suppress it. Slot 2 always sends
        // NightTargetSecondMessage, whatever the phase or the flag. Other slots send nothing.
        if (targetId == 1)
        {
            if (!preventServerTargetNotification)
            {
                if (ActiveGameState.CurrentPhase != GameState.Phase.Night)
                {
                    networkService_.SendMessage(new Client.Game.DayTargetMessage(position));
                }
                else
                {
                    networkService_.SendMessage(new Client.Game.NightTargetMessage(position));
                }
            }
        }
        else if (targetId == 2)
        {
            networkService_.SendMessage(new Client.Game.NightTargetSecondMessage(position));
        }
    }

    /// <summary>
    /// For each slot from targetId up to the current count it calls TargetPosition with position
    /// 29, which for slots 1 and 2 sends that position to the server. It then removes those slots
    /// locally and notifies listeners once. When 29 is not below the player count, TargetPosition
    /// skips the local update and only sends the message. Example: 3 targets and targetId 2 sends
    /// for slots 2 and 3, then removes indices 1 and 2, leaving one target.
    /// </summary>
    public override void CancelTarget(int targetId)
    {
        for (int i = targetId; i <= ActiveGameState.Me.AbilityTargets.Count; i++)
        {
            TargetPosition(i, 29);
        }
        ActiveGameState.Me.AbilityTargets.RemoveRange(targetId - 1, ActiveGameState.Me.AbilityTargets.Count - (targetId - 1));
        RaiseOnAbilityTargetsChanged(ActiveGameState.Me.AbilityTargets);
    }

    /// <summary>
    /// The message is sent before the local VoteTarget is set, so a position outside Players throws
    /// only after the server has been told.
    /// </summary>
    public override void VoteForPlayer(int position)
    {
        networkService_.SendMessage(new Client.Game.VoteTargetMessage(position));
        ActiveGameState.Me.VoteTarget = ActiveGameState.Players[position];
    }

    /// <summary>
    /// Cancelling sends the same VoteTargetMessage again, naming the current target, so the server
    /// receives a cancel as a repeat vote for that player. With no vote recorded, nothing is sent.
    /// </summary>
    public override void CancelVoteForPlayer()
    {
        if (ActiveGameState.Me.VoteTarget != null)
        {
            networkService_.SendMessage(new Client.Game.VoteTargetMessage(ActiveGameState.Me.VoteTarget.Position));
            ActiveGameState.Me.VoteTarget = null;
        }
    }

    /// <summary>
    /// The judgement messages carry no position. The player on trial is already known from
    /// StartDefenseTransition.
    /// </summary>
    public override void JudgeGuilty()
    {
        networkService_.SendMessage(new Client.Game.VoteGuiltyMessage());
    }

    public override void JudgeInnocent()
    {
        networkService_.SendMessage(new Client.Game.VoteInnocentMessage());
    }
    
    /// <summary>
    /// Always stores the will and sends it, even when it has not changed. SetForgedWill below sends
    /// only on a change.
    /// </summary>
    public override void SetLastWill(string will)
    {
        ActiveGameState.Me.MyLastWill = will;

        networkService_.SendMessage(new Client.Game.SendLastWillMessage(will));
    }

    /// <summary>
    /// Compares against ActiveGameState.ForgedWill, which is game-wide rather than stored on Me, so
    /// saving the same text again sends no message.
    /// </summary>
    public override void SetForgedWill(string will)
    {
        if (will != ActiveGameState.ForgedWill)
        {
            ActiveGameState.ForgedWill = will;

            networkService_.SendMessage(new Client.Game.SendForgedWillMessage(will));
        }
    }

    /// <summary>
    /// Any position of -1 or lower is treated as not reported without searching. FindLast only
    /// tests whether a matching entry exists, so duplicate entries do not change the result.
    /// </summary>
    public override bool IsPlayerAlreadyReported(int position)
    {
        bool success = false;
        
        if(position > -1
            && ReportedPlayers.FindLast((f) => { return f.Position == position; }) != null)
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// The name is matched after trimming and ToLower on both sides, so " Bob" and "bob" match. A
    /// trimmed name of two characters or fewer always gives false. accountname must not be null,
    /// because Trim is called on it. Entries with a null AccountName would throw inside the lambda.
    /// </summary>
    public override bool IsPlayerAlreadyReported(string accountname)
    {
        bool success = false;

        if (accountname.Trim().Length > 2
            && ReportedPlayers.FindLast((f) => { return f.AccountName.Trim().ToLower() == accountname.Trim().ToLower(); }) != null)
        {
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Only raises the event so a listener can show the report form. No state changes and nothing
    /// is sent.
    /// </summary>
    public override void RequestEndGameShowReportPlayer(EndGamePartyMemberInfo endGamePartyMemberInfo)
    {
        RaiseOnEndGameRequestShowReportPlayer(endGamePartyMemberInfo);
    }
    
    /// <summary>
    /// Sends the report, then records it locally so the IsPlayerAlreadyReported lookups see it.
    /// Nothing checks for an existing entry first, so reporting the same player twice sends two
    /// messages and adds two entries.
    /// </summary>
    public override void ReportPlayer(ReportedPlayerInfo reportedPlayerInfo)
    {
        Client.Game.SendReportMessage sendReportMessage = new Client.Game.SendReportMessage(
            reportedPlayerInfo.Position,
            reportedPlayerInfo.Reason,
            reportedPlayerInfo.Description
            );

        networkService_.SendMessage(sendReportMessage);

        Debug.LogFormat("Adding player to reported players list: {0}", reportedPlayerInfo.Position);

        ReportedPlayers.Add(reportedPlayerInfo);

        RaiseOnEndGamePlayerReported(reportedPlayerInfo);
    }
    
    /// <summary>
    /// Sends only when the note changes. The current role's NoteType picks the message: Jailor
    /// roles send SendJailorDeathNoteMessage and every other type sends SendDeathNoteMessage.
    /// CurrentRole must be set, so this only works after RoleAndPosition.
    /// </summary>
    public override void SetMurderNote(string note)
    {
        if (ActiveGameState.Me.MurderNote != note)
        {
            ActiveGameState.Me.MurderNote = note;
            DeathNoteType noteType = ActiveGameState.Me.CurrentRole.NoteType;
            switch (noteType)
            {
                case DeathNoteType.Jailor:
                    networkService_.SendMessage(new Client.Game.SendJailorDeathNoteMessage(note));
                    break;
                default:
                    networkService_.SendMessage(new Client.Game.SendDeathNoteMessage(note));
                    break;
            }
        }
    }

    /// <summary>
    /// Changes only the local Graveyard tag and sends nothing; the position overload below forwards
    /// here.
    /// </summary>
    public override void SetPlayerInGraveyard(Player player, bool isInGraveyard)
    {
        if (isInGraveyard)
        {
            player.Tags.Set(PlayerTag.Graveyard);
        }
        else
        {
            player.Tags.Unset(PlayerTag.Graveyard);
        }
    }

    public override void SetPlayerInGraveyard(int position, bool isInGraveyard)
    {
        SetPlayerInGraveyard(ActiveGameState.Players[position], isInGraveyard);
    }

    /// <summary>
    /// BuryCorpse and the tag helpers below are local only. They index Players directly, so the
    /// position must be valid.
    /// </summary>
    public override void BuryCorpse(int position)
    {
        ActiveGameState.Players[position].Tags.Set(PlayerTag.Buried);
    }

    public override void SetPlayerTag(int position, PlayerTag playerTag)
    {
        ActiveGameState.Players[position].Tags.Set(playerTag);
    }

    public override void UnsetPlayerTag(int position, PlayerTag playerTag)
    {
        ActiveGameState.Players[position].Tags.Unset(playerTag);
    }

    /// <summary>
    /// OnServerVIPPlayer uses this to clear a single-holder tag before setting it on one player.
    /// </summary>
    public override void UnsetPlayerTagOnAllPlayers(PlayerTag playerTag)
    {
        foreach (Player player in ActiveGameState.Players)
        {
            player.Tags.Unset(playerTag);
        }
    }

    /// <summary>
    /// The remaining actions pass the choice straight to the server without changing local state.
    /// What each one does becomes visible only through later server messages.
    /// </summary>
    public override void ChoosePotion(PotionMasterPotionType potionType)
    {
        networkService_.SendMessage(new Client.Game.PotionChosenMessage(potionType));
    }

    public override void HypnotistSelection(int choice)
    {
        networkService_.SendMessage(new Client.Game.HypnotistChoiceMessage(choice));
    }
    
    public override void PirateSelection(int attack)
    {
        networkService_.SendMessage(new Client.Game.PirateDuelSelectionMessage(attack));
    }

    /// <summary>
    /// lastServerRequest is passed through unchanged in MafiaTargetMessage next to the position.
    /// </summary>
    public override void SetFactionTarget(int position, int lastServerRequest)
    {
        networkService_.SendMessage(new Client.Game.MafiaTargetMessage(position, lastServerRequest));
    }

    /// <summary>
    /// Unlike TargetPosition, this always sends NightTargetMessage whatever the phase, and it does
    /// not touch AbilityTargets.
    /// </summary>
    public override void SetNightTarget(int position)
    {
        networkService_.SendMessage(new Client.Game.NightTargetMessage(position));
    }

    /// <summary>
    /// The second argument of TauntTargetMessage is always 1 here; it is not set from the caller.
    /// </summary>
    public override void Taunt(int position, int tauntId)
    {
        networkService_.SendMessage(new Client.Game.TauntTargetMessage(position, 1, tauntId));
    }
    #endregion

    #region Server message handlers
    /// <summary>
    /// Marks the start of a game. When the mode is in the rules, a new GameState replaces the old
    /// one, dropping players, phase, counters and role list from the previous game, and the mode
    /// object comes from the rules. An unknown mode raises OnInvalidGameMode and leaves the old
    /// state in place, so the guards used by later handlers may still pass against that old game.
    /// </summary>
    protected void OnServerPickNames(Server.BaseMessage msg)
    {
        Server.PickNamesMessage pickNamesMsg = (Server.PickNamesMessage) msg;
        if (ActiveGameRules.GameModes.ContainsKey(pickNamesMsg.GameMode))
        {
            ActiveGameState           = new GameState();
            ActiveGameState.GameMode  = ActiveGameRules.GameModes[pickNamesMsg.GameMode];

			RaiseOnGameStarted(pickNamesMsg.GameMode);
        }
        else
        {
            RaiseOnInvalidGameMode(pickNamesMsg.GameMode);
        }
    }
    
    protected void OnServerRoleLotsInfo(Server.BaseMessage msg)
    {
        Server.RoleLotsInfoMessage roleMsg = (Server.RoleLotsInfoMessage) msg;
        RaiseOnRoleLotsInfo(roleMsg.RoleLots);
    }
    
    /// <summary>
    /// Each key is a player position and each value is cast to the DeathAnimation enum. Positions
    /// may arrive in any order, because GetOrCreatePlayerAt fills the gaps.
    /// </summary>
    protected void OnServerDeathAnimationsChosen(Server.BaseMessage msg)
    {
        Server.DeathAnimationsChosenMessage deathAnimationMsg = (Server.DeathAnimationsChosenMessage) msg;
        foreach (var deathAnimation in deathAnimationMsg.DeathAnimations)
        {
            GetOrCreatePlayerAt(deathAnimation.Key).DeathAnimation = (DeathAnimation)deathAnimation.Value;
        }
    }

    protected void OnServerCharactersChosen(Server.BaseMessage msg)
    {
        Server.CharactersChosenMessage charMsg = (Server.CharactersChosenMessage) msg;
        foreach (var character in charMsg.Characters)
        {
            GetOrCreatePlayerAt(character.Key).CharacterId = character.Value;
        }
    }

    /// <summary>
    /// Pets are the only customization that sets CustomizationsReceived and raises
    /// OnCustomizationsReceived. Listeners only see every customization applied if the pets message
    /// comes last among the four.
    /// </summary>
    protected void OnServerPetsChosen(Server.BaseMessage msg)
    {
        Server.PetsChosenMessage petMsg = (Server.PetsChosenMessage) msg;
        foreach (var pet in petMsg.Pets)
        {
            GetOrCreatePlayerAt(pet.Key).PetId = pet.Value;
        }
        CustomizationsReceived = true;
        RaiseOnCustomizationsReceived();
    }

    protected void OnServerHousesChosen(Server.BaseMessage msg)
    {
        Server.HousesChosenMessage houseMsg = (Server.HousesChosenMessage) msg;
        foreach (var house in houseMsg.Houses)
        {
            GetOrCreatePlayerAt(house.Key).HouseId = house.Value;
        }
    }
    
    /// <summary>
    /// The count may arrive before the local role is known. In that case it is kept in
    /// cachedAbilitiesRemaining, and OnServerRoleAndPosition copies it onto Me once the role is
    /// assigned. After that, new counts go straight to Me.
    /// </summary>
    protected void OnServerHowManyAbilitiesLeft(Server.BaseMessage msg)
    {
        Server.HowManyAbilitiesLeftMessage HowManyAbilitiesLeftMsg = (Server.HowManyAbilitiesLeftMessage) msg;
        if (ActiveGameState.Me != null && ActiveGameState.Me.CurrentRole != null)
        {
            ActiveGameState.Me.AbilitiesRemaining = HowManyAbilitiesLeftMsg.AbilityCount;
            Debug.LogFormat("Abilities remaining: {0}", ActiveGameState.Me.AbilitiesRemaining);
        }
        else
        {
            ActiveGameState.cachedAbilitiesRemaining = HowManyAbilitiesLeftMsg.AbilityCount;
        }
    }
    
    /// <summary>
    /// Creates the player slot if needed, so names may arrive before or after the customization
    /// messages.
    /// </summary>
    protected void OnServerNamesAndPositions(Server.BaseMessage msg)
    {
        Server.NamesAndPositionsMessage namesAndPositionsMessage = (Server.NamesAndPositionsMessage) msg;
        
        GetOrCreatePlayerAt(namesAndPositionsMessage.Position).Name = namesAndPositionsMessage.PlayerName;
    }
    
    /// <summary>
    /// Assigns Me, which is what IsValidGameRunning checks, so handlers guarded by it only act
    /// after this message. The position must already exist in Players, because direct indexing is
    /// used. The cached ability count is always copied here, so the cached value (or its default)
    /// overwrites whatever Me held.
    /// </summary>
    protected void OnServerRoleAndPosition(Server.BaseMessage msg)
    {
        Server.RoleAndPositionMessage roleAndPositionMessage = (Server.RoleAndPositionMessage) msg;

        ActiveGameState.Me              = ActiveGameState.Players[roleAndPositionMessage.Position];
        ActiveGameState.Me.CurrentRole  = ActiveGameRules.Roles[roleAndPositionMessage.RoleId];
        ActiveGameState.Me.AbilitiesRemaining = ActiveGameState.cachedAbilitiesRemaining;

        // When the server sends a target, that player gets the GoalTarget tag and becomes
        // Me.GoalTarget. Roles tagged GoalTargetIsFixedTarget also keep it as FixedTarget, which
        // OnServerStartDay preserves for those roles only.
        if(roleAndPositionMessage.TargetPosition.HasValue) {
            ActiveGameState.Players[roleAndPositionMessage.TargetPosition.Value].Tags.Set(PlayerTag.GoalTarget);
            ActiveGameState.Me.GoalTarget = ActiveGameState.Players[roleAndPositionMessage.TargetPosition.Value];
            if(ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.GoalTargetIsFixedTarget)) {
                ActiveGameState.Me.FixedTarget = ActiveGameState.Players[roleAndPositionMessage.TargetPosition.Value];
            }
        }
        
        SetGamePhase(GameState.Phase.RoleInfo);
        RaiseOnRoleInfo();
    }
    
    /// <summary>
    /// Roles are appended without clearing. The list starts empty because OnServerPickNames creates
    /// a fresh GameState, so a second RoleList message in the same game would double the list.
    /// </summary>
    protected void OnServerRoleList(Server.BaseMessage msg)
    {
        Server.RoleListMessage roleListMessage = (Server.RoleListMessage) msg;

        foreach (int roleId in roleListMessage.Roles)
        {
            ActiveGameState.RoleList.Add(ActiveGameRules.Roles[roleId]);
        }
        
        RaiseOnRoleList();
    }

    #region Game Transition
    protected void OnServerFirstDayTransition(Server.BaseMessage msg)
    {
        // The phase changes before DayNumber is set to 1, so phase-changed listeners still see the
        // previous day number while OnFirstDayTransition sees 1. Later days are counted by
        // OnServerStartDayTransition, which makes the next day 2.
        if(IsValidGameRunning()) {
            SetGamePhase(GameState.Phase.FirstDayTransition);

            ActiveGameState.DayNumber = 1;
			RaiseOnFirstDayTransition();
        }
        else {
            Debug.LogError("Error in OnServerFirstDayTransition. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Positions and Roles are parallel arrays: entry i of one goes with entry i of the other. Only
    /// known teammates' roles are filled in, and no event is raised.
    /// </summary>
    protected void OnServerOtherMafia(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.OtherMafiaMessage otherMafiaMessage  = (Server.OtherMafiaMessage) msg;
            for(int i = 0; i < otherMafiaMessage.Positions.Length; i++) {
                ActiveGameState.Players[otherMafiaMessage.Positions[i]].CurrentRole = ActiveGameRules.Roles[otherMafiaMessage.Roles[i]];
            }
        }
        else {
            Debug.LogError("Error in OnServerOtherMafia. Possible stray message from previous game?");
        }
    }
    
    /// <summary>
    /// Players recorded by OnServerUserLeftDuringSelection are only marked disconnected now.
    /// Positions not yet in the player list are skipped by the bounds check, so such a leaver stays
    /// marked connected.
    /// </summary>
    protected void OnServerStartFirstDay(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            SetGamePhase(GameState.Phase.FirstDay);
            if (ActiveGameState.LeftDuringSelection != null && ActiveGameState.LeftDuringSelection.Count > 0) {
                for (int i = 0; i < ActiveGameState.LeftDuringSelection.Count; i++) {
                    if (ActiveGameState.LeftDuringSelection[i] < ActiveGameState.Players.Count && ActiveGameState.Players[ActiveGameState.LeftDuringSelection[i]] != null) {
                        ActiveGameState.Players[ActiveGameState.LeftDuringSelection[i]].IsConnected = false;
                    }
                }
            }
			RaiseOnFirstDay ();
        }
        else {
            Debug.LogError("Error in OnServerStartFirstDay. Possible stray message from previous game?");
        }
	}

    /// <summary>
    /// Skips the update in several cases: when the server asks for lobby removal instead, during
    /// the RoleInfo phase, or when the position is outside the player list. Otherwise the player is
    /// marked disconnected. An end-game entry for the same position is switched to Left, so the
    /// after-game screen stays current if this arrives then.
    /// </summary>
    protected void OnServerUserLeftGame(Server.BaseMessage msg)
    {
        Server.UserLeftGameMessage message = (Server.UserLeftGameMessage) msg;
        if (message != null
              && !message.ShouldRemoveFromLobby
              && ActiveGameState != null
              && ActiveGameState.CurrentPhase != GameState.Phase.RoleInfo
              && ActiveGameState.Players != null 
              && message.Position < ActiveGameState.Players.Count 
              && ActiveGameState.Players[message.Position] != null)
        {
            Debug.LogFormat("Player {0} at position {1} left game. Marking as disconnected.", ActiveGameState.Players[message.Position].Name, message.Position);
            ActiveGameState.Players[message.Position].IsConnected = false;

            if (ActiveEndGameData != null)
            {
                EndGamePartyMemberInfo endGameMember = ActiveEndGameData.PartyMemberList.Find((p) => { return p.Position == message.Position; });
                if (endGameMember != null && endGameMember.UserStatus != EndGamePartyMemberStatus.Left)
                {
                    endGameMember.UserStatus = EndGamePartyMemberStatus.Left;
                }
            }

            RaiseOnUserLeftGame(ActiveGameState.Players[message.Position]);
        }
    }

    /// <summary>
    /// Works with or without Me, so disconnects can be applied before the local role is assigned.
    /// Out-of-range positions are ignored without logging. The matching end-game entry is switched
    /// to Disconnected, which differs from the Left status used when a user leaves the game.
    /// </summary>
    protected void OnServerUserDisconnected(Server.BaseMessage msg)
    {
        Server.UserDisconnectedMessage message = (Server.UserDisconnectedMessage) msg;
        if(IsValidGameInitializedWithOrWithoutMe()) {
            if (message != null && message.Position < ActiveGameState.Players.Count && ActiveGameState.Players[message.Position] != null)
            {
                Debug.LogFormat("Player {0} at position {1} disconnected. Marking as disconnected.", ActiveGameState.Players[message.Position].Name, message.Position);
                ActiveGameState.Players[message.Position].IsConnected = false;

                if (ActiveEndGameData != null)
                {
                    EndGamePartyMemberInfo endGameMember = ActiveEndGameData.PartyMemberList.Find((p) => { return p.Position == message.Position; });
                    if (endGameMember != null && endGameMember.UserStatus != EndGamePartyMemberStatus.Disconnected)
                    {
                        endGameMember.UserStatus = EndGamePartyMemberStatus.Disconnected;
                    }
                }

                RaiseOnUserDisconnected(ActiveGameState.Players[message.Position]);
            }
        }
        else {
            Debug.LogError("Error in OnServerUserDisconnected. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Allowed before Me is set so name choices during selection apply, but the position is not
    /// bounds-checked and must already exist in Players.
    /// </summary>
    protected void OnServerUserChosenName(Server.BaseMessage msg)
    {
        if(IsValidGameInitializedWithOrWithoutMe()) {
            Server.UserChosenNameMessage message = (Server.UserChosenNameMessage) msg;
            ActiveGameState.Players[message.Position].Name = message.PlayerName;
            RaiseOnUserChosenName(message.Position, message.PlayerName, message.StringTableId);
        }
        else {
            Debug.LogError("Error in OnServerUserChosenName. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Fills in a fresh PlayerDeathInfo for the dead player, decides whether to reveal their role,
    /// tags cleaned or stoned bodies, and orders the death. Death order comes from pre-incrementing
    /// LatestDeathOrder, so each death gets the next number in arrival order.
    /// </summary>
    protected void OnServerWhoDiedAndHow(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.WhoDiedAndHowMessage message = (Server.WhoDiedAndHowMessage) msg;

            Player playerWhoDied = ActiveGameState.Players[message.Position];
            
            playerWhoDied.DeathInfo = new PlayerDeathInfo();

            // Another player's role is always overwritten, except in one case: the reported role
            // is Cleaned or Stoned, their known role shares Me's faction, and that faction is
            // Mafia, Coven, Vampire or Neutral. Then the teammate's known role is kept. Example: a
            // Mafia client seeing a Mafia teammate cleaned keeps the teammate's real role. When Me
            // dies as Cleaned or Stoned, Me's own role is kept.
            bool shouldSetRole = false;
            if(playerWhoDied.Position != ActiveGameState.Me.Position || (playerWhoDied.Position == ActiveGameState.Me.Position && message.Role != RoleId.Cleaned && message.Role != RoleId.Stoned)) {
                shouldSetRole = true;
                if(playerWhoDied != null && playerWhoDied.CurrentRole != null && ((message.Role == RoleId.Cleaned || message.Role == RoleId.Stoned) 
                        && playerWhoDied.Position != ActiveGameState.Me.Position
                        && playerWhoDied.CurrentRole.Faction == ActiveGameState.Me.CurrentRole.Faction
                        && (ActiveGameState.Me.CurrentRole.Faction == Faction.Mafia || ActiveGameState.Me.CurrentRole.Faction == Faction.Coven || ActiveGameState.Me.CurrentRole.Faction == Faction.Vampire || ActiveGameState.Me.CurrentRole.Faction == Faction.Neutral))) {
                    shouldSetRole = false;
                }
            }
            if(shouldSetRole) {
                playerWhoDied.CurrentRole = ActiveGameRules.Roles[message.Role];
            }
            playerWhoDied.WasLynched = message.WasLynched;
            playerWhoDied.DeathInfo.WasLynched = message.WasLynched;
            playerWhoDied.DeathInfo.How = message.How;
            // The Cleaned and Stoned tags are set whether or not the role was replaced, so the UI
            // can show that state while still knowing a teammate's real role.
            if (message.Role == RoleId.Cleaned) { playerWhoDied.Tags.Set(PlayerTag.Cleaned); }
            if (message.Role == RoleId.Stoned) { playerWhoDied.Tags.Set(PlayerTag.Stoned); }
            playerWhoDied.IsAlive = false;
            playerWhoDied.DeathOrder = ++ActiveGameState.LatestDeathOrder;
            // Lynch deaths are filed under the day phase with DayNumber, and all other deaths
            // under the night phase with NightNumber, so DeathDate only makes sense together with
            // DeathPhase.
            playerWhoDied.DeathPhase = message.WasLynched ? GameState.Phase.Day : GameState.Phase.Night;
            playerWhoDied.DeathDate = message.WasLynched ? ActiveGameState.DayNumber : ActiveGameState.NightNumber;

            RaiseOnPlayerDied(playerWhoDied);
        }
        else {
            Debug.LogError("Error in OnServerWhoDiedAndHow. Possible stray message from previous game?");
        }
    }

    protected void OnServerTellLastWill(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TellLastWillMessage message = (Server.TellLastWillMessage) msg;
            // A message without a will changes nothing and raises nothing, so any LastWill already
            // stored for that player stays.
            if (message.HasLastWill)
            {
                ActiveGameState.Players[message.Position].LastWill = message.WillText;
                RaiseOnTellLastWill(ActiveGameState.Players[message.Position]);
            }
        }
        else {
            Debug.LogError("Error in OnServerTellLastWill. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The FullMoon game tag stays set until OnServerStartDay unsets it.
    /// </summary>
    protected void OnServerFullMoonNight(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            ActiveGameState.Tags.Set(GameTag.FullMoon);
            RaiseOnFullMoonNight();
        }
        else {
            Debug.LogError("Error in OnServerFullMoonNight. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Clears the day's voting before counting the new night. For Night 1, NightNumber is
    /// incremented before the phase change, so listeners see the new number.
    /// </summary>
    protected void OnServerStartNightTransition(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            ResetVoting();
            ActiveGameState.NightNumber++;

            // Roles with DayExpandedAbility keep their day targets through the transition;
            // OnServerStartNight clears them instead. All other roles lose their targets here.
            if (!ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.DayExpandedAbility))
            {
                ActiveGameState.Me.AbilityTargets.Clear();
                RaiseOnAbilityTargetsChanged(ActiveGameState.Me.AbilityTargets);
            }

            // Only a Pirate client clears the duel-target flags. Any DuelTarget message arriving
            // before OnServerStartNight sets a flag again, and OnServerStartNight relies on that.
            if (ActiveGameState.Me.IsPirate())
            {
                foreach (Player player in ActiveGameState.Players)
                {
                    if (player.IsCurrentPirateDuelTarget)
                    {
                        player.IsCurrentPirateDuelTarget = false;
                    }
                }
            }

            SetGamePhase(GameState.Phase.NightTransition);
            RaiseOnNightTransition(ActiveGameState.NightNumber);
        }
        else {
            Debug.LogError("Error in OnServerStartNightTransition. Possible stray message from previous game?");
        }
    }

    protected void OnServerStartNight(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            // The phase is set first, so any TargetPosition call made during the night sends
            // NightTargetMessage for slot 1.
            SetGamePhase(GameState.Phase.Night);

            if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.DayExpandedAbility))
            {
                ActiveGameState.Me.AbilityTargets.Clear();
                RaiseOnAbilityTargetsChanged(ActiveGameState.Me.AbilityTargets);
            }

            // The guardian angel protection and blackmail shown during the day are cleared for
            // every player as the night begins.
            foreach (Player player in ActiveGameState.Players)
            {
                player.Tags.Unset(PlayerTag.GuardianAngelProtection);
                player.Tags.Unset(PlayerTag.Blackmailed);
            }

            // RecentlyDueled is cleared from everyone who is not the current duel target. Because
            // the night transition cleared all flags, only a player named by a DuelTarget message
            // since then keeps the tag.
            if (ActiveGameState.Me.IsPirate())
            {
                foreach (Player player in ActiveGameState.Players)
                {
                    if (!player.IsCurrentPirateDuelTarget)
                    {
                        player.Tags.Unset(PlayerTag.RecentlyDueled);
                    }
                }
            }

            RaiseOnNight(ActiveGameState.NightNumber);
        }
        else {
            Debug.LogError("Error in OnServerStartNight. Possible stray message from previous game?");
        }
    }

    protected void OnServerStartDay(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            // Night targets never carry into the day, whatever the role's tags.
            ActiveGameState.Me.AbilityTargets.Clear();
            RaiseOnAbilityTargetsChanged(ActiveGameState.Me.AbilityTargets);

            // The role block from OnServerBeingJailed or OnServerPirateDuel lasts only until this
            // day starts.
            ActiveGameState.Me.Tags.Unset(PlayerTag.RoleBlocked);

            // A non-Pirate loses RecentlyDueled at dawn. A Pirate's own tags are handled in
            // OnServerStartNight instead.
            if (!ActiveGameState.Me.IsPirate() && ActiveGameState.Me.Tags.IsSet(PlayerTag.RecentlyDueled))
            {
                ActiveGameState.Me.Tags.Unset(PlayerTag.RecentlyDueled);
            }

            // FixedTarget, as set by OnServerJailedTarget, lasts one cycle unless the role keeps
            // its goal target fixed, as set up in OnServerRoleAndPosition.
            if (!ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.GoalTargetIsFixedTarget))
            {
                ActiveGameState.Me.FixedTarget = null;
            }

            ActiveGameState.Tags.Unset(GameTag.FullMoon);

            SetGamePhase(GameState.Phase.Day);
            RaiseOnDay(ActiveGameState.DayNumber);
        }
        else {
            Debug.LogError("Error in OnServerStartDay. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// DayNumber goes up before the phase change, so after Day 1 the next transition reports Day 2.
    /// Dead positions are only marked not alive here. Full death details come separately through
    /// OnServerWhoDiedAndHow, and out-of-range positions are skipped.
    /// </summary>
    protected void OnServerStartDayTransition(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.StartDayTransitionMessage message = (Server.StartDayTransitionMessage)msg;
            ActiveGameState.DayNumber++;

            if (message != null && message.DeadPositions != null)
            {
                foreach (int position in message.DeadPositions)
                {
                    if (position < ActiveGameState.Players.Count && ActiveGameState.Players[position] != null)
                    {
                        ActiveGameState.Players[position].IsAlive = false;
                    }
                }
            }

            SetGamePhase(GameState.Phase.DayTransition);
            RaiseOnDayTransition(ActiveGameState.DayNumber);
        }
        else {
            Debug.LogError("Error in OnServerStartDayTransition. Possible stray message from previous game?");
        }
    }

    protected void OnServerStartDiscussion(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            SetGamePhase(GameState.Phase.Discussion);
            RaiseOnDiscussion();
        }
        else {
            Debug.LogError("Error in OnServerStartDiscussion. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The remaining time is only passed to the listeners, not stored.
    /// </summary>
    protected void OnServerStartVoting(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.StartVotingMessage message = (Server.StartVotingMessage)msg;

            SetGamePhase(GameState.Phase.Voting);
			RaiseOnVoting (message.TimeRemainingSeconds);
        }
        else {
            Debug.LogError("Error in OnServerStartVoting. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Clears the nomination votes and records who is on trial before switching phase, so phase
    /// listeners already see the new TrialPosition and zero vote counts.
    /// </summary>
    protected void OnServerStartDefenseTransition(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.StartDefenseTransitionMessage message = (Server.StartDefenseTransitionMessage)msg;

            ResetVoting();

            ActiveGameState.TrialPosition = message.Position;

            SetGamePhase(GameState.Phase.DefenseTransition);
            RaiseOnDefenseTransition();
        }
        else {
            Debug.LogError("Error in OnServerStartDefenseTransition. Possible stray message from previous game?");
        }
    }
    #endregion

    #region Voting
    /// <summary>
    /// Vote counts are weighted by the server's VoteCount, not counted one per voter. Example: a
    /// vote worth 3 adds 3 to the target's VoteCount. ResetVoting sets every count back to zero.
    /// </summary>
    protected void OnServerUserVoted(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.UserVotedMessage message = (Server.UserVotedMessage)msg;

            ActiveGameState.Players[message.TargetPosition].VoteCount += message.VoteCount;

            RaiseOnUserVoted(message.SourcePosition, message.TargetPosition);
        }
        else {
            Debug.LogError("Error in OnServerUserVoted. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Moves the voter's whole weight from the previous target to the new one. Example: weight 3
    /// from position 2 to 5 leaves position 2 three lower and position 5 three higher, with the
    /// total unchanged.
    /// </summary>
    protected void OnServerUserChangedVote(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.UserChangedVoteMessage message = (Server.UserChangedVoteMessage) msg;

            ActiveGameState.Players[message.PreviousTargetPosition].VoteCount -= message.VoteCount;
            ActiveGameState.Players[message.TargetPosition].VoteCount += message.VoteCount;

            RaiseOnUserChangedVote(message.SourcePosition, message.PreviousTargetPosition, message.TargetPosition);
        }
        else {
            Debug.LogError("Error in OnServerUserChangedVote. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Subtracts the same weight that OnServerUserVoted added, so the counts stay balanced when the
    /// server sends matching weights.
    /// </summary>
    protected void OnServerUserCanceledVote(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.UserCanceledVoteMessage message = (Server.UserCanceledVoteMessage) msg;

            ActiveGameState.Players[message.TargetPosition].VoteCount -= message.VoteCount;

            RaiseOnUserCanceledVote(message.SourcePosition, message.TargetPosition);
        }
        else {
            Debug.LogError("Error in OnServerUserCanceledVote. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The judgement handlers only pass positions and votes to listeners. Only the phase change to
    /// Judgement is stored.
    /// </summary>
    protected void OnServerStartJudgement(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            SetGamePhase(GameState.Phase.Judgement);
            RaiseOnStartJudgement ();
        }
        else {
            Debug.LogError("Error in OnServerStartJudgement. Possible stray message from previous game?");
        }
    }

    protected void OnServerTellJudgementVotes(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TellJudgementVotesMessage message = (Server.TellJudgementVotesMessage)msg;
            RaiseOnTellJudgmentVotes (message.Position, message.Vote);
        }
        else {
            Debug.LogError("Error in OnServerTellJudgementVotes. Possible stray message from previous game?");
        }
    }

    protected void OnServerJudgementVoted(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.JudgementVotedMessage message = (Server.JudgementVotedMessage)msg;

            RaiseOnJudgementVoted (message.Position);
        }
        else {
            Debug.LogError("Error in OnServerJudgementVoted. Possible stray message from previous game?");
        }
    }

    protected void OnServerChangedJudgementVote(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.ChangedJudgementVoteMessage message = (Server.ChangedJudgementVoteMessage)msg;
            RaiseOnChangedJudgementVote (message.Position);
        }
        else {
            Debug.LogError("Error in OnServerChangedJudgement. Possible stray message from previous game?");
        }
    }

    protected void OnServerCanceledJudgementVote(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.CanceledJudgementVoteMessage message = (Server.CanceledJudgementVoteMessage)msg;
            RaiseOnCanceledJudgementVote (message.Position);
        }
        else {
            Debug.LogError("Error in OnServerCancelledJudgement. Possible stray message from previous game?");
        }
    }
    #endregion

    #region Trials
    /// <summary>
    /// A not-guilty result only raises the event and leaves the phase alone. A guilty result below
    /// moves to LastWords.
    /// </summary>
    protected void OnServerTrialNotGuilty(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TrialNotGuiltyMessage message = (Server.TrialNotGuiltyMessage)msg;
            
			RaiseOnInnocent(message.InnocentVoteCount, message.GuiltyVoteCount);
        }
        else {
            Debug.LogError("Error in OnServerTrialNotGuilty. Possible stray message from previous game?");
        }
    }

    protected void OnServerTrialGuilty(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TrialGuiltyMessage message = (Server.TrialGuiltyMessage)msg;

            SetGamePhase(GameState.Phase.LastWords);
			RaiseOnGuilty (message.InnocentVoteCount, message.GuiltyVoteCount);
        }
        else {
            Debug.LogError("Error in OnServerTrialGuilty. Possible stray message from previous game?");
        }
    }
    #endregion

    #region Endgame
    /// <summary>
    /// A message without WinningPositions changes nothing, not even the phase. Winning positions
    /// are indexed directly and must be valid player positions.
    /// </summary>
    protected void OnServerSomeoneHasWon(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.SomeoneHasWonMessage message = (Server.SomeoneHasWonMessage)msg;

            List<Player> winningPlayers = new List<Player>();
            if (message != null && message.WinningPositions != null)
            {
                foreach (int winningPosition in message.WinningPositions)
                {
                    winningPlayers.Add(ActiveGameState.Players[winningPosition]);
                }

                SetGamePhase(GameState.Phase.EndGame);
                RaiseOnGameOver(message.WinningFaction, winningPlayers);
            }
        }
        else {
            Debug.LogError("Error in OnServerSomeoneHasWon. Possible stray message from previous game?");
        }
    }
    #endregion

    #region After Game Screen
    /// <summary>
    /// Replaces any earlier end-game data with the summary from this message. PartyMemberList is
    /// the message's own list object, so status changes made later in OnServerUserLeftGame,
    /// OnServerUserDisconnected and OnServerAfterGameScreenUserInfo are made on it.
    /// </summary>
    protected void OnServerAfterGameScreenData(Server.BaseMessage msg)
    {
        Server.AfterGameScreenDataMessage message = (Server.AfterGameScreenDataMessage)msg;

        ActiveEndGameData = new EndGameData
        {
            GameModeId = message.GameMode,
            ELOChange = message.ELOChange,
            EndGameTimeSeconds = message.EndGameTimeSeconds,
            GameResult = message.GameResult,
            MeritPointsAwarded = message.MeritPointsAwarded,
            WinningGroup = message.WinningGroup,
            PartyMemberList = message.PlayerList
        };
        
        // The local player's entry is found by Me's position and marked Joined. Without a matching
        // entry neither the status nor the draw override is applied, and OnGameClosed is still
        // raised.
        EndGamePartyMemberInfo me = ActiveEndGameData.PartyMemberList.FindLast((f) => { return f.Position == ActiveGameState.Me.Position; });
        if (me != null)
        {
            me.UserStatus = EndGamePartyMemberStatus.Joined;

#region FACTION_DRAW - Force draw result with certain faction voting for one another but not maintaining that vote
            // The draw check reads the rules through GlobalServiceLocator.GameService, not this
            // instance's ActiveGameRules, and passes the winning group with Me's final role.
            if (GlobalServiceLocator.GameService.ActiveGameRules.IsDraw(ActiveEndGameData.WinningGroup, me.FinalRoleId))
            {
                ActiveEndGameData.GameResult = EndGameResult.Draw;
            }
#endregion
        }

        RaiseOnGameClosed();
    }

    protected void OnServerAfterGameScreenChat(Server.BaseMessage msg)
    {
        Server.AfterGameScreenChatMessage message = (Server.AfterGameScreenChatMessage)msg;

        RaiseOnAfterGameScreenChat(message.Position, message.Message);
    }

    /// <summary>
    /// Applies each reported status to the matching party member and raises one event per actual
    /// change. Statuses that are equal, and positions with no entry, are skipped, and nothing
    /// happens before OnServerAfterGameScreenData has created the data.
    /// </summary>
    protected void OnServerAfterGameScreenUserInfo(Server.BaseMessage msg)
    {
        Server.AfterGameScreenUserInfoMessage message = (Server.AfterGameScreenUserInfoMessage)msg;

        Dictionary<int, EndGamePartyMemberStatus> checkUserState = message.UserState;
        if (ActiveEndGameData != null && checkUserState != null)
        {
            foreach (var userState in checkUserState)
            {
                EndGamePartyMemberInfo user = ActiveEndGameData.PartyMemberList.Find((p) => { return p.Position == userState.Key; });
                if (user != null && user.UserStatus != userState.Value)
                {
                    user.UserStatus = userState.Value;

                    RaiseOnEndGamePartyMemberStatusChanged(userState.Key, userState.Value);
                }
            }
        }
    }
    #endregion

    #region Other Messages
    /// <summary>
    /// Besides forwarding the id, the Blackmailed message sets the Blackmailed tag on Me when Me
    /// exists. The tag is cleared at the start of night and by OnServerUserDied.
    /// </summary>
    protected void OnServerStringTableMessage(Server.BaseMessage msg)
    {
        if(IsValidGameInitializedWithOrWithoutMe()) {
            Server.StringTableMessage message = (Server.StringTableMessage)msg;

            if (message.StringTableId == UIStringTable.UITable_Blackmailed && ActiveGameState.Me != null)
            {
                ActiveGameState.Me.Tags.Set(PlayerTag.Blackmailed);
            }

            RaiseOnStringTableMessage(message.StringTableId);
        }
        else {
            Debug.LogError("Error in OnServerStringTableMessage. Possible stray message from previous game?");
        }
    }

    protected void OnServerLookoutNightAbilityMessage(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.LookoutNightAbilityMessage message = (Server.LookoutNightAbilityMessage)msg;
            RaiseOnLookoutNightAbilityMessage (message.Position);
        }
        else {
            Debug.LogError("Error in OnServerLookoutNightAbilityMessage. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The message contents are not read; it only clears Me's Blackmailed tag and notifies
    /// listeners.
    /// </summary>
    protected void OnServerUserDied(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            ActiveGameState.Me.Tags.Unset(PlayerTag.Blackmailed);
            RaiseOnUserDied();
        }
        else {
            Debug.LogError("Error in OnServerUserDied. Possible stray message from previous game?");
        }
    }

    protected void OnServerResurrection(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.ResurrectionMessage message = (Server.ResurrectionMessage)msg;
            RaiseOnResurrection(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerResurrection. Possible stray message from previous game?");
        }
    }

    protected void OnServerSpyNightInfo(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.SpyNightInfoMessage message = (Server.SpyNightInfoMessage)msg;
            RaiseOnSpyNightInfo(message.SpyMessageIds);
        }
        else {
            Debug.LogError("Error in OnServerSpyNightInfo. Possible stray message from previous game?");
        }
    }

    protected void OnServerTellTownAmnesiacChangedRole(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TellTownAmnesiacChangedRoleMessage message = (Server.TellTownAmnesiacChangedRoleMessage) msg;
            RaiseOnTellTownAmnesiacChangedRole (ActiveGameRules.Roles[message.Role]);
        }
        else {
            Debug.LogError("Error in OnServerTellTownAmnesiacChangedRole. Possible stray message from previous game?");
        }
    }

    protected void OnServerBroughtBackToLife(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            RaiseOnBroughtBackToLife();
        }
        else {
            Debug.LogError("Error in OnServerBroughtBackToLife. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Jailing is stored as the RoleBlocked tag on Me, which OnServerStartDay clears.
    /// </summary>
    protected void OnServerBeingJailed(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            ActiveGameState.Me.Tags.Set(PlayerTag.RoleBlocked);

            RaiseOnBeingJailed();
        }
        else {
            Debug.LogError("Error in OnServerBeingJailed. Possible stray message from previous game?");
        }
    }
    
    /// <summary>
    /// Killing a town member sets the JailorKilledTown tag and zero abilities. ConvertToRole
    /// removes that tag if the role later changes. The jailed player becomes FixedTarget, which
    /// OnServerStartDay clears unless the role keeps a fixed goal target.
    /// </summary>
    protected void OnServerJailedTarget(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.JailedTargetMessage message = (Server.JailedTargetMessage)msg;
            if (message.HasKilledTown)
            {
                ActiveGameState.Me.Tags.Set(PlayerTag.JailorKilledTown);
                ActiveGameState.Me.AbilitiesRemaining = 0;
            }
            ActiveGameState.Me.FixedTarget = ActiveGameState.Players[message.Position];
            RaiseOnJailedTarget (message.Position, message.HasKilledTown);
        }
        else {
            Debug.LogError("Error in OnServerJailedTarget. Possible stray message from previous game?");
        }
    }

    protected void OnServerExecutionerCompletedGoal(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            RaiseOnExecutionerCompletedGoal();
        }
        else {
            Debug.LogError("Error in OnServerExecutionerCompletedGoal. Possible stray message from previous game?");
        }
    }

    protected void OnServerJesterCompletedGoal(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            if (msg != null)
            {
                Server.JesterCompletedGoalMessage message = (Server.JesterCompletedGoalMessage)msg;
                                
                // NonInnocentPositions is stored only when both it and Me exist. The event is
                // raised in every case, even for a null message.
                if (message != null && ActiveGameState.Me != null && message != null && message.NonInnocentPositions != null)
                {
                    ActiveGameState.Me.NonInnocentVoters = message.NonInnocentPositions;
                }
            }
            RaiseOnJesterCompletedGoal();
        }
        else {
            Debug.LogError("Error in OnServerJesterCompletedGoal. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// When Me is the revealed player, the abilities drop to zero and Me's role is left as is. Any
    /// other revealed player is given the Mayor role locally. Both get the Revealed tag, which
    /// ConvertToRole clears from Me if Me's role later changes.
    /// </summary>
    protected void OnServerMayorRevealed(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.MayorRevealedMessage message = (Server.MayorRevealedMessage)msg;

            if (message.Position == ActiveGameState.Me.Position)
            {
                ActiveGameState.Me.AbilitiesRemaining = 0;
            }
            else if(ActiveGameState.Players != null) {
                ActiveGameState.Players[message.Position].CurrentRole = ActiveGameRules.Roles[RoleId.Mayor];
            }

            if(ActiveGameState.Players != null) {
                ActiveGameState.Players[message.Position].Tags.Set(PlayerTag.Revealed);
            }

            RaiseOnMayorRevealed(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerMayorRevealed. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Adds 2 to the revealed player's VoteCount and raises no event. This increase is not undone
    /// by OnServerUserCanceledVote or OnServerUserChangedVote, only by ResetVoting.
    /// </summary>
    protected void OnServerMayorRevealedAndAlreadyVoted(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.MayorRevealedAndAlreadyVotedMessage message = (Server.MayorRevealedAndAlreadyVotedMessage)msg;
            ActiveGameState.Players[message.Position].VoteCount += 2;
        }
        else {
            Debug.LogError("Error in OnServerMayorRevealedAndAlreadyVoted. Possible stray message from previous game?");
        }
    }

    protected void OnServerMediumTalkingToUs(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            RaiseOnMediumIsTalkingToUs();
        }
        else {
            Debug.LogError("Error in OnServerMediumTalkingToUs. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The zero abilities apply only when Me is a Medium; the event is raised for any role.
    /// </summary>
    protected void OnServerMediumCommunicating(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            if (ActiveGameState.Me.IsMedium())
            {
                ActiveGameState.Me.AbilitiesRemaining = 0;
            }

            RaiseOnMediumCommunicating();
        }
        else {
            Debug.LogError("Error in OnServerMediumCommunicating. Possible stray message from previous game?");
        }
    }

    protected void OnServerFactionTargeting(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.MafiaTargetingMessage message = (Server.MafiaTargetingMessage)msg;
            RaiseOnFactionTargeting (message.TargetInfo);
        }
        else {
            Debug.LogError("Error in OnServerFactionTargeting. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The role is passed to listeners as sent and is not stored on any player. The will handler
    /// below does store the will on the target player.
    /// </summary>
    protected void OnServerTellJanitorTargetsRole(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.TellJanitorTargetsRoleMessage message = (Server.TellJanitorTargetsRoleMessage)msg;
            RaiseOnTellJanitorTargetsRole(message.Role);
        }
        else {
            Debug.LogError("Error in OnServerTellJanitorTargetsRole. Possible stray message from previous game?");
        }
    }

    protected void OnServerTellJanitorTargetsWill(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.TellJanitorTargetsWillMessage message = (Server.TellJanitorTargetsWillMessage)msg;

            ActiveGameState.Players[message.Position].LastWill = message.Will;

            RaiseOnTellJanitorTargetsWill(message.Position, message.Will);
        }
        else {
            Debug.LogError("Error in OnServerTellJanitorTargetsWill. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The new role comes from RoleConversions keyed by this message's type, not from the message
    /// body. A missing rules object, a missing table or a missing key each log a different error
    /// and leave the role unchanged.
    /// </summary>
    protected void OnServerMafiosoPromoted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            if(ActiveGameRules != null && ActiveGameRules.RoleConversions != null) {

                if(ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType)) {

                    ConvertToRole(ActiveGameRules.RoleConversions[msg.MessageType]);

                    RaiseOnMafiosoPromoted();
                }
                else {
                    Debug.LogErrorFormat("Error in OnServerMafiosoPromoted. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                }
            }
            else {
                Debug.LogError("Error in OnServerMafiosoPromoted. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
            }
        }
        else {
            Debug.LogError("Error in OnServerMafiosoPromoted. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Updates a teammate's role from the same conversion table, keyed by message type. The guards
    /// are checked in order: position range, then rules and table present, then key present, then a
    /// non-null role. Only the first failure is logged.
    /// </summary>
    protected void OnServerMafiosoPromotedUpdateMafia(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.MafiosoPromotedTellMafiaMessage message = (Server.MafiosoPromotedTellMafiaMessage)msg;
            if (message.Position < ActiveGameState.Players.Count)
            {
                if (ActiveGameRules != null && ActiveGameRules.RoleConversions != null)
                {

                    if (ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType))
                    {
                        if (ActiveGameRules.RoleConversions[msg.MessageType] != null)
                        {
                            ActiveGameState.Players[message.Position].CurrentRole = ActiveGameRules.RoleConversions[msg.MessageType];

                            RaiseOnMafiosoPromotedUpdateMafia(message.Position);
                        }
                        else
                        {
                            Debug.LogErrorFormat("Error in OnServerMafiosoPromotedUpdateMafia. ActiveGameRules.RoleConversions for MessageType {0} is null role.", msg.MessageType);
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("Error in OnServerMafiosoPromotedUpdateMafia. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                    }
                }
                else
                {
                    Debug.LogError("Error in OnServerMafiosoPromotedUpdateMafia. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
                }
            }
            else {
                Debug.LogErrorFormat("Error in OnServerMafiosoPromotedUpdateMafia. Message.Position {0} falls outside of the player count {1}", message.Position, ActiveGameState.Players.Count);
            }
        }
        else {
            Debug.LogError("Error in OnServerMafiosoPromotedUpdateMafia. Possible stray message from previous game?");
        }
    }

    protected void OnServerMafiaPromoted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            if(ActiveGameRules != null && ActiveGameRules.RoleConversions != null) {

                if(ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType)) {

                    // After the role conversion, AbilitiesRemaining is set to -1.
                    ConvertToRole(ActiveGameRules.RoleConversions[msg.MessageType]);

                    ActiveGameState.Me.AbilitiesRemaining = -1;

                    RaiseOnMafiaPromoted();
                }
                else {
                    Debug.LogErrorFormat("Error in OnServerMafiaPromoted. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                }
            }
            else {
                Debug.LogError("Error in OnServerMafiaPromoted. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
            }
        }
        else {
            Debug.LogError("Error in OnServerMafiaPromoted. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Follows the same checks as OnServerMafiosoPromotedUpdateMafia, but reads the role once into
    /// a local before testing it for null.
    /// </summary>
    protected void OnServerMafiaPromotedUpdateMafia(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.MafiaPromotedTellMafiaMessage message = (Server.MafiaPromotedTellMafiaMessage)msg;
            if (message.Position < ActiveGameState.Players.Count)
            {
                if (ActiveGameRules != null && ActiveGameRules.RoleConversions != null)
                {

                    if (ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType))
                    {
                        Role role = ActiveGameRules.RoleConversions[msg.MessageType];
                        if (role != null)
                        {
                            ActiveGameState.Players[message.Position].CurrentRole = role;
                            RaiseOnMafiaPromotedUpdateMafia(message.Position);
                        }
                        else
                        {
                            Debug.LogErrorFormat("Error in OnServerMafiaPromotedUpdateMafia. ActiveGameRules.RoleConversions for MessageType {0} is null role.", msg.MessageType);
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("Error in OnServerMafiaPromotedUpdateMafia. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                    }
                }
                else
                {
                    Debug.LogError("Error in OnServerMafiaPromotedUpdateMafia. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
                }
            }
            else {
                Debug.LogErrorFormat("Error in OnServerMafiaPromotedUpdateMafia. Message.Position {0} falls outside of the player count {1}", message.Position, ActiveGameState.Players.Count);
            }
        }
        else {
            Debug.LogError("Error in OnServerMafiaPromotedUpdateMafia. Possible stray message from previous game?");
        }
    }

    protected void OnServerExecutionerConverted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            if(ActiveGameRules != null && ActiveGameRules.RoleConversions != null) {

                if(ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType)) {

                    ConvertToRole(ActiveGameRules.RoleConversions[msg.MessageType]);

                    RaiseOnExecutionerConverted();
                }
                else {
                    Debug.LogErrorFormat("Error in OnServerExecutionerConverted. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                }
            }
            else {
                Debug.LogError("Error in OnServerExecutionerConverted. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
            }
        }
        else {
            Debug.LogError("Error in OnServerExecutionerConverted. Possible stray message from previous game?");
        }
    }

    protected void OnServerAmnesiacChangedRole(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.AmnesiacChangedRoleMessage message = (Server.AmnesiacChangedRoleMessage) msg;

            // For Guardian_Angel and Survivor the goal and fixed targets are set before the
            // conversion. clearTarget is false so ConvertToRole does not remove the goal target
            // just assigned. For other roles any existing goal target is also kept.
            if(message.RoleId == RoleId.Guardian_Angel || message.RoleId == RoleId.Survivor) {
                ActiveGameState.Me.GoalTarget = ActiveGameState.Players[message.TargetId];
                ActiveGameState.Me.GoalTarget.Tags.Set(PlayerTag.GoalTarget);
                ActiveGameState.Me.FixedTarget = ActiveGameState.Players[message.TargetId];
            }
            ConvertToRole(ActiveGameRules.Roles[message.RoleId], false /* Do not unset goal target */);
        }
        else {
            Debug.LogError("Error in OnServerAmnesiacChangedRole. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Applies to another player and does not go through ConvertToRole, so only that player's
    /// CurrentRole changes; none of Me's tags are touched.
    /// </summary>
    protected void OnServerAmnesiacConvertedToMafiaOrWitch(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.AmnesiacConvertedToMafiaOrWitchMessage message = (Server.AmnesiacConvertedToMafiaOrWitchMessage)msg;

            ActiveGameState.Players[message.Position].CurrentRole = ActiveGameRules.Roles[message.RoleId];

            RaiseOnAmnesiacConvertedToMafiaOrWitch(message.Position, message.RoleId);
        }
        else {
            Debug.LogError("Error in OnServerAmnesiacConvertedMafiaOrWitch. Possible stray message from previous game?");
        }
    }

    protected void OnServerMafiaWasJailed(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.MafiaWasJailedMessage message = (Server.MafiaWasJailedMessage)msg;
            RaiseOnMafiaWasJailed(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerMafiaWasJailed. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// No game check, because name rejection can happen before any player state exists.
    /// </summary>
    protected void OnServerInvalidName(Server.BaseMessage msg) {
        Server.InvalidNameMessage message = (Server.InvalidNameMessage)msg;
        RaiseOnInvalidName (message.Reason);
    }

    /// <summary>
    /// Raises with ActiveGameState.PlayerOnTrial and does not change IsAlive; the death itself is
    /// recorded by OnServerWhoDiedAndHow.
    /// </summary>
    protected void OnServerLynchUser(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            RaiseOnPlayerLynched(ActiveGameState.PlayerOnTrial);
        }
        else {
            Debug.LogError("Error in OnServerLynchUser. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Ordinary death notes are stored as text with the Default type. OnServerJailorDeathNote
    /// stores the Jailor variant. Both raise the same OnDeathNote event so listeners read
    /// DeathNoteType to tell them apart.
    /// </summary>
    protected void OnServerDeathNote(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.DeathNoteMessage message = (Server.DeathNoteMessage)msg;
            ActiveGameState.Players[message.Position].DeathNote = message.DeathNote;
            ActiveGameState.Players[message.Position].DeathNoteType = DeathNoteType.Default;
            RaiseOnDeathNote(ActiveGameState.Players[message.Position]);
        }
        else {
            Debug.LogError("Error in OnServerDeathNote. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Marks the player alive again but keeps DeathInfo, DeathOrder and the Cleaned or Stoned tags
    /// from the earlier death.
    /// </summary>
    protected void OnServerResurrectionSetAlive(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.ResurrectionSetAliveMessage message = (Server.ResurrectionSetAliveMessage) msg;
            ActiveGameState.Players[message.Position].IsAlive = true;
            RaiseOnPlayerAlive(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerResurrectionSetAlive. Possible stray message from previous game?");
        }
    }

    protected void OnServerStartDefense(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            SetGamePhase(GameState.Phase.Defense);
            RaiseOnStartDefense();
        }
        else {
            Debug.LogError("Error in OnServerStartDefense. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// There is no game check; ActiveGameState and its LeftDuringSelection list must exist.
    /// Positions are only recorded here and applied as disconnections in OnServerStartFirstDay.
    /// Duplicates are added again without a check.
    /// </summary>
    protected void OnServerUserLeftDuringSelection(Server.BaseMessage msg) {
        Server.UserLeftDuringSelectionMessage message = (Server.UserLeftDuringSelectionMessage) msg;
        if (message != null) {
            ActiveGameState.LeftDuringSelection.Add(message.Position);
            Debug.LogFormat("Added {0} to LeftDuringSelection list.", message.Position);
        }
    }

    protected void OnServerVigilanteKilledTown(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            ActiveGameState.Me.Tags.Set(PlayerTag.VigilanteKilledTown);
            RaiseOnVigilanteKilledTown();
        }
        else {
            Debug.LogError("Error in OnServerVigilanteKilledTown. Possible stray message from previous game?");
        }
    }

    protected void OnServerNotifyPrivateMessage(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.NotifyPrivateMessage message = (Server.NotifyPrivateMessage)msg;
            RaiseOnNotifyUsersOfPrivateMessage(message.FromPosition, message.ToPosition);
        }
        else {
            Debug.LogError("Error in OnServerNotifyPrivateMessage. Possible stray message from previous game?");
        }
    }

    protected void OnServerPrivateMessage(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.PrivateMessage message = (Server.PrivateMessage)msg;
                        
            // SenderMessage and RecipientMessage use a single position, while WhisperMessage also
            // passes Position2. Any other source type raises nothing and logs a warning through
            // logger_.
            switch (message.SourceType)
            {
                case Server.SourceType.SenderMessage:
                    RaiseOnPrivateMessageSent(message.Position, message.Message);
                    break;
                case Server.SourceType.RecipientMessage:
                    RaiseOnPrivateMessageReceived(message.Position, message.Message);
                    break;
                case Server.SourceType.WhisperMessage:
                    RaiseOnPrivateMessageCommunicated(message.Position, message.Position2, message.Message);
                    break;
                default:
                    logger_.LogWarningFormat("[OnServerPrivateMessage] Unknown Source Type", message.SourceType);
                    break;
            }
        }
        else {
            Debug.LogError("Error in OnServerPrivateMessage. Possible stray message from previous game?");
        }
    }

    protected void OnServerSpyNightAbility(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.SpyNightAbilityMessage message = (Server.SpyNightAbilityMessage)msg;
            RaiseOnSpyNightAbilityMessage(message.Type, message.Position);
        }
        else {
            Debug.LogError("Error in OnServerSpyNightAbility. Possible stray message from previous game?");
        }
    }

    protected void OnServerOneDayBeforeStalemate(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            RaiseOnOneDayBeforeStalemate();
        }
        else {
            Debug.LogError("Error in OnServerOneDayBeforeStalemate. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The two share handlers and OnServerIdentifyMessage run without any game check and only
    /// forward the message data.
    /// </summary>
    protected void OnServerFacebookShareAchievement(Server.BaseMessage msg) {
        Server.FacebookShareAchievementMessage message = (Server.FacebookShareAchievementMessage)msg;
        RaiseOnFacebookShareAchievement(message.AchievementId);
    }

    protected void OnServerFacebookShareWin(Server.BaseMessage msg) {
        Server.FacebookShareWinMessage message = (Server.FacebookShareWinMessage)msg;
        RaiseOnFacebookShareWin(message.WinningGroupId);
    }

    protected void OnServerIdentifyMessage(Server.BaseMessage msg) {
        Server.IdentifyMessage message = (Server.IdentifyMessage)msg;
        RaiseOnIdentify(message.Message);
    }

    /// <summary>
    /// Unlike the other promotions, the Vampire role is looked up directly in Roles rather than
    /// through RoleConversions, and no promotion event is raised beyond ConvertToRole's
    /// role-changed event. AbilitiesRemaining is set to -1.
    /// </summary>
    protected void OnServerVampirePromoted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            ConvertToRole(ActiveGameRules.Roles[RoleId.Vampire]);
            ActiveGameState.Me.AbilitiesRemaining = -1;
        }
        else {
            Debug.LogError("Error in OnServerVampirePromoted. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Sets YoungestVampire on flagged entries but never clears it from others, unlike
    /// OnServerAddVampire and OnServerVampireDied, which use SetYoungest.
    /// </summary>
    protected void OnServerOtherVampires(Server.BaseMessage msg) {
        if(IsValidGameInitializedWithOrWithoutMe()) {
            Server.OtherVampiresMessage otherVampiresMessage = (Server.OtherVampiresMessage)msg;
            for(int i = 0; i < otherVampiresMessage.Vampires.Count; i++) {
                Player playerToSetVampire = ActiveGameState.Players[otherVampiresMessage.Vampires[i].Position];

                playerToSetVampire.CurrentRole = ActiveGameRules.Roles[RoleId.Vampire];
                if(otherVampiresMessage.Vampires[i].IsYoungest) {
                    playerToSetVampire.Tags.Set(PlayerTag.YoungestVampire);
                }
            }
        }
        else {
            Debug.LogError("Error in OnServerOtherVampires. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// When the new vampire is the youngest, SetYoungest moves the tag so only that player holds
    /// it.
    /// </summary>
    protected void OnServerAddVampire(Server.BaseMessage msg) {
        if(IsValidGameInitializedWithOrWithoutMe()) {
            Server.AddVampireMessage addVampireMessage = (Server.AddVampireMessage)msg;
            ActiveGameState.Players[addVampireMessage.Position].CurrentRole = ActiveGameRules.Roles[RoleId.Vampire];
            if(addVampireMessage.IsYoungest) {
                SetYoungest(ActiveGameState.Players[addVampireMessage.Position]);
            }
        }
        else {
            Debug.LogError("Error in OnServerAddVampire. Possible stray message from previous game?");
        }
    }

    protected void OnServerVampiresCanConvert(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.VampiresCanConvertMessage message = (Server.VampiresCanConvertMessage)msg;

            if(message.CanConvert) {
                ActiveGameState.Me.Tags.Set(PlayerTag.CanConvert);
            }
            else {
                ActiveGameState.Me.Tags.Unset(PlayerTag.CanConvert);
            }

            RaiseOnVampiresCanConvert(message.CanConvert);
        }
        else {
            Debug.LogError("Error in OnServerVampiresCanConvert. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// A null YoungestPosition clears the tag from every player. A value moves it to exactly that
    /// player.
    /// </summary>
    protected void OnServerVampireDied(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.VampireDiedMessage message = (Server.VampireDiedMessage)msg;
            if(message.YoungestPosition != null) {
                SetYoungest(ActiveGameState.Players[(int)message.YoungestPosition]);
            }
            else {
                SetYoungest(null);
            }
        }
        else {
            Debug.LogError("Error in OnServerVampireDied. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// After the conversion, AbilitiesRemaining is set to 1; it is not taken from the message.
    /// </summary>
    protected void OnServerVampireHunterPromoted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            if(ActiveGameRules != null && ActiveGameRules.RoleConversions != null) {

                if(ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType)) {
                    ConvertToRole(ActiveGameRules.RoleConversions[msg.MessageType]);

                    ActiveGameState.Me.AbilitiesRemaining = 1;

                    RaiseOnVampireHunterPromoted();
                }
                else {
                    Debug.LogErrorFormat("Error in OnServerVampireHunterPromoted. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                }
            }
            else {
                Debug.LogError("Error in OnServerVampireHunterPromoted. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
            }
        }
        else {
            Debug.LogError("Error in OnServerVampireHunterPromoted. Possible stray message from previous game?");
        }
    }

    protected void OnServerVampireVisited(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.VampireVisitedMessage message = (Server.VampireVisitedMessage)msg;
            RaiseOnVampireVisited(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerVampireVisited. Possible stray message from previous game?");
        }
    }

    protected void OnServerTauntResult(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TauntResultMessage message = (Server.TauntResultMessage)msg;
            RaiseOnTauntResult(message.Position, message.SubTarget, message.TauntId, message.Result);
        }
        else {
            Debug.LogError("Error in OnServerTauntResult. Possible stray message from previous game?");
        }
    }

    protected void OnServerTauntActivated(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TauntActivatedMessage message = (Server.TauntActivatedMessage)msg;
            RaiseOnTauntActivated(message.Position, message.SubTarget, message.TauntId);
        }
        else {
            Debug.LogError("Error in OnServerTauntActivated. Possible stray message from previous game?");
        }
    }

    protected void OnServerTauntConsumed(Server.BaseMessage msg)
    {
        if(IsValidGameRunning()) {
            Server.TauntConsumedMessage message = (Server.TauntConsumedMessage)msg;
            RaiseOnTauntConsumed(message.TauntId);
        }
        else {
            Debug.LogError("Error in OnServerTauntConsumed. Possible stray message from previous game?");
        }
    }

    protected void OnServerTrackerNightAbility(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.TrackerNightAbilityMessage message = (Server.TrackerNightAbilityMessage) msg;
            RaiseOnTrackerNightAbility(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerTrackerNightAbility. Possible stray message from previous game?");
        }
    }

    protected void OnServerAmbusherNightAbility(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.AmbusherNightAbilityMessage message = (Server.AmbusherNightAbilityMessage) msg;
            RaiseOnAmbusherNightAbility(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerAmbusherNightAbility. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The protection tag is cleared for everyone when the next night starts.
    /// </summary>
    protected void OnServerGuardianAngelProtection(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.GuardianAngelProtectionMessage message = (Server.GuardianAngelProtectionMessage) msg;
            ActiveGameState.Players[message.Position].Tags.Set(PlayerTag.GuardianAngelProtection);
            RaiseOnGuardianAngelProtection(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerGuardianAngelProtection. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Me is role-blocked unless the current role has RoleblockImmune. In either case Me gets
    /// RecentlyDueled, which OnServerStartDay clears for a non-Pirate.
    /// </summary>
    protected void OnServerPirateDuel(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            if(!ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.RoleblockImmune)) {
                ActiveGameState.Me.Tags.Set(PlayerTag.RoleBlocked);
            }
            ActiveGameState.Me.Tags.Set(PlayerTag.RecentlyDueled);

            RaiseOnPirateDuel();
        }
        else {
            Debug.LogError("Error in OnServerPirateDuel. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Only a Pirate client records IsCurrentPirateDuelTarget, which decides in OnServerStartNight
    /// whose RecentlyDueled tag survives. Every client tags the target as RecentlyDueled.
    /// </summary>
    protected void OnServerDuelTarget(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.DuelTargetMessage duelTargetMessage = (Server.DuelTargetMessage) msg;
            if(ActiveGameState.Me.IsPirate()) {
                ActiveGameState.Players[duelTargetMessage.Position].IsCurrentPirateDuelTarget = true;
            }
            ActiveGameState.Players[duelTargetMessage.Position].Tags.Set(PlayerTag.RecentlyDueled);
            RaiseOnDuelTarget(duelTargetMessage.Position);
        }
        else {
            Debug.LogError("Error in OnServerDuelTarget. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Stores the three cooldowns on Me as sent and raises no event.
    /// </summary>
    protected void OnServerPotionMasterPotions(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.PotionMasterPotionsMessage message = (Server.PotionMasterPotionsMessage)msg;
            ActiveGameState.Me.HealPotionCooldown = message.NightsUntilHealAvailable;
            ActiveGameState.Me.AttackPotionCooldown = message.NightsUntilAttackAvailable;
            ActiveGameState.Me.InvestigatePotionCooldown = message.NightsUntilInvestigateAvailable;
        }
        else {
            Debug.LogError("Error in OnServerPotionMasterPotions. Possible stray message from previous game?");
        }
    }

    protected void OnServerHasNecronomicon(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.HasNecronomiconMessage message = (Server.HasNecronomiconMessage) msg;
            RaiseOnHasNecronomicon(message.HasNecronomicon, message.NightsUntilNecronomicon);
        }
        else {
            Debug.LogError("Error in OnServerHasNecronomicon. Possible stray message from previous game?");
        }
    }

    protected void OnServerOtherWitches(Server.BaseMessage msg) {
        if(IsValidGameInitializedWithOrWithoutMe()) {
            Server.OtherWitchesMessage otherWitchesMessage  = (Server.OtherWitchesMessage) msg;
            for(int i = 0; i < otherWitchesMessage.Positions.Length; i++) {
                ActiveGameState.Players[otherWitchesMessage.Positions[i]].CurrentRole = ActiveGameRules.Roles[otherWitchesMessage.Roles[i]];
            }
        }
        else {
            Debug.LogError("Error in OnServerOtherWitches. Possible stray message from previous game?");
        }
    }

    protected void OnServerPsychicNightAbility(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.PsychicNightAbilityMessage message = (Server.PsychicNightAbilityMessage)msg;
            RaiseOnPsychicNightAbility(message.Positions);
        }
        else {
            Debug.LogError("Error in OnServerPsychicNightAbility. Possible stray message from previous game?");
        }
    }

    protected void OnServerTrapperNightAbility(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.TrapperNightAbilityMessage message = (Server.TrapperNightAbilityMessage) msg;
            RaiseOnTrapperNightAbility(message.RoleId);
        }
        else {
            Debug.LogError("Error in OnServerTrapperNightAbility. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// For the three known statuses, exactly one of TrapReady, TrapSet and TrapBeingBuilt stays
    /// set. Any other status leaves the tags as they were but still raises the event.
    /// </summary>
    protected void OnServerTrapperTrapReady(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.TrapperTrapReadyMessage message = (Server.TrapperTrapReadyMessage) msg;
            switch(message.Status) {
                case TrapStatus.Ready:
                    ActiveGameState.Me.Tags.Set(PlayerTag.TrapReady);
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapBeingBuilt);
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapSet);
                    break;
                case TrapStatus.Set:
                    ActiveGameState.Me.Tags.Set(PlayerTag.TrapSet);
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapBeingBuilt);
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapReady);
                    break;
                case TrapStatus.Building:
                    ActiveGameState.Me.Tags.Set(PlayerTag.TrapBeingBuilt);
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapSet);
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapReady);
                    break;
                default:
                    break;
            }
            RaiseOnTrapperTrapReady(message.Status);
        }
        else {
            Debug.LogError("Error in OnServerTrapperTrapReady. Possible stray message from previous game?");
        }
    }

    protected void OnServerPestilenceConversion(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            if(ActiveGameRules != null && ActiveGameRules.RoleConversions != null) {

                if(ActiveGameRules.RoleConversions.ContainsKey(msg.MessageType)) {

                    ConvertToRole(ActiveGameRules.RoleConversions[msg.MessageType]);

                    RaiseOnPestilenceConversion();
                }
                else {
                    Debug.LogErrorFormat("Error in OnServerPestilenceConversion. ActiveGameRules.RoleConversions does not contain a valid conversion for MessageType: {0}", msg.MessageType);
                }
            }
            else {
                Debug.LogError("Error in OnServerPestilenceConversion. ActiveGameRules or ActiveGameRules.RoleConversions is null.");
            }
        }
        else {
            Debug.LogError("Error in OnServerPestilenceConversion. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// Each value is compared exactly, so only kill counts 1, 2 and 4 change state. Example: 1
    /// removes FullmoonAttack, 2 sets DefenseType.Basic, 4 sets AttackType.Unstoppabled, and 3 only
    /// raises the event.
    /// </summary>
    protected void OnServerJuggernautKills(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.JuggernautKillsMessage message = (Server.JuggernautKillsMessage)msg;
            if(message.Kills == 1) {
                ActiveGameState.Me.Tags.Unset(PlayerTag.FullmoonAttack);
            }
            if(message.Kills == 2) {
                ActiveGameState.Me.DefenseType = DefenseType.Basic;
            }
            if(message.Kills == 4) {
                ActiveGameState.Me.AttackType = AttackType.Unstoppabled;
            }
            RaiseOnJuggernautKills(message.Kills);
        }
        else {
            Debug.LogError("Error in OnServerJuggernautKills. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// On first possession only GainedPosition is read. On a transfer the tag moves from
    /// LostPosition to GainedPosition and a different event is raised.
    /// </summary>
    protected void OnServerCovenGotNecronomicon(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.CovenGotNecronomiconMessage message = (Server.CovenGotNecronomiconMessage)msg;
            if(message.IsFirstPossession) {
                ActiveGameState.Players[message.GainedPosition].Tags.Set(PlayerTag.Necronomicon);
                RaiseOnCovenGotNecronomicon(message.GainedPosition);
            }
            else {
                ActiveGameState.Players[message.GainedPosition].Tags.Set(PlayerTag.Necronomicon);
                ActiveGameState.Players[message.LostPosition].Tags.Unset(PlayerTag.Necronomicon);
                RaiseOnNecronomiconChangedHands(message.LostPosition, message.GainedPosition);
            }
        }
        else {
            Debug.LogError("Error in OnServerCovenGotNecronomicon. Possible stray message from previous game?");
        }
    }

    protected void OnServerGuardianAngelPromoted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            // RoleConversions is indexed without the guards used by the other conversions, so a
            // conversion for this message type must exist. AbilitiesRemaining is then set to 0.
            ConvertToRole(ActiveGameRules.RoleConversions[msg.MessageType]);

            ActiveGameState.Me.AbilitiesRemaining = 0;

            RaiseOnGuardianAngelPromoted();
        }
        else {
            Debug.LogError("Error in OnServerGuardianAngelPromoted. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The VIP tag has one holder: it is cleared from all players before being set on the named
    /// one. Invalid positions are ignored without logging.
    /// </summary>
    protected void OnServerVIPPlayer(Server.BaseMessage msg) {
        if(IsValidGameInitializedWithOrWithoutMe()) {
            Server.VIPPlayerMessage message = (Server.VIPPlayerMessage)msg;
            if (message != null && message.Position < ActiveGameState.Players.Count && ActiveGameState.Players[message.Position] != null)
            {
                UnsetPlayerTagOnAllPlayers(PlayerTag.VIP);

                ActiveGameState.Players[message.Position].Tags.Set(PlayerTag.VIP);

                RaiseOnVIPTarget(message.Position);
            }
        }
        else {
            Debug.LogError("Error in OnServerVIPPlayer. Possible stray message from previous game?");
        }
    }

    protected void OnServerPirateDuelOutcome(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.PirateDuelOutcomeMessage message = (Server.PirateDuelOutcomeMessage) msg;
            RaiseOnPirateDuelOutcome(message.Attack, message.Defense);
        }
        else {
            Debug.LogError("Error in OnServerPirateDuelOutcome. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The Rotten and Infected tags are set with no event raised and are not cleared anywhere in
    /// this class.
    /// </summary>
    protected void OnServerGhoulRotted(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.GhoulRottedMessage message = (Server.GhoulRottedMessage) msg;
            ActiveGameState.Players[message.Position].Tags.Set(PlayerTag.Rotten);
        }
        else {
            Debug.LogError("Error in OnServerGhoulRotted. Possible stray message from previous game?");
        }
    }

    protected void OnServerLoverTarget(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.LoverTargetMessage message = (Server.LoverTargetMessage)msg;
            ActiveGameState.Players[message.Position].Tags.Set(PlayerTag.Lover);
            RaiseOnLoverTarget(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerLoverTarget. Possible stray message from previous game?");
        }
    }

    protected void OnServerPlagueSpread(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.PlagueSpreadMessage message = (Server.PlagueSpreadMessage)msg;
            ActiveGameState.Players[message.Position].Tags.Set(PlayerTag.Infected);
        }
        else {
            Debug.LogError("Error in OnServerPlagueSpread. Possible stray message from previous game?");
        }
    }

    protected void OnServerRivalTarget(Server.BaseMessage msg) {
        if (IsValidGameRunning()) {
            Server.RivalTargetMessage message = (Server.RivalTargetMessage)msg;
            RaiseOnRivalTarget(message.Position);
        }
        else {
            Debug.LogError("Error in OnServerRivalTarget. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// The jailor's Choice is stored as its ToString text, so readers must check DeathNoteType
    /// before reading DeathNote.
    /// </summary>
    protected void OnServerJailorDeathNote(Server.BaseMessage msg) {
        if(IsValidGameRunning()) {
            Server.JailorDeathNoteMessage message = (Server.JailorDeathNoteMessage) msg;
            ActiveGameState.Players[message.Position].DeathNote = message.Choice.ToString();
            ActiveGameState.Players[message.Position].DeathNoteType = DeathNoteType.Jailor;
            RaiseOnDeathNote(ActiveGameState.Players[message.Position]);
        }
        else {
            Debug.LogError("Error in OnServerJailerDeathNote. Possible stray message from previous game?");
        }
    }

    /// <summary>
    /// No game check; negative scroll ids are ignored.
    /// </summary>
    protected void OnServerScrollConsumed(Server.BaseMessage msg) {
        Server.ScrollConsumedMessage ScrollConsumedMessage = (Server.ScrollConsumedMessage)msg;
        if(ScrollConsumedMessage.ScrollId > -1) {
            RaiseOnScrollConsumed(ScrollConsumedMessage.ScrollId);
        }
    }

    /// <summary>
    /// Players are compared by reference, so passing null clears the tag from every player.
    /// </summary>
    private void SetYoungest(Player youngest)
    {
        foreach (Player player in ActiveGameState.Players)
        {
            if (player == youngest)
            {
                player.Tags.Set(PlayerTag.YoungestVampire);
            }
            else
            {
                player.Tags.Unset(PlayerTag.YoungestVampire);
            }
        }
    }

    /// <summary>
    /// The old role's InitialPlayerTags are removed before CurrentRole is replaced. Reversing the
    /// steps would remove the new role's tags instead. The new role's initial tags are not set
    /// here. clearTarget false keeps the goal target, as OnServerAmnesiacChangedRole needs. Me and
    /// its current role must not be null.
    /// </summary>
    private void ConvertToRole(Role role, bool clearTarget = true) {
        if(clearTarget && ActiveGameState.Me.GoalTarget != null) {
            ActiveGameState.Me.GoalTarget.Tags.Unset(PlayerTag.GoalTarget);
            ActiveGameState.Me.GoalTarget = null;
        }
        ActiveGameState.Me.Tags.Unset(PlayerTag.VigilanteKilledTown, PlayerTag.JailorKilledTown, PlayerTag.Revealed, PlayerTag.TrapSet, PlayerTag.TrapReady);
        foreach(PlayerTag playerTag in ActiveGameState.Me.CurrentRole.InitialPlayerTags) {
            ActiveGameState.Me.Tags.Unset(playerTag);
        }
        ActiveGameState.Me.CurrentRole = role;
        RaiseOnRoleChanged(ActiveGameState.Me);
    }

    /// <summary>
    /// Called at the night transition and the defense transition. It needs Me, because VoteTarget
    /// is cleared on it.
    /// </summary>
    private void ResetVoting() {
        foreach (Player player in ActiveGameState.Players) {
            player.VoteCount = 0;
        }
        ActiveGameState.Me.VoteTarget = null;
    }

    /// <summary>
    /// A running game means a state with at least one player and Me assigned, so it holds only
    /// after OnServerRoleAndPosition.
    /// </summary>
    private bool IsValidGameRunning() {
        bool returnValue = (ActiveGameState != null && ActiveGameState.Me != null && ActiveGameState.Players != null && ActiveGameState.Players.Count > 0);
        return returnValue;
    }

    /// <summary>
    /// Skips the Me check, so handlers guarded by this one can act during selection, before the
    /// local role is known.
    /// </summary>
    private bool IsValidGameInitializedWithOrWithoutMe() {
        bool returnValue = (ActiveGameState != null && ActiveGameState.Players != null && ActiveGameState.Players.Count > 0);
        return returnValue;
    }
    #endregion
    #endregion
}
