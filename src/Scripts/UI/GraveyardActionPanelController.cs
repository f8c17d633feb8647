/*
 * Extends the base action panel with a cause-of-death label for dead targets. The label is
 * refreshed both when the target changes and whenever the panel updates, so it follows changes to
 * the target's death info.
 */
using System.Collections.Generic;

using TMPro;
using UnityEngine;

public class GraveyardActionPanelController : BaseActionPanelController 
{
    
    #region Serialized Members

    public TextMeshProUGUI CauseOfDeathLabel;
    
    #endregion
    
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

    #region Helper Functions
    
    private void SetCauseOfDeath()
    {
        // The label is written only when the target's player is dead and has DeathInfo; otherwise
        // it keeps its earlier text.
        if (target_ != null && target_.Player != null && target_.Player.IsAlive == false) {
            string causeText = string.Empty;

            if (target_.Player.DeathInfo != null) {
                // A lynched player shows the hanged text, and killer ids are not consulted.
                if (target_.Player.WasLynched) {
                    causeText = l10n("GUI_HANGED");
                }
                else {
                    // Known cause of death.
                    if (target_.Player.DeathInfo != null && 
                        target_.Player.DeathInfo.How != null && target_.Player.DeathInfo.How.Count > 0) {

                        Dictionary<int, Killer> killerList = GlobalServiceLocator.GameService.ActiveGameRules.Killers;

                        if (killerList != null && killerList.Count > 0) {
                            // Each killer id found in the game rules adds the killer's name in
                            // bold, in its colour, once. For ids 3, 3, 7 with named killers A and
                            // B, the text is A, then ", B".
                            foreach (int killerId in target_.Player.DeathInfo.How) {
                                if (killerList.ContainsKey(killerId)) {

                                    Killer killer = killerList[killerId];

                                    if (killer != null && string.IsNullOrEmpty(killer.Name) == false) {
                                        // Format cause of death name.
                                        string formattedKillerName = string.Format(
                                            "<color=#{0}><b>{1}</b></color>",
                                            ColorUtility.ToHtmlStringRGB(killer.NameColor),
                                            killer.Name);

                                        // Verify the name has not already been included yet.
                                        if (causeText.Contains(formattedKillerName) == false) {
                                            // Append the name to the cause of death string.
                                            causeText += causeText.Length > 0 ? string.Format(", {0}", formattedKillerName) : formattedKillerName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    

                    // We didn't set cause of death, they committed suicide.
                    if (causeText.Length < 1) {
                        // An empty result covers several cases: no killer ids, no killer list in
                        // the rules, or no matching named killer. All of them show the suicide
                        // text.
                        causeText = l10n("GUI_SUICIDE");
                    }
                }

                string key = l10n("GUI_CAUSE_OF_DEATH");

                if (CauseOfDeathLabel != null) {
                    // The final text is the localized heading, a colon, and the cause, for example
                    // "heading: A, B".
                    CauseOfDeathLabel.SetText(string.Format("{0}: {1}", key, causeText));
                }
            }
        }
    }

    #endregion
}
