/*
 * Holds XmlSerializer mappings for the language list: an Entries root with repeated Entry
 * elements, each carrying child elements plus two character-set attributes. Load deserializes raw
 * bytes into these classes, and LocalizationService.LoadGameLanguages turns each Entry into a
 * GameLanguageData.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class XMLGameLanguage : MonoBehaviour
{
    /// <summary>
    /// Inspector fields that the static Load does not read.
    /// </summary>
    public TextAsset gameLanguageXml;
    public GameLanguages gameLanguageData;

    public static GameLanguages Load(byte[] xmlData)
    {
        XmlSerializer ser = new XmlSerializer(typeof(GameLanguages));
        MemoryStream memo = new MemoryStream(xmlData);
        // Malformed XML makes Deserialize throw InvalidOperationException. The as cast yields null
        // only if the result is of another type.
        GameLanguages d = ser.Deserialize(memo) as GameLanguages;

        return d;
    }

    [XmlRootAttribute("Entries")]
    public class GameLanguages
    {
        /// <summary>
        /// Entry elements sit directly under the root, with no wrapping array element.
        /// </summary>
        [XmlElementAttribute("Entry")]
        public GameLanguage[] gameLanguages
        {
            get;
            set;
        }

    }

    public class GameLanguage
    {
        /// <summary>
        /// Kept as text here; the service converts it to an int.
        /// </summary>
        [XmlElementAttribute("id")]
        public string id
        {
            get;
            set;
        }
        /// <summary>
        /// Read from attributes on the Entry element itself, not from child elements.
        /// </summary>
        [XmlAttribute(AttributeName = "charactersAllowed")]
        public string charactersAllowed
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "ucaseCharactersAllowed")]
        public string ucaseCharactersAllowed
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
        [XmlElementAttribute(ElementName = "Code")]
        public string code
        {
            get;
            set;
        }
        [XmlElementAttribute(ElementName = "Description")]
        public string description
        {
            get;
            set;
        }
        /// <summary>
        /// None of the path elements is read by LoadGameLanguages.
        /// </summary>
        [XmlElementAttribute(ElementName = "GuiPath", IsNullable = true)]
        public string guiPath
        {
            get;
            set;
        }
#pragma warning disable 108,114
        [XmlElementAttribute(ElementName = "GamePath", IsNullable = true)]
        public string gamePath
        {
            get;
            set;
        }
#pragma warning restore 108,114
        [XmlElementAttribute(ElementName = "ModPath", IsNullable = true)]
        public string modPath
        {
            get;
            set;
        }
        [XmlElementAttribute(ElementName = "StatsPath", IsNullable = true)]
        public string statsPath
        {
            get;
            set;
        }
        [XmlElementAttribute(ElementName = "RulesPath", IsNullable = true)]
        public string rulesPath
        {
            get;
            set;
        }
        /// <summary>
        /// Parsed as an XML boolean ("true", "false", "1", "0"); any other text makes Deserialize
        /// throw. A missing element leaves it false, so the language counts as inactive.
        /// </summary>
        [XmlElementAttribute(ElementName = "Active")]
        public bool active
        {
            get;
            set;
        }
        /// <summary>
        /// This is the flag SetQueueLanguage checks, independent of Active.
        /// </summary>
        [XmlElementAttribute(ElementName = "QueueActive")]
        public bool queueActive
        {
            get;
            set;
        }
    }
}
