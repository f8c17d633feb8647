/*
 * Holds the classes that XmlSerializer fills from a data file. An AssetList collects the asset
 * elements in document order, and each element name picks a subclass of Asset. Every Asset carries
 * a position, rotation, scale and its files by state. Text assets add font, layout, outline,
 * curve, spacing and timing settings, and their colours arrive as html strings that setter-only
 * properties parse into Color fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// The images, texts and LWF animations that a data file lays out (a live tile, a shop item,
/// a cauldron tile, a popup), read inline from the element that holds them:
///   <ImageAsset name="..." x=".." y=".."><File>path.png</File><File state="over">..</File><Event action=".." data=".."/></ImageAsset>
///   <TextAsset name="..." font=".." fontSize=".." fontColor="#RRGGBBAA"><Text l10n="KEY">...</Text></TextAsset>
///   <LwfAsset name="..."><File>path</File><Looping start=".." from=".." to=".."/></LwfAsset>
/// XmlAssetLoader builds them.
public class XmlAsset
{
    public class Event
    {
        /// <summary>
        /// Both are kept as unparsed strings; XmlAssetPopup forwards them as they are through
        /// OnXmlAssetAction.
        /// </summary>
        [XmlAttribute] public string action;
        [XmlAttribute] public string data;
    }

    /// A file of an asset; `state` is default, over, down or disabled.
    public class AssetFile
    {
        /// <summary>
        /// A File element without a state attribute counts as the default image.
        /// </summary>
        [XmlAttribute] public string state = "default";
        [XmlText] public string path;
    }

    public class Asset
    {
        [XmlAttribute] public string name;
        [XmlAttribute] public float x;
        [XmlAttribute] public float y;
        [XmlAttribute] public float rotation;
        /// <summary>
        /// Scale defaults to 1, so an element without scaleX or scaleY keeps its size; x, y and
        /// rotation default to 0.
        /// </summary>
        [XmlAttribute] public float scaleX = 1f;
        [XmlAttribute] public float scaleY = 1f;
        /// <summary>
        /// Starts as an empty array, so an asset with no File elements still gives GetFiles and
        /// GetFile an empty array rather than null.
        /// </summary>
        [XmlElement("File")] public AssetFile[] files = new AssetFile[0];

        public IEnumerable<string> GetFiles()
        {
            // Distinct drops a path listed under several states; for example, the same png given
            // for default and over is returned once.
            return files.Select(f => f.path).Distinct();
        }

        public string GetFile(string state)
        {
            // Takes the first file whose state matches exactly and case-sensitively. A missing
            // state gives null instead of falling back to the default file.
            AssetFile file = files.FirstOrDefault(f => f.state == state);
            return file == null ? null : file.path;
        }
    }

    public class AssetList
    {
        /// <summary>
        /// Each element name maps to its own type. ScrollingTextAsset needs its own entry because
        /// the serializer matches the exact element name, not the base type.
        /// </summary>
        [XmlElement("ImageAsset", typeof(ImageAsset))]
        [XmlElement("TextAsset", typeof(TextAsset))]
        [XmlElement("ScrollingTextAsset", typeof(ScrollingTextAsset))]
        [XmlElement("LwfAsset", typeof(LwfAsset))]
        public List<Asset> Assets { get; set; } = new List<Asset>();
    }

    public class ImageAsset : Asset
    {
        [XmlAttribute] public bool blocksRaycast;
        [XmlAttribute] public bool fillToParent;
        [XmlAttribute] public bool preserveAspect;
        [XmlAttribute] public bool useSliced;
        /// <summary>
        /// Transparency defaults to 1 when the attribute is absent, while the borders, Width and
        /// Height default to 0.
        /// </summary>
        [XmlAttribute] public float Transparency = 1f;
        [XmlAttribute] public float BorderL;
        [XmlAttribute] public float BorderB;
        [XmlAttribute] public float BorderR;
        [XmlAttribute] public float BorderT;
        [XmlAttribute] public float Width;
        [XmlAttribute] public float Height;
        [XmlAttribute] public string Tooltip = "";
        /// <summary>
        /// A single optional Event element that stays null when absent. XmlAssetPopup skips a null
        /// event, so clicking such an image raises no popup action.
        /// </summary>
        [XmlElement("Event")] public Event assetEvent;
    }

    public class LwfAsset : Asset
    {
        public class Looping
        {
            [XmlAttribute] public int start;
            [XmlAttribute] public int from;
            [XmlAttribute] public int to;
        }

        [XmlElement("Looping")] public Looping looping;
    }

    public class TextAsset : Asset
    {
        public class Outline
        {
            /// <summary>
            /// Width and colour are kept as raw strings, unlike the font colours below, so whoever
            /// applies them must parse them.
            /// </summary>
            [XmlAttribute] public string width;
            [XmlAttribute] public string color;
        }

        public class Keyframe
        {
            /// <summary>
            /// The four values match the arguments of Unity's Keyframe(time, value, inTangent,
            /// outTangent).
            /// </summary>
            [XmlAttribute] public float time;
            [XmlAttribute] public float value;
            [XmlAttribute] public float inTangent;
            [XmlAttribute] public float outTangent;
        }

        public class Curve
        {
            [XmlElement("Key")] public List<Keyframe> keyframes = new List<Keyframe>();
        }

        public class Spacing
        {
            [XmlAttribute] public float character;
            [XmlAttribute] public float line;
            [XmlAttribute] public float word;
            [XmlAttribute] public float paragraph;
        }

        public class Blit
        {
            [XmlAttribute] public float delay;
            [XmlAttribute] public float duration;
            [XmlAttribute] public float interval;
        }

        /// <summary>
        /// The Text element's content is read as a plain string, and it stays empty rather than
        /// null when the element is missing.
        /// </summary>
        [XmlElement("Text")] public string text = "";
        [XmlAttribute] public string font;
        [XmlAttribute] public string materialPreset;
        [XmlAttribute] public string alignment;
        [XmlAttribute] public string stretchType;
        [XmlAttribute] public float textWidth;
        [XmlAttribute] public float textHeight;
        /// <summary>
        /// Font size defaults to 24 when absent; maxFontSize and minFontSize default to 0.
        /// </summary>
        [XmlAttribute] public float fontSize = 24f;
        [XmlAttribute] public float maxFontSize;
        [XmlAttribute] public float minFontSize;
        [XmlAttribute] public bool bold;
        [XmlAttribute] public bool underline;
        [XmlAttribute] public bool shadow;
        [XmlAttribute] public bool autosize;
        /// <summary>
        /// Word wrapping is the only boolean here that is on by default; the others start false.
        /// </summary>
        [XmlAttribute] public bool allowWordWrapping = true;
        [XmlAttribute] public bool useGradient;
        [XmlAttribute] public bool blocksRaycast;
        [XmlElement("Outline")] public Outline textOutline;
        [XmlElement("Curve")] public Curve curveInfo;
        [XmlElement("Spacing")] public Spacing spacing;
        [XmlElement("Blit")] public Blit blitInfo;

        /// <summary>
        /// These colours default to white. The serializer skips these fields, and they are filled
        /// only through the html string properties below.
        /// </summary>
        [XmlIgnore] public Color fontColor = Color.white;
        [XmlIgnore] public Color gradientColorTL = Color.white;
        [XmlIgnore] public Color gradientColorTR = Color.white;
        [XmlIgnore] public Color gradientColorBL = Color.white;
        [XmlIgnore] public Color gradientColorBR = Color.white;

        // Colours are written in html notation.
        [XmlAttribute("fontColor")] public string FontColorHtml { get { return null; } set { fontColor = value.ParseColor(); } }
        /// <summary>
        /// Each getter returns null, so the serializer writes nothing for these attributes on
        /// output. On input, each setter parses the attribute with ParseColor into the matching
        /// Color field.
        /// </summary>
        [XmlAttribute("gradientColorTL")] public string GradientColorTLHtml { get { return null; } set { gradientColorTL = value.ParseColor(); } }
        [XmlAttribute("gradientColorTR")] public string GradientColorTRHtml { get { return null; } set { gradientColorTR = value.ParseColor(); } }
        [XmlAttribute("gradientColorBL")] public string GradientColorBLHtml { get { return null; } set { gradientColorBL = value.ParseColor(); } }
        [XmlAttribute("gradientColorBR")] public string GradientColorBRHtml { get { return null; } set { gradientColorBR = value.ParseColor(); } }
    }

    /// <summary>
    /// Adds no fields. It gives ScrollingTextAsset elements their own type, which code can tell
    /// apart from a plain TextAsset.
    /// </summary>
    public class ScrollingTextAsset : TextAsset
    {
    }
}
