/*
 * Binds the generic simple list controller to GameType items.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameTypeListController : SimpleListController<GameType>
{
}
