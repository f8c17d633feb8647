/*
 * Defines a hub of game notifications and commands that a subclass fills in. The subclass
 * implements every abstract command method and calls the protected Raise methods as things happen;
 * each Raise method forwards its arguments unchanged to the matching delegate, so listeners
 * receive exactly what the subclass passed. Every delegate starts as an empty anonymous method, so
 * raising one with no subscribers does nothing instead of throwing. ActiveGameState,
 * ActiveGameRules and ActiveEndGameData are created with the service, and any code holding the
 * service shares those same objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public abstract class IGameService
{
	/// <summary>
	/// The members from here through OnPlayerJoinedGame use the event keyword: outside code can
	/// only add or remove handlers with += and -=, and not even a subclass can invoke them
	/// directly, which is why a Raise method exists for each one.
	/// </summary>
	public event Action OnGameEnabled = delegate
	{
	};

	public event Action OnLoadComplete = delegate
	{
	};

	public event Action<int> OnGameStarted = delegate
	{
	};

	public event Action<int> OnInvalidGameMode = delegate
	{
	};

	public event Action OnCustomizationsReceived = delegate
	{
	};

	public event Action OnGamePhaseChanged = delegate
	{
	};

	public event Action<Player> OnPlayerDied = delegate
	{
	};

	/// <summary>
	/// Handlers receive the same List instance the subclass passed to RaiseOnGameOver, so a handler
	/// that edits it changes what every later handler and the caller see.
	/// </summary>
	public event Action<int, List<Player>> OnGameOver = delegate
	{
	};

	public event Action OnGameClosed = delegate
	{
	};

	public event Action<int, EndGamePartyMemberStatus> OnEndGamePartyMemberStatusChanged = delegate
	{
	};

	public event Action<int, string> OnAfterGameScreenChat = delegate
	{
	};

	public event Action<int> OnStringTableMessage = delegate
	{
	};

	public event Action<int, string, int> OnUserChosenName = delegate
	{
	};

	public event Action<Player> OnPlayerJoinedGame = delegate
	{
	};

	/// <summary>
	/// From OnRoleInfo on, the delegates are plain public fields rather than events: any code
	/// holding the service can invoke them or overwrite them with =, which discards every handler
	/// added earlier, and assigning null makes the matching Raise method throw
	/// NullReferenceException.
	/// </summary>
	public Action OnRoleInfo = delegate
	{
	};

	public Action OnRoleList = delegate
	{
	};

	public Action<Player> OnPlayerLynched = delegate
	{
	};

	public Action OnFirstDay = delegate
	{
	};

	public Action OnFirstDayTransition = delegate
	{
	};

	public Action<int> OnDay = delegate
	{
	};

	public Action<int> OnDayTransition = delegate
	{
	};

	public Action<int> OnNightTransition = delegate
	{
	};

	public Action OnDefenseTransition = delegate
	{
	};

	public Action OnStartDefense = delegate
	{
	};

	public Action<int> OnVoting = delegate
	{
	};

	public Action<int> OnNight = delegate
	{
	};

	public Action OnStartJudgement = delegate
	{
	};

	public Action OnDiscussion = delegate
	{
	};

	/// <summary>
	/// Both counts arrive with innocent votes first and guilty votes second, as RaiseOnGuilty and
	/// RaiseOnInnocent pass them, so handlers must read them in that order.
	/// </summary>
	public Action<int, int> OnGuilty = delegate
	{
	};

	public Action<int, int> OnInnocent = delegate
	{
	};

	public Action<int, int> OnTellJudgmentVotes = delegate
	{
	};

	public Action<int, int> OnUserVoted = delegate
	{
	};

	/// <summary>
	/// Arguments arrive as voter position, previous target, then new target, matching
	/// RaiseOnUserChangedVote.
	/// </summary>
	public Action<int, int, int> OnUserChangedVote = delegate
	{
	};

	public Action<int, int> OnUserCanceledVote = delegate
	{
	};

	public Action OnFullMoonNight = delegate
	{
	};

	public Action<Player> OnTellLastWill = delegate
	{
	};

	public Action<Player> OnDeathNote = delegate
	{
	};

	public Action<Player> OnUserLeftGame = delegate
	{
	};

	public Action<Player> OnUserDisconnected = delegate
	{
	};

	public Action<int> OnLookoutNightAbilityMessage = delegate
	{
	};

	public Action OnUserDied = delegate
	{
	};

	public Action<int> OnPlayerAlive = delegate
	{
	};

	public Action<int> OnResurrection = delegate
	{
	};

	/// <summary>
	/// Carries an array reference, not a copy, so every handler sees the same array the subclass
	/// passed in.
	/// </summary>
	public Action<int[]> OnSpyNightInfo = delegate
	{
	};

	public Action<Role> OnTellTownAmnesiacChangedRole = delegate
	{
	};

	public Action OnBroughtBackToLife = delegate
	{
	};

	public Action OnBeingJailed = delegate
	{
	};

	public Action<int, bool> OnJailedTarget = delegate
	{
	};

	public Action<int> OnJudgementVoted = delegate
	{
	};

	public Action<int> OnChangedJudgementVote = delegate
	{
	};

	public Action<int> OnCanceledJudgementVote = delegate
	{
	};

	public Action OnExecutionerCompletedGoal = delegate
	{
	};

	public Action OnJesterCompletedGoal = delegate
	{
	};

	public Action<int> OnMayorRevealed = delegate
	{
	};

	public Action<FactionTargetInfo> OnFactionTargeting = delegate
	{
	};

	public Action OnDisguiserStoleYourIdentity = delegate
	{
	};

	public Action OnDisguiserChangedIdentity = delegate
	{
	};

	public Action OnMediumIsTalkingToUs = delegate
	{
	};

	public Action OnMediumCommunicating = delegate
	{
	};

	public Action<int> OnTellJanitorTargetsRole = delegate
	{
	};

	public Action<int, string> OnTellJanitorTargetsWill = delegate
	{
	};

	public Action OnMafiosoPromoted = delegate
	{
	};

	public Action<int> OnMafiosoPromotedUpdateMafia = delegate
	{
	};

	public Action OnMafiaPromoted = delegate
	{
	};

	public Action<int> OnMafiaPromotedUpdateMafia = delegate
	{
	};

	public Action OnExecutionerConverted = delegate
	{
	};

	public Action<int, int> OnAmnesiacConvertedToMafiaOrWitch = delegate
	{
	};

	public Action<int> OnMafiaWasJailed = delegate
	{
	};

	public Action<int> OnInvalidName = delegate
	{
	};

	public Action OnVigilanteKilledTown = delegate
	{
	};

	public Action<int, int> OnNotifyUsersOfPrivateMessage = delegate
	{
	};

	public Action<int, string> OnPrivateMessageSent = delegate
	{
	};

	public Action<int, string> OnPrivateMessageReceived = delegate
	{
	};

	public Action<int, int, string> OnPrivateMessageCommunicated = delegate
	{
	};

	public Action<int, int> OnSpyNightAbilityMessage = delegate
	{
	};

	public Action OnOneDayBeforeStalemate = delegate
	{
	};

	public Action<string> OnIdentify = delegate
	{
	};

	public Action OnVampireHunterPromoted = delegate
	{
	};

	public Action<int> OnVampireVisited = delegate
	{
	};

	public Action<int> OnTrackerNightAbility = delegate
	{
	};

	public Action<int> OnAmbusherNightAbility = delegate
	{
	};

	public Action<int> OnGuardianAngelProtection = delegate
	{
	};

	public Action<bool, int> OnHasNecronomicon = delegate
	{
	};

	public Action<List<int>> OnPsychicNightAbility = delegate
	{
	};

	public Action<int> OnTrapperNightAbility = delegate
	{
	};

	public Action<TrapStatus> OnTrapperTrapReady = delegate
	{
	};

	public Action OnPestilenceConversion = delegate
	{
	};

	public Action<int> OnJuggernautKills = delegate
	{
	};

	public Action<int> OnCovenGotNecronomicon = delegate
	{
	};

	/// <summary>
	/// First argument is the position that lost it, second the position that gained it.
	/// </summary>
	public Action<int, int> OnNecronomiconChangedHands = delegate
	{
	};

	public Action OnGuardianAngelPromoted = delegate
	{
	};

	public Action<int> OnVIPTarget = delegate
	{
	};

	public Action<int> OnLoverTarget = delegate
	{
	};

	public Action<int> OnPlagueSpread = delegate
	{
	};

	public Action<int> OnRivalTarget = delegate
	{
	};

	public Action OnPirateDuel = delegate
	{
	};

	public Action<int> OnDuelTarget = delegate
	{
	};

	public Action<Player> OnRoleChanged = delegate
	{
	};

	public Action<PirateDuelAttack, PirateDuelDefense> OnPirateDuelOutcome = delegate
	{
	};

	public Action<List<Player>> OnAbilityTargetsChanged = delegate
	{
	};

	public Action<List<RoleLotInfo>> OnRoleLotsInfo = delegate
	{
	};

	public Action<bool> OnVampiresCanConvert = delegate
	{
	};

	public Action<int> OnScrollConsumed = delegate
	{
	};

	public Action<int, int, int> OnTauntActivated = delegate
	{
	};

	/// <summary>
	/// Takes the same three values as OnTauntActivated with a result value added as the fourth
	/// argument.
	/// </summary>
	public Action<int, int, int, int> OnTauntResult = delegate
	{
	};

	public Action<int> OnTauntConsumed = delegate
	{
	};

	public Action<int> OnFacebookShareAchievement = delegate
	{
	};

	public Action<int> OnFacebookShareWin = delegate
	{
	};

	public Action<EndGamePartyMemberInfo> OnEndGameRequestShowReportPlayer = delegate
	{
	};

	public Action<ReportedPlayerInfo> OnEndGamePlayerReported = delegate
	{
	};

	/// <summary>
	/// One GameState object per service instance; replacing this reference is not seen by code that
	/// kept the old object.
	/// </summary>
	public GameState ActiveGameState = new GameState();

	public GameRules ActiveGameRules = new GameRules();

	/// <summary>
	/// Has no initializer, so it stays null until something assigns it; check it before iterating.
	/// </summary>
	public List<Player> Targets;

	/// <summary>
	/// Starts empty; nothing in this class adds to it.
	/// </summary>
	public List<ReportedPlayerInfo> ReportedPlayers = new List<ReportedPlayerInfo>();

	/// <summary>
	/// Starts false and is never set inside this class; only outside or subclass code changes it.
	/// </summary>
	public bool CustomizationsReceived;

	public EndGameData ActiveEndGameData = new EndGameData();

	/// <summary>
	/// Until assigned it holds default(DateTime), which is DateTime.MinValue, so a countdown read
	/// from it before then lies far in the past.
	/// </summary>
	public DateTime PickNamesEndTime;

	public abstract void SetGameRules(GameRules gameRules);

	public abstract void SetGameMode(GameMode mode);

	public abstract void LeaveGame();

	public abstract void LeaveEndGame();

	public abstract void PickName(string name);

	/// <summary>
	/// The optional last argument defaults to false, so two-argument calls pass false; what it does
	/// is up to each implementation.
	/// </summary>
	public abstract void TargetPosition(int targetId, int position, bool preventServerTargetNotification = false);

	public abstract void CancelTarget(int targetId);

	public abstract void BuryCorpse(int position);

	public abstract void VoteForPlayer(int position);

	public abstract void CancelVoteForPlayer();

	public abstract void JudgeGuilty();

	public abstract void JudgeInnocent();

	public abstract void SetLastWill(string will);

	public abstract void SetMurderNote(string note);

	public abstract void SetForgedWill(string will);

	public abstract void ChoosePotion(PotionMasterPotionType potionType);

	public abstract void HypnotistSelection(int choice);

	public abstract void PirateSelection(int attack);

	public abstract void Taunt(int position, int tauntId);

	/// <summary>
	/// Overloaded by seat position and by account name; each overload is implemented separately by
	/// the subclass.
	/// </summary>
	public abstract bool IsPlayerAlreadyReported(int position);

	public abstract bool IsPlayerAlreadyReported(string accountname);

	public abstract void RequestEndGameShowReportPlayer(EndGamePartyMemberInfo endGamePartyMemberInfo);

	public abstract void ReportPlayer(ReportedPlayerInfo reportedPlayerInfo);

	/// <summary>
	/// Overloaded to take either a Player object or a seat position.
	/// </summary>
	public abstract void SetPlayerInGraveyard(Player player, bool isInGraveyard);

	public abstract void SetPlayerInGraveyard(int position, bool isInGraveyard);

	/// <summary>
	/// Unlike SetNightTarget it also takes a lastServerRequest value, which is passed straight to
	/// the implementation.
	/// </summary>
	public abstract void SetFactionTarget(int position, int lastServerRequest);

	public abstract void SetNightTarget(int position);

	public abstract void SetPlayerTag(int position, PlayerTag playerTag);

	public abstract void UnsetPlayerTag(int position, PlayerTag playerTag);

	public abstract void UnsetPlayerTagOnAllPlayers(PlayerTag playerTag);

	/// <summary>
	/// Public, unlike most Raise methods, so code outside the class hierarchy can trigger this
	/// notification; delegate invocation is synchronous, so every handler runs before this returns,
	/// and an exception in one handler skips the rest and reaches the caller.
	/// </summary>
	public void RaiseOnGameEnabled()
	{
		this.OnGameEnabled();
	}

	/// <summary>
	/// Public for the same reason as RaiseOnGameEnabled; every other Raise method is protected, so
	/// only subclasses can raise those notifications.
	/// </summary>
	public void RaiseOnLoadComplete()
	{
		this.OnLoadComplete();
	}

	protected void RaiseOnGameStarted(int gameMode)
	{
		this.OnGameStarted(gameMode);
	}

	protected void RaiseOnInvalidGameMode(int gameMode)
	{
		this.OnInvalidGameMode(gameMode);
	}

	protected void RaiseOnCustomizationsReceived()
	{
		this.OnCustomizationsReceived();
	}

	/// <summary>
	/// Carries no arguments, so handlers that need the new phase must read shared state such as
	/// ActiveGameState.CurrentPhase, which reflects the change only if it was updated before this
	/// call.
	/// </summary>
	protected void RaiseOnGamePhaseChanged()
	{
		this.OnGamePhaseChanged();
	}

	protected void RaiseOnPlayerDied(Player player)
	{
		this.OnPlayerDied(player);
	}

	/// <summary>
	/// Forwards the winning faction value and the winners list unchanged; the list is shared with
	/// handlers, not copied.
	/// </summary>
	protected void RaiseOnGameOver(int winningFaction, List<Player> winners)
	{
		this.OnGameOver(winningFaction, winners);
	}

	protected void RaiseOnGameClosed()
	{
		this.OnGameClosed();
	}

	protected void RaiseOnEndGamePartyMemberStatusChanged(int position, EndGamePartyMemberStatus status)
	{
		this.OnEndGamePartyMemberStatusChanged(position, status);
	}

	protected void RaiseOnAfterGameScreenChat(int position, string message)
	{
		this.OnAfterGameScreenChat(position, message);
	}

	protected void RaiseOnStringTableMessage(int id)
	{
		this.OnStringTableMessage(id);
	}

	/// <summary>
	/// Passes position, chosen name and string table id through in that order.
	/// </summary>
	protected void RaiseOnUserChosenName(int position, string name, int stringTableId)
	{
		this.OnUserChosenName(position, name, stringTableId);
	}

	protected void RaiseOnPlayerJoinedGame(Player player)
	{
		this.OnPlayerJoinedGame(player);
	}

	protected void RaiseOnRoleInfo()
	{
		this.OnRoleInfo();
	}

	protected void RaiseOnRoleList()
	{
		this.OnRoleList();
	}

	/// <summary>
	/// Receives a Player object, while the vote and judgement notifications below work only with
	/// positions.
	/// </summary>
	protected void RaiseOnPlayerLynched(Player player)
	{
		this.OnPlayerLynched(player);
	}

	protected void RaiseOnFirstDay()
	{
		this.OnFirstDay();
	}

	protected void RaiseOnFirstDayTransition()
	{
		this.OnFirstDayTransition();
	}

	/// <summary>
	/// Forwards the day counter as given; OnDayTransition, OnNightTransition and OnNight likewise
	/// pass their counters unchanged.
	/// </summary>
	protected void RaiseOnDay(int dayNumber)
	{
		this.OnDay(dayNumber);
	}

	protected void RaiseOnDayTransition(int dayNumber)
	{
		this.OnDayTransition(dayNumber);
	}

	protected void RaiseOnNightTransition(int nightNumber)
	{
		this.OnNightTransition(nightNumber);
	}

	protected void RaiseOnDefenseTransition()
	{
		this.OnDefenseTransition();
	}

	protected void RaiseOnStartDefense()
	{
		this.OnStartDefense();
	}

	/// <summary>
	/// Unlike the day and night methods around it, the value passed here is a seconds-remaining
	/// count rather than a day or night counter.
	/// </summary>
	protected void RaiseOnVoting(int secondsRemaining)
	{
		this.OnVoting(secondsRemaining);
	}

	protected void RaiseOnNight(int nightNumber)
	{
		this.OnNight(nightNumber);
	}

	protected void RaiseOnStartJudgement()
	{
		this.OnStartJudgement();
	}

	protected void RaiseOnDiscussion()
	{
		this.OnDiscussion();
	}

	/// <summary>
	/// Innocent count is first and guilty count second; swapping the arguments would swap what
	/// handlers display.
	/// </summary>
	protected void RaiseOnGuilty(int innocentVotes, int guiltyVotes)
	{
		this.OnGuilty(innocentVotes, guiltyVotes);
	}

	protected void RaiseOnInnocent(int innocentVotes, int guiltyVotes)
	{
		this.OnInnocent(innocentVotes, guiltyVotes);
	}

	protected void RaiseOnTellJudgmentVotes(int position, int vote)
	{
		this.OnTellJudgmentVotes(position, vote);
	}

	protected void RaiseOnUserVoted(int sourcePosition, int targetPosition)
	{
		this.OnUserVoted(sourcePosition, targetPosition);
	}

	/// <summary>
	/// Order is voter, previous target, new target; RaiseOnUserVoted and RaiseOnUserCanceledVote
	/// use voter then target.
	/// </summary>
	protected void RaiseOnUserChangedVote(int sourcePosition, int previousPosition, int currentPosition)
	{
		this.OnUserChangedVote(sourcePosition, previousPosition, currentPosition);
	}

	protected void RaiseOnUserCanceledVote(int sourcePosition, int targetPosition)
	{
		this.OnUserCanceledVote(sourcePosition, targetPosition);
	}

	protected void RaiseOnFullMoonNight()
	{
		this.OnFullMoonNight();
	}

	protected void RaiseOnTellLastWill(Player player)
	{
		this.OnTellLastWill(player);
	}

	protected void RaiseOnDeathNote(Player player)
	{
		this.OnDeathNote(player);
	}

	protected void RaiseOnUserLeftGame(Player player)
	{
		this.OnUserLeftGame(player);
	}

	protected void RaiseOnUserDisconnected(Player player)
	{
		this.OnUserDisconnected(player);
	}

	protected void RaiseOnLookoutNightAbilityMessage(int position)
	{
		this.OnLookoutNightAbilityMessage(position);
	}

	protected void RaiseOnUserDied()
	{
		this.OnUserDied();
	}

	protected void RaiseOnPlayerAlive(int position)
	{
		this.OnPlayerAlive(position);
	}

	protected void RaiseOnResurrection(int position)
	{
		this.OnResurrection(position);
	}

	/// <summary>
	/// Passes the array reference through, so a subclass that reuses one array across nights
	/// changes what earlier handlers may still hold.
	/// </summary>
	protected void RaiseOnSpyNightInfo(int[] spyMessageIds)
	{
		this.OnSpyNightInfo(spyMessageIds);
	}

	protected void RaiseOnTellTownAmnesiacChangedRole(Role role)
	{
		this.OnTellTownAmnesiacChangedRole(role);
	}

	protected void RaiseOnBroughtBackToLife()
	{
		this.OnBroughtBackToLife();
	}

	protected void RaiseOnBeingJailed()
	{
		this.OnBeingJailed();
	}

	/// <summary>
	/// Sends the jailed position together with a boolean flag, in that order.
	/// </summary>
	protected void RaiseOnJailedTarget(int position, bool hasKilledTown)
	{
		this.OnJailedTarget(position, hasKilledTown);
	}

	protected void RaiseOnJudgementVoted(int position)
	{
		this.OnJudgementVoted(position);
	}

	protected void RaiseOnChangedJudgementVote(int position)
	{
		this.OnChangedJudgementVote(position);
	}

	protected void RaiseOnCanceledJudgementVote(int position)
	{
		this.OnCanceledJudgementVote(position);
	}

	protected void RaiseOnExecutionerCompletedGoal()
	{
		this.OnExecutionerCompletedGoal();
	}

	protected void RaiseOnJesterCompletedGoal()
	{
		this.OnJesterCompletedGoal();
	}

	protected void RaiseOnMayorRevealed(int position)
	{
		this.OnMayorRevealed(position);
	}

	protected void RaiseOnFactionTargeting(FactionTargetInfo targetInfo)
	{
		this.OnFactionTargeting(targetInfo);
	}

	protected void RaiseOnDisguiserStoleYourIdentity()
	{
		this.OnDisguiserStoleYourIdentity();
	}

	protected void RaiseOnDisguiserChangedIdentity()
	{
		this.OnDisguiserChangedIdentity();
	}

	protected void RaiseOnMediumIsTalkingToUs()
	{
		this.OnMediumIsTalkingToUs();
	}

	protected void RaiseOnMediumCommunicating()
	{
		this.OnMediumCommunicating();
	}

	protected void RaiseOnTellJanitorTargetsRole(int roleId)
	{
		this.OnTellJanitorTargetsRole(roleId);
	}

	/// <summary>
	/// Sends the position and the will text together, so handlers get both in one call.
	/// </summary>
	protected void RaiseOnTellJanitorTargetsWill(int position, string willText)
	{
		this.OnTellJanitorTargetsWill(position, willText);
	}

	protected void RaiseOnMafiosoPromoted()
	{
		this.OnMafiosoPromoted();
	}

	protected void RaiseOnMafiosoPromotedUpdateMafia(int position)
	{
		this.OnMafiosoPromotedUpdateMafia(position);
	}

	protected void RaiseOnMafiaPromoted()
	{
		this.OnMafiaPromoted();
	}

	protected void RaiseOnMafiaPromotedUpdateMafia(int position)
	{
		this.OnMafiaPromotedUpdateMafia(position);
	}

	protected void RaiseOnExecutionerConverted()
	{
		this.OnExecutionerConverted();
	}

	/// <summary>
	/// Position comes first, then the role id.
	/// </summary>
	protected void RaiseOnAmnesiacConvertedToMafiaOrWitch(int position, int roleId)
	{
		this.OnAmnesiacConvertedToMafiaOrWitch(position, roleId);
	}

	protected void RaiseOnMafiaWasJailed(int position)
	{
		this.OnMafiaWasJailed(position);
	}

	protected void RaiseOnInvalidName(int reason)
	{
		this.OnInvalidName(reason);
	}

	protected void RaiseOnVigilanteKilledTown()
	{
		this.OnVigilanteKilledTown();
	}

	protected void RaiseOnNotifyUsersOfPrivateMessage(int fromPosition, int toPosition)
	{
		this.OnNotifyUsersOfPrivateMessage(fromPosition, toPosition);
	}

	protected void RaiseOnPrivateMessageSent(int position, string message)
	{
		this.OnPrivateMessageSent(position, message);
	}

	protected void RaiseOnPrivateMessageReceived(int position, string message)
	{
		this.OnPrivateMessageReceived(position, message);
	}

	protected void RaiseOnPrivateMessageCommunicated(int fromPosition, int toPosition, string message)
	{
		this.OnPrivateMessageCommunicated(fromPosition, toPosition, message);
	}

	/// <summary>
	/// The type value comes before the position; handlers must not read them the other way round.
	/// </summary>
	protected void RaiseOnSpyNightAbilityMessage(int type, int position)
	{
		this.OnSpyNightAbilityMessage(type, position);
	}

	protected void RaiseOnOneDayBeforeStalemate()
	{
		this.OnOneDayBeforeStalemate();
	}

	protected void RaiseOnIdentify(string data)
	{
		this.OnIdentify(data);
	}

	protected void RaiseOnVampireHunterPromoted()
	{
		this.OnVampireHunterPromoted();
	}

	protected void RaiseOnVampireVisited(int position)
	{
		this.OnVampireVisited(position);
	}

	protected void RaiseOnTrackerNightAbility(int position)
	{
		this.OnTrackerNightAbility(position);
	}

	protected void RaiseOnAmbusherNightAbility(int position)
	{
		this.OnAmbusherNightAbility(position);
	}

	protected void RaiseOnGuardianAngelProtection(int position)
	{
		this.OnGuardianAngelProtection(position);
	}

	/// <summary>
	/// Sends the boolean first and the nights count second.
	/// </summary>
	protected void RaiseOnHasNecronomicon(bool hasNecronomicon, int nightsUntilNecronomicon)
	{
		this.OnHasNecronomicon(hasNecronomicon, nightsUntilNecronomicon);
	}

	/// <summary>
	/// Passes the List reference, not a copy, so handlers share it with the subclass.
	/// </summary>
	protected void RaiseOnPsychicNightAbility(List<int> positions)
	{
		this.OnPsychicNightAbility(positions);
	}

	protected void RaiseOnTrapperNightAbility(int eventData)
	{
		this.OnTrapperNightAbility(eventData);
	}

	protected void RaiseOnTrapperTrapReady(TrapStatus status)
	{
		this.OnTrapperTrapReady(status);
	}

	protected void RaiseOnPestilenceConversion()
	{
		this.OnPestilenceConversion();
	}

	protected void RaiseOnJuggernautKills(int kills)
	{
		this.OnJuggernautKills(kills);
	}

	protected void RaiseOnCovenGotNecronomicon(int position)
	{
		this.OnCovenGotNecronomicon(position);
	}

	/// <summary>
	/// Lost position first, gained position second.
	/// </summary>
	protected void RaiseOnNecronomiconChangedHands(int lostPosition, int gainedPosition)
	{
		this.OnNecronomiconChangedHands(lostPosition, gainedPosition);
	}

	protected void RaiseOnGuardianAngelPromoted()
	{
		this.OnGuardianAngelPromoted();
	}

	protected void RaiseOnVIPTarget(int position)
	{
		this.OnVIPTarget(position);
	}

	protected void RaiseOnLoverTarget(int position)
	{
		this.OnLoverTarget(position);
	}

	protected void RaiseOnPlagueSpread(int position)
	{
		this.OnPlagueSpread(position);
	}

	protected void RaiseOnRivalTarget(int position)
	{
		this.OnRivalTarget(position);
	}

	protected void RaiseOnPirateDuel()
	{
		this.OnPirateDuel();
	}

	protected void RaiseOnDuelTarget(int position)
	{
		this.OnDuelTarget(position);
	}

	protected void RaiseOnRoleChanged(Player player)
	{
		this.OnRoleChanged(player);
	}

	/// <summary>
	/// Passes the attack choice then the defense choice, matching the order of the
	/// OnPirateDuelOutcome type parameters.
	/// </summary>
	protected void RaiseOnPirateDuelOutcome(PirateDuelAttack attack, PirateDuelDefense defense)
	{
		this.OnPirateDuelOutcome(attack, defense);
	}

	/// <summary>
	/// Handlers receive the exact List passed in; this is separate from the Targets field, which
	/// this method does not touch.
	/// </summary>
	protected void RaiseOnAbilityTargetsChanged(List<Player> abilityTargets)
	{
		this.OnAbilityTargetsChanged(abilityTargets);
	}

	protected void RaiseOnRoleLotsInfo(List<RoleLotInfo> roleLotInfo)
	{
		this.OnRoleLotsInfo(roleLotInfo);
	}

	protected void RaiseOnVampiresCanConvert(bool canConvert)
	{
		this.OnVampiresCanConvert(canConvert);
	}

	protected void RaiseOnScrollConsumed(int scrollId)
	{
		this.OnScrollConsumed(scrollId);
	}

	/// <summary>
	/// Arguments are position, sub-target and taunt id; RaiseOnTauntResult adds a result value
	/// after these three.
	/// </summary>
	protected void RaiseOnTauntActivated(int position, int subTarget, int tauntId)
	{
		this.OnTauntActivated(position, subTarget, tauntId);
	}

	protected void RaiseOnTauntResult(int position, int subTarget, int tauntId, int result)
	{
		this.OnTauntResult(position, subTarget, tauntId, result);
	}

	protected void RaiseOnTauntConsumed(int tauntId)
	{
		this.OnTauntConsumed(tauntId);
	}

	protected void RaiseOnFacebookShareAchievement(int achievementId)
	{
		this.OnFacebookShareAchievement(achievementId);
	}

	protected void RaiseOnFacebookShareWin(int winningGroupId)
	{
		this.OnFacebookShareWin(winningGroupId);
	}

	protected void RaiseOnEndGameRequestShowReportPlayer(EndGamePartyMemberInfo endGamePartyMemberInfo)
	{
		this.OnEndGameRequestShowReportPlayer(endGamePartyMemberInfo);
	}

	/// <summary>
	/// Forwards the same ReportedPlayerInfo object, and does not add it to ReportedPlayers.
	/// </summary>
	protected void RaiseOnEndGamePlayerReported(ReportedPlayerInfo reportedPlayerInfo)
	{
		this.OnEndGamePlayerReported(reportedPlayerInfo);
	}
}
