using TMPro;
using UnityEngine;

/// The text fonts under Resources/Fonts, by the names the XML data files give.
public static class Fonts
{
    public static TMP_FontAsset LoadByName(string name)
    {
        return string.IsNullOrEmpty(name) ? null : Resources.Load<TMP_FontAsset>(string.Format("Fonts/{0}", name));
    }
}
