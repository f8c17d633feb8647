/*
 * Shows which winning group won: a localized win line, tinted with the group's color from the game
 * rules when that group is found, and the same icon on both sides.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SomeoneHasWonController : UIController
{

    public Image LeftIcon;
    public Image RightIcon;

    public TextMeshProUGUI WinnerLabel;

    public Sprite[] WinIcons;

    public void SetWinner(int winnerId)
    {

        WinnerLabel.SetText(l10n("GUI_FACTION_WINS_" + winnerId));

        // FindLast takes the last group with this id if several match.
        WinningGroup winningGroup = GlobalServiceLocator.GameRulesService.GetGameRules().WinningGroups.FindLast(f => f.Id == winnerId);

        if (winningGroup != null)
        {
            Color winnerColor = ExtensionMethods.ParseColor(winningGroup.Color);

            WinnerLabel.color = winnerColor;
        }

        // Winner ids count from 1, so id 2 uses WinIcons[1]. Ids past the array length leave the
        // icons as they were.
        if (WinIcons.Length >= winnerId && WinIcons[winnerId-1] != null)
        {
            LeftIcon.sprite = WinIcons[winnerId - 1];
            RightIcon.sprite = WinIcons[winnerId - 1];
        }
    }
}
