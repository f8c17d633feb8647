/*
 * Extends the action panel with a cause-of-death line for dead targets, recomputed after the base
 * class on every SetTarget and UpdatePanel. A lynched player reads as hanged. Otherwise each
 * killer id in the death info is looked up in the active rules' killers, and each killer is listed
 * once, bold and in its name color. An empty result reads as suicide.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicActionPanelController : ActionPanelController
{
    public GameObject CauseOfDeathPanelGO;
    public TMPro.TextMeshProUGUI CauseOfDeathLabel;

    public override void SetTarget(Target target)
    {
        base.SetTarget(target);
        SetCauseOfDeath();
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();
        SetCauseOfDeath();
    }

    private void SetCauseOfDeath()
    {
        if (!target_.Player.IsAlive)
        {
            CauseOfDeathPanelGO.SetActive(true);

            var causesOfDeath = string.Empty;

            // With no DeathInfo the panel is shown, but the label keeps whatever text it had
            // before.
            if (target_.Player.DeathInfo != null)
            {
                if (target_.Player.WasLynched)
                {
                    causesOfDeath = l10n("GUI_HANGED");
                }
                else
                {
                    if (target_.Player.DeathInfo.How.Count > 0)
                    {
                        Dictionary<int, Killer> killers = GlobalServiceLocator.GameService.ActiveGameRules.Killers;
                        // Ids missing from the killers table, null killers and killers without a
                        // name are skipped.
                        foreach (var how in target_.Player.DeathInfo.How)
                        {
                            if (killers.ContainsKey(how))
                            {
                                var killer = killers[how];
                                if (killer != null && !string.IsNullOrEmpty(killer.Name))
                                {
                                    string killerName = string.Format("<color=#{0}><b>{1}</b></color>",
                                        ColorUtility.ToHtmlStringRGB(killer.NameColor),
                                        killer.Name);

                                    // skip already listed killers
                                    if (!causesOfDeath.Contains(killerName)) { 
                                        // The duplicate check matches the whole formatted tag, so
                                        // How [4, 7, 4] with named killers A and B yields "A, B".
                                        causesOfDeath += causesOfDeath.Length > 0 ?
                                            string.Format(", {0}",killerName) :
                                            killerName;
                                    }
                                }
                            }
                        }

                    }

                    if (causesOfDeath.Length < 1)
                    {
                        causesOfDeath = l10n("GUI_SUICIDE");
                    }
                }

                // The final text is the localized cause-of-death label, a colon, then the list or
                // the suicide text.
                CauseOfDeathLabel.SetText(string.Format("{0}: {1}", l10n("GUI_CAUSE_OF_DEATH"), causesOfDeath));
            }
        }
        else
        {
            // Living targets show no cause-of-death panel.
            CauseOfDeathPanelGO.SetActive(false);
        }
    }

}
