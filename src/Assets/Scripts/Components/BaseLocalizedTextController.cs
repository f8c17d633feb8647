using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the localized string of Key in the text beside it, again when the UI language changes.
/// </summary>
public abstract class BaseLocalizedTextController : MonoBehaviour
{
    public string Key;

    IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        Localize();
        GlobalServiceLocator.LocalizationService.OnUILanguageChanged += Localize;
    }

    void OnDestroy()
    {
        if (GlobalServiceLocator.LocalizationService != null)
        {
            GlobalServiceLocator.LocalizationService.OnUILanguageChanged -= Localize;
        }
    }

    void Localize()
    {
        if (!string.IsNullOrEmpty(Key))
        {
            SetText(GlobalServiceLocator.LocalizationService.GetLocalizedString(Key));
        }
    }

    public abstract void SetText(string text);
}
