/*
 * Describes the background XML layout for XmlSerializer and deserialises an already parsed
 * XmlDocument into it, for BackgroundService to read.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class BackgroundsXML
{
    /// <summary>
    /// The root element must be named Backgrounds; XmlSerializer throws on a different root.
    /// </summary>
    [XmlRoot("Backgrounds")]
    public class Backgrounds
    {
        /// <summary>
        /// Each repeated Background child element becomes one array entry, with no wrapping element
        /// around them.
        /// </summary>
        [XmlElement("Background")]
        public Background[] backgrounds { get; set; }
    }

    /// <summary>
    /// Each property maps to a child element of the same name; an element left out keeps the type's
    /// default, 0 or null.
    /// </summary>
    public class Background
    {
        [XmlElement("id")]
        public int id { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("DayFile")]
        public string DayFile { get; set; }

        [XmlElement("DayFileMobile1")]
        public string DayFileMobile1 { get; set; }

        [XmlElement("DayFileMobile2")]
        public string DayFileMobile2 { get; set; }

        [XmlElement("NightFile")]
        public string NightFile { get; set; }

        [XmlElement("NightFileMobile1")]
        public string NightFileMobile1 { get; set; }

        [XmlElement("NightFileMobile2")]
        public string NightFileMobile2 { get; set; }

        [XmlElement("DayLynchFile")]
        public string DayLynchFile { get; set; }

        [XmlElement("NightLynchFile")]
        public string NightLynchFile { get; set; }

        /// <summary>
        /// Lynch positions are whole pixels on the 3000x1600 design canvas, which BackgroundService
        /// converts to world space.
        /// </summary>
        [XmlElement("DayLynchX")]
        public int DayLynchX { get; set; }

        [XmlElement("DayLynchY")]
        public int DayLynchY { get; set; }

        [XmlElement("NightLynchX")]
        public int NightLynchX { get; set; }

        [XmlElement("NightLynchY")]
        public int NightLynchY { get; set; }

        [XmlElement("DayLynchScaleX")]
        public float DayLynchScaleX { get; set; }

        [XmlElement("DayLynchScaleY")]
        public float DayLynchScaleY { get; set; }

        [XmlElement("NightLynchScaleX")]
        public float NightLynchScaleX { get; set; }

        [XmlElement("NightLynchScaleY")]
        public float NightLynchScaleY { get; set; }

        /// <summary>
        /// Stored as a raw int; BackgroundService maps 0 to 4 to its enum and treats other values
        /// as Standard.
        /// </summary>
        [XmlElement("HouseType")]
        public int HouseType { get; set; }

        [XmlElement("EnvironmentFile")]
        public string EnvironmentFile { get; set; }
    }

    /// <summary>
    /// XmlNodeReader walks the in-memory document, so the XML is not parsed again from text.
    /// </summary>
    public static Backgrounds Load(XmlDocument doc)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(Backgrounds));

        using (XmlReader reader = new XmlNodeReader(doc))
        {
            return xmlSerializer.Deserialize(reader) as Backgrounds;
        }
    }
}
