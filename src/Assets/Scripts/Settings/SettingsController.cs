/*
 * Declares a settings controller that adds nothing to BaseSettingsController.
 */
using UnityEngine;
using UnityEngine.UI;

using static GlobalServiceLocator;

public class SettingsController : BaseSettingsController
{
}
