using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup that lists a role's win and kill conditions as localized, colour-tagged lines.
/// </summary>
public class VictoryConditionsPopupController : UIController {

  public VictoryConditionsListController VictoryConditionsList;
  /// <summary>
  /// Rich-text template; %color% and %name% are replaced in FormatName. The space before %name%
  /// ends up in every line.
  /// </summary>
  private string m_roleNameAndColor = "<color=%color%> %name%</color>";

  private string m_winWith;
  private string m_winWithThe;
  private string m_mustKill;
  private string m_mustKillThe;
  private string m_maySpareOthers;
  private string m_town;
  private string m_survivors;
  private string m_mafia;
  private string m_serialKillers;
  private string m_werewolves;
  private string m_vampires;
  private string m_witches;
  private string m_arsonists;
  private string m_coven;
  private string m_plaguebearer;
  private string m_pestilence;

  void Start() {

  }

  /// <summary>
  /// A null role leaves the list empty.
  /// </summary>
  public void Load(Role role)
  {
    if (role != null)
    {
      BuildList(role);
    }
  }

  public void Close()
  {
    // Destroys the whole popup object, not just this component.
    Destroy(gameObject);
  }

  public void OnClickClose () {
    PlaySound("Sound/Common/ClickSound");
    Close();
  }

  /// <summary>
  /// Items are only appended here; nothing in this method clears the list, so calling it twice
  /// repeats every line.
  /// </summary>
  public void BuildList(Role role)
  {
    // All strings are read on each call, so they reflect the language and rules current at build
    // time.
    if (role != null)
    {
      // These templates carry a "%x%" placeholder that each line fills with a coloured faction
      // name.
      m_winWith = l10n("GUI_VICTORY_CONDITION_WIN_WITH_X");
      m_winWithThe = l10n("GUI_VICTORY_CONDITION_WIN_WITH_THE_X");
      m_mustKill = l10n("GUI_VICTORY_CONDITION_MUST_KILL_X");
      m_mustKillThe = l10n("GUI_VICTORY_CONDITION_MUST_KILL_THE_X");
      m_maySpareOthers = l10n("GUI_VICTORY_CONDITION_SPARE_OTHERS");
      // The second argument is a role id used only to look up the colour in the game rules' Roles;
      // that id must exist there.
      m_town = FormatName("GUI_VICTORY_CONDITION_NAME_0", 0);
      m_survivors = FormatName("GUI_VICTORY_CONDITION_NAME_1", 29);
      m_mafia = FormatName("GUI_VICTORY_CONDITION_NAME_2", 21);
      m_serialKillers = FormatName("GUI_VICTORY_CONDITION_NAME_3", 28);
      m_werewolves = FormatName("GUI_VICTORY_CONDITION_NAME_4", 31);
      m_vampires = FormatName("GUI_VICTORY_CONDITION_NAME_5", 30);
      m_witches = FormatName("GUI_VICTORY_CONDITION_NAME_6", 32);
      m_arsonists = FormatName("GUI_VICTORY_CONDITION_NAME_7", 25);
      m_coven = FormatName("GUI_VICTORY_CONDITION_NAME_8", 56);
      m_plaguebearer = FormatName("GUI_VICTORY_CONDITION_NAME_9", 52);
      // 100 is the same id handled as Pestilence in the switch below.
      m_pestilence = FormatName("GUI_VICTORY_CONDITION_NAME_10", 100);

      // Factions 1, 2 and 3 get one fixed list each; any other faction is resolved by role id in
      // the switch below.
      if (role.Faction == 1)
      {
        // Win with Town
        VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_town));

        // Win with Survivors
        VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

        // Must kill The Mafia
        VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

        // Must kill Serial Killers
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

        // Must kill Werewolves
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

        // Must kill Vampire
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

        // Must kill The Witches
        VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

        // Must kill Arsonists
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

        // Must kill Plaguebearer
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

        // Must kill Pestilence
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

        // May Spare Others
        VictoryConditionsList.AddItem(m_maySpareOthers);
      }
      else if (role.Faction == 2)
      {
        // Win with The Mafia
        VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_mafia));

        // Win with Survivors
        VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

        // Must kill The Town
        VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

        // Must kill Serial Killers
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

        // Must kill Werewolves
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

        // Must kill Vampire
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

        // Only this entry depends on game mode: in a Coven game the Coven must be killed,
        // otherwise this role wins with the Witches.
        if (IsCovenGame())
        {
          // Coven game: the name resolves to the Coven label.
          VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
        }
        else
        {
          // Non-Coven game: the name resolves to the Witches label.
          VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
        }

        // Must kill Arsonists
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

        // Must kill Plaguebearer
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

        // Must kill Pestilence
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

        // May Spare Others
        VictoryConditionsList.AddItem(m_maySpareOthers);
      }
      else if (role.Faction == 3)
      {
        // Win with The Witches
        VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

        // Win with Survivors
        VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

        // Must kill The Town
        VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

        // Must kill The Mafia
        VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

        // Must kill Serial Killers
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

        // Must kill Werewolves
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

        // Must kill Vampire
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

        // Must kill Arsonists
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

        // Must kill Plaguebearer
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

        // Must kill Pestilence
        VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

        // May Spare Others
        VictoryConditionsList.AddItem(m_maySpareOthers);
      }
      else
      {
        // These ids match those passed to FormatName for colouring (25, 28 to 32, 52, 100).
        switch (role.Id)
        {
          case 24: // Pirate
            // A single line instead of the win/kill list.
            VictoryConditionsList.AddItem(l10n("GUI_VICTORY_CONDITION_CHOOSE_ROLE"));
            break;
          case 25: // Tanner
            // Win with Arsonists
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_arsonists));

            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Same mode split as for faction 2: must kill the Coven in Coven games, win with the
            // Witches otherwise.
            if (IsCovenGame())
            {
              VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }
            else
            {
              VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Must kill The Mafia
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

            // Must kill Serial Killers
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

            // Must kill Werewolves
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

            // Must kill Vampire
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

            // Must kill Plaguebearer
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

            // Must kill Pestilence
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // Jester and Lawyer fall through to one shared list.
          case 26: // Jester
          case 27: // Lawyer
            // Win with The Town
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_town));

            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Win with The Witches
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

            // Win with The Mafia
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_mafia));

            // Win with Serial Killers
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_serialKillers));

            // Win with Arsonists
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_arsonists));

            // Win with Werewolves
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_werewolves));

            // Win with Vampire
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_vampires));

            // Win with Plaguebearer
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_plaguebearer));

            // Win with Pestilence
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // Same layout as Tanner and Vampire: own faction, Survivors, the mode-dependent entry,
          // then kill entries.
          case 28: // Serial Killer
            // Win with Serial Killers
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_serialKillers));

            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Mode-dependent entry, same rule as above.
            if (IsCovenGame())
            {
              VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }
            else
            {
              VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Must kill The Mafia
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

            // Must kill Arsonists
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

            // Must kill Werewolves
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

            // Must kill Vampires
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

            // Must Kill Plaguebearer
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

            // Must Kill Pestilence
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // Survivor can win with every named faction, so every line uses a win template.
          case 29: // Survivor
            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Win with The Town
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_town));

            // Win with The Mafia
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_mafia));

            // Win with The Witches
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

            // Win with Serial Killers
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_serialKillers));

            // Win with Arsonists
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_arsonists));

            // Win with Werewolves
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_werewolves));

            // Win with Vampire
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_vampires));

            // Win with Plaguebearer
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_plaguebearer));

            // Win with Pestilence
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          case 30: // Vampire
            // Win with Vampire
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_vampires));

            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Mode-dependent entry, same rule as above.
            if (IsCovenGame())
            {
              VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }
            else
            {
              VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Must kill Mafia
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

            // Must kill Serial Killers
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

            // Must kill Werewolves
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

            // Must kill Arsonists
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

            // Must Kill Plaguebearer
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

            // Must Kill Pestilence
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          case 31: // Werewolf
            // Win with Werewolf
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_werewolves));

            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Mode-dependent entry, same rule as above.
            if (IsCovenGame())
            {
              VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }
            else
            {
              VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));
            }

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Must kill Mafia
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

            // Must kill Serial Killers
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

            // Must kill Vampires
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

            // Must kill Arsonists
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

            // Must Kill Plaguebearer
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

            // Must Kill Pestilence
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // The Witch's own entry uses WitchesOrCoven, so in Coven games the role is shown winning
          // with the Coven.
          case 32: // Witch
            // Win with The Witches
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Win with The Mafia
            VictoryConditionsList.AddItem(m_winWithThe.Replace("%x%", m_mafia));

            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Win with Serial Killers
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_serialKillers));

            // Win with Werewolves
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_werewolves));

            // Win with Vampire
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_vampires));

            // Win with Arsonists
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_arsonists));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // Plaguebearer and Pestilence fall through to one shared list.
          case 52: // Plaguebearer
          case 100: // Pestilence
            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Must kill The Mafia
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

            // Must kill The Witches
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

            // Must kill Serial Killers
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

            // Must kill Werewolves
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

            // Must kill Vampires
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

            // Must kill Arsonists
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // Same kill list as Plaguebearer, plus Plaguebearer and Pestilence themselves.
          case 53: // Doomsayer
            // Win with Survivors
            VictoryConditionsList.AddItem(m_winWith.Replace("%x%", m_survivors));

            // Must kill The Town
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_town));

            // Must kill The Mafia
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", m_mafia));

            // Must kill The Witches
            VictoryConditionsList.AddItem(m_mustKillThe.Replace("%x%", WitchesOrCoven(m_witches, m_coven)));

            // Must kill Serial Killers
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_serialKillers));

            // Must kill Werewolves
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_werewolves));

            // Must kill Vampire
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_vampires));

            // Must kill Arsonists
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_arsonists));

            // Must kill Plaguebearer
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_plaguebearer));

            // Must kill Pestilence
            VictoryConditionsList.AddItem(m_mustKill.Replace("%x%", m_pestilence));

            // May Spare Others
            VictoryConditionsList.AddItem(m_maySpareOthers);
            break;
          // Single-line condition, no faction entries.
          case 54: // Apothecary
            VictoryConditionsList.AddItem(l10n("GUI_VICTORY_CONDITION_TARGET_MUST_LIVE"));
            break;
          // Single-line condition, no faction entries.
          case 55: // Pirate Captain
            VictoryConditionsList.AddItem(l10n("GUI_VICTORY_CONDITION_GET_TWO_PLUNDERS"));
            break;
          // An unknown id is only logged; this call adds no lines, so the popup opens empty.
          default:
            Debug.LogFormat("VictoryConditions - Could not find role: {0}", role.Id);
            break;
        }
      }
    }
  }

  /// <summary>
  /// E.g. name "Town" with colour "#00FF00" gives "&lt;color=#00FF00&gt; Town&lt;/color&gt;".
  /// </summary>
  private string FormatName(string l10nKey, int roleIdForColor)
  {
    string formattedName = m_roleNameAndColor.Replace("%name%", l10n(l10nKey));
    string formattedColor = GetColor(roleIdForColor);

    return formattedName.Replace("%color%", formattedColor);
  }

  /// <summary>
  /// ToHtmlStringRGB gives six hex digits without '#' and drops alpha, e.g. pure red gives
  /// "FF0000", returned as "#FF0000".
  /// </summary>
  private string GetColor(int roleIdForColor)
  {
    string color = ColorUtility.ToHtmlStringRGB(GlobalServiceLocator.GameRulesService.GetGameRules().Roles[roleIdForColor].Color);

    return string.Format("#{0}", color);
  }

  /// <summary>
  /// Read from the active game state on every call, so each entry follows the mode at build time.
  /// </summary>
  private bool IsCovenGame()
  {
    return GlobalServiceLocator.GameService.ActiveGameState.GameMode.PermissionLevel == PermissionLevel.Coven;
  }

  /// <summary>
  /// Coven games show the Coven label wherever the Witches would be named.
  /// </summary>
  private string WitchesOrCoven(string witches, string coven)
  {
    if (IsCovenGame())
    {
      return coven;
    }

    return witches;
  }
}
