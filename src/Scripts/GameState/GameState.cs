/*
 * Holds the client's view of one match: current phase, local player, seated players, role list,
 * day and night counters, and trial and death bookkeeping. The phase helpers decide what is
 * allowed from CurrentPhase alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameState
{
	public enum Phase
	{
		PickNames,
		RoleInfo,
		FirstDayTransition,
		FirstDay,
		NightTransition,
		Night,
		Day,
		DayTransition,
		Discussion,
		Voting,
		DefenseTransition,
		Defense,
		Judgement,
		Innocent,
		LastWords,
		EndGame,
		/// <summary>
		/// Initial and Lobby are aliases with the same value as PickNames, so comparing or
		/// switching on any of the three matches the same phase.
		/// </summary>
		Initial = PickNames,
		Lobby = PickNames
	}

	public GameMode GameMode;

	public Phase CurrentPhase;

	public Player Me;

	public List<Player> FactionMembers = new List<Player>();

	public List<Player> Players = new List<Player>();

	public List<Role> RoleList = new List<Role>();

	/// <summary>
	/// Indexes Players with TrialPosition, which the constructor sets to -1, so reading this before
	/// a valid position is stored throws ArgumentOutOfRangeException.
	/// </summary>
	public Player PlayerOnTrial => Players[TrialPosition];

	public int NightNumber;

	public int DayNumber;

	public List<int> LeftDuringSelection;

	public int TrialPosition;

	public int LatestDeathOrder;

	public TagSet<GameTag> Tags;

	public int cachedAbilitiesRemaining;

	public string ForgedWill;

	public GameState()
	{
		LeftDuringSelection = new List<int>();
		Tags = new TagSet<GameTag>();
		TrialPosition = -1;
		LatestDeathOrder = -1;
		cachedAbilitiesRemaining = -1;
		ForgedWill = string.Empty;
	}

	public bool InDayAbilityPhase()
	{
		if (CurrentPhase != Phase.FirstDay && CurrentPhase != Phase.Discussion && CurrentPhase != Phase.Voting && CurrentPhase != Phase.DefenseTransition && CurrentPhase != Phase.Defense && CurrentPhase != Phase.Judgement && CurrentPhase != Phase.Innocent && CurrentPhase != Phase.LastWords)
		{
			return false;
		}
		return true;
	}

	public bool InDayExpandedAbilityPhase()
	{
		// Widens InDayAbilityPhase by NightTransition alone; for example Voting and
		// NightTransition give true, while Night gives false.
		if (!InDayAbilityPhase())
		{
			return CurrentPhase == Phase.NightTransition;
		}
		return true;
	}

	public bool InNightAbilityPhase()
	{
		return CurrentPhase == Phase.Night;
	}

	public bool IsInTauntableDayPhase()
	{
		return CurrentPhase == Phase.Discussion;
	}

	public bool IsInTauntableNightPhase()
	{
		return CurrentPhase == Phase.Night;
	}

	public bool IsInTauntablePhase()
	{
		if (!IsInTauntableDayPhase())
		{
			return IsInTauntableNightPhase();
		}
		return true;
	}
}
