/*
 * Holds XmlSerializer mappings for mod text, shaped like the game-text mapping: an Entries root
 * with Entry elements giving id, Text and an optional Color. Load deserializes raw bytes into them
 * and throws on malformed XML.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class XMLTextMod
{
    /// <summary>
    /// Instance fields that the static Load does not use.
    /// </summary>
    public TextAsset textXml;
    public TextData textData;

    public static TextData Load(byte[] xmlData)
    {
        XmlSerializer ser = new XmlSerializer(typeof(TextData));
        MemoryStream memo = new MemoryStream(xmlData);
        TextData d = ser.Deserialize(memo) as TextData;

        return d;
    }

    [XmlRootAttribute("Entries")]
    public class TextData
    {
        [XmlElementAttribute("Entry")]
        public TextEntry[] texts
        {
            get;
            set;
        }
    }

    public class TextEntry
    {
        [XmlElementAttribute("id")]
        public string id
        {
            get;
            set;
        }
        [XmlElementAttribute("Text")]
        public string text
        {
            get;
            set;
        }
        /// <summary>
        /// An absent Color element leaves this null.
        /// </summary>
        [XmlElementAttribute(ElementName = "Color", IsNullable = true)]
        public string color
        {
            get;
            set;
        }
    }
}
