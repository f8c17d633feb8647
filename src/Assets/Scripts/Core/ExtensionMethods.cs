using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// Small helpers used across the client.
public static class ExtensionMethods
{
    public enum AnchorPresets
    {
        None,
        MiddleLeft,
        HorizStretchTop,
        HorizStretchMiddle,
        HorizStretchBottom,
        VertStretchLeft,
        VertStretchCenter,
        VertStretchRight,
        StretchAll
    }

    public enum PivotPresets
    {
        TopLeft,
        MiddleCenter
    }

    /// The value under `key`, or `defaultValue` when there is none (or the key is null).
    public static V GetValue<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue = default(V))
    {
        V value;
        return key != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static bool HasAttribute(this XmlNode node, string name)
    {
        return node.Attributes != null && node.Attributes[name] != null;
    }

    public static T Deserialize<T>(this XmlDocument document)
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(new XmlNodeReader(document));
    }

    /// A colour from html notation ("#RRGGBB", "#RRGGBBAA" or a name).
    public static Color ParseColor(this string html)
    {
        Color color;
        ColorUtility.TryParseHtmlString(html, out color);
        return color;
    }

    /// The text with its line breaks taken out.
    public static string RemoveNewLines(this string text)
    {
        return text.Replace("\r", "").Replace("\n", "");
    }

    /// The string-table key naming a customization slot (its shop category's name).
    public static string GuiTag(this Customization.CustomizationType type)
    {
        return "SHOP_CATEGORY_" + (int)type;
    }

    public static float ParseFloat(string text, float defaultValue)
    {
        float value;
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    /// Anchors the rect as the preset says and places it at (offsetX, offsetY) from its anchors.
    public static void SetAnchor(this RectTransform rect, AnchorPresets preset, float offsetX = 0f, float offsetY = 0f)
    {
        switch (preset)
        {
            case AnchorPresets.MiddleLeft: SetAnchors(rect, 0f, 0.5f, 0f, 0.5f); break;
            case AnchorPresets.HorizStretchTop: SetAnchors(rect, 0f, 1f, 1f, 1f); break;
            case AnchorPresets.HorizStretchMiddle: SetAnchors(rect, 0f, 0.5f, 1f, 0.5f); break;
            case AnchorPresets.HorizStretchBottom: SetAnchors(rect, 0f, 0f, 1f, 0f); break;
            case AnchorPresets.VertStretchLeft: SetAnchors(rect, 0f, 0f, 0f, 1f); break;
            case AnchorPresets.VertStretchCenter: SetAnchors(rect, 0.5f, 0f, 0.5f, 1f); break;
            case AnchorPresets.VertStretchRight: SetAnchors(rect, 1f, 0f, 1f, 1f); break;
            case AnchorPresets.StretchAll: SetAnchors(rect, 0f, 0f, 1f, 1f); break;
        }
        rect.anchoredPosition = new Vector2(offsetX, offsetY);
    }

    public static void SetPivot(this RectTransform rect, PivotPresets preset)
    {
        rect.pivot = preset == PivotPresets.TopLeft ? new Vector2(0f, 1f) : new Vector2(0.5f, 0.5f);
    }

    static void SetAnchors(RectTransform rect, float minX, float minY, float maxX, float maxY)
    {
        rect.anchorMin = new Vector2(minX, minY);
        rect.anchorMax = new Vector2(maxX, maxY);
    }
}
