using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
/// Display a list of achievements.
/// </summary>
public class AchievementsListController: SimpleListController<Achievements.Achievement>
{

}
