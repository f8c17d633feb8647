// Stand-in for TextMesh Pro (TMPro): TMP_Text and its two components, TextMeshProUGUI and
// TextMeshPro, with the font assets and enums they take. Nothing is drawn or measured: each holds
// the values set on it (the player reads `text` for its `show` command).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
    }

    public class TMP_FontAsset : ScriptableObject { }

    public class TMP_ColorGradient : ScriptableObject
    {
        public Color topLeft = Color.white;
        public Color topRight = Color.white;
        public Color bottomLeft = Color.white;
        public Color bottomRight = Color.white;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string text_ = "";
        Material sharedMaterial_, material_;

        public virtual string text { get { return text_; } set { text_ = value ?? ""; } }
        public void SetText(string sourceText) { text = sourceText; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
        public bool richText { get; set; } = true;
        public bool extraPadding { get; set; }
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float lineSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public bool enableVertexGradient { get; set; }
        public TMP_ColorGradient colorGradientPreset { get; set; }
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        /// The alpha of the text's color.
        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

        /// The material the font's texts share; a placeholder until one is set.
        public Material fontSharedMaterial
        {
            get { return sharedMaterial_ ?? (sharedMaterial_ = new Material((Shader)null) { name = "TMP SDF Material" }); }
            set { sharedMaterial_ = value; material_ = null; }
        }
        /// This text's own copy of the shared material, made when first asked for.
        public Material fontMaterial
        {
            get { return material_ ?? (material_ = new Material(fontSharedMaterial) { name = fontSharedMaterial.name + " (Instance)" }); }
            set { material_ = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
