/*
 * Adds tooltips to the timer panel. Localized names for the phases with a tooltip are looked up
 * once in Start and kept in a dictionary. SetPhase copies the matching one to the phase tooltip.
 * The music and effects refresh overrides set their tooltips to the action the next click
 * performs.
 */
using UnityEngine;

public class BigTimerPanelController : TimerPanelController
{
	[Header("Tooltip")]
	public TooltipTrigger PhaseTooltipTrigger;
	public TooltipTrigger EffectsTooltip;
	public TooltipTrigger MusicTooltip;

	protected PhaseTooltipDictionary PhaseTooltips;

    protected override void Start()
    {
		// Strings are looked up once here, before base.Start, so the dictionary exists before any
		// SetPhase call made during base setup.
		PhaseTooltips = new PhaseTooltipDictionary();
		// FirstDay and Day share the same label.
		PhaseTooltips.Add(GameState.Phase.FirstDay, l10n("GUI_DAY"));
		PhaseTooltips.Add(GameState.Phase.Day, l10n("GUI_DAY"));
		PhaseTooltips.Add(GameState.Phase.Discussion, l10n("GUI_DISCUSSION"));
		PhaseTooltips.Add(GameState.Phase.Voting, l10n("GUI_VOTING"));
		PhaseTooltips.Add(GameState.Phase.Judgement, l10n("GUI_JUDGEMENT"));
		PhaseTooltips.Add(GameState.Phase.Defense, l10n("GUI_DEFENSE"));
		PhaseTooltips.Add(GameState.Phase.LastWords, l10n("GUI_LAST_WORDS"));
		PhaseTooltips.Add(GameState.Phase.Night, l10n("GUI_NIGHT"));
		PhaseTooltips.Add(GameState.Phase.EndGame, l10n("GUI_GAMEOVER"));

        base.Start();
    }

	public override void SetPhase(GameState.Phase phase)
	{
		base.SetPhase(phase);

		// Phases missing from the dictionary, such as Initial, leave the previous tooltip text
		// unchanged.
		if (PhaseTooltips.ContainsKey(phase))
		{
			PhaseTooltipTrigger.NonLocalizedString = PhaseTooltips[phase];
		}
	}

	protected override void RefreshMusicUI(bool isMuted)
	{
		base.RefreshMusicUI(isMuted);

		// The tooltip names the opposite of the current state: when muted it offers to unmute.
		MusicTooltip.NonLocalizedString = isMuted ? l10n("GUI_UNMUTE_MUSIC") : l10n("GUI_MUTE_MUSIC");
	}

	protected override void RefreshEffectsUI(bool isMuted)
	{
		base.RefreshEffectsUI(isMuted);

		EffectsTooltip.NonLocalizedString = isMuted ? l10n("GUI_UNMUTE_EFFECTS") : l10n("GUI_MUTE_EFFECTS");
	}
}
