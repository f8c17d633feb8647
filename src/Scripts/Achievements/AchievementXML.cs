/*
 * Defines the XmlSerializer mapping for the achievements document and a static Load that turns an
 * XmlDocument into it. The root Achievements element holds repeated Achievement and Genre elements
 * directly beneath it, and each Genre carries id and color as attributes plus a name element and
 * repeated Role children. Load reads the already parsed document through an XmlNodeReader, so the
 * text is not parsed again.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class AchievementXML : MonoBehaviour
{
    public TextAsset achievementXml;

    [XmlRoot("Achievements")]
    public class Achievements
    {
        [XmlElement("Achievement")]
        public Achievement[] achievements { get; set; }

        [XmlElement("Genre")]
        public Genre[] genres { get; set; }
    }

    public class Role
    {
        /// <summary>
        /// An XmlElement with no name uses the property name, so this reads an "id" child element.
        /// </summary>
        [XmlElement()]
        public int id { get; set; }
        [XmlElement()]
        public string name { get; set; }
        [XmlAttribute("color")]
        public string color { get; set; }
    }

    public class Genre
    {
        [XmlAttribute("id")]
        public string id { get; set; }
        [XmlAttribute("color")]
        public string color { get; set; }
        [XmlElement("name")]
        public string name { get; set; }
        [XmlElement("Role")]
        public Role[] roles { get; set; }
    }

    public class Achievement
    {
        [XmlElement("id")]
        public string id { get; set; }
        [XmlElement("steam")]
        public string steam { get; set; }
        [XmlElement("icon")]
        public string icon { get; set; }
        [XmlElement("points")]
        public string points { get; set; }
        [XmlElement("genre")]
        public string genre { get; set; }
        [XmlElement("role")]
        public int role { get; set; }
        [XmlElement("roleName", IsNullable=true)]
        public string roleName { get; set; }
        [XmlElement("description", IsNullable=true)]
        public string description { get; set; }
        /// <summary>
        /// Stays false when the shadowAchievement element is absent.
        /// </summary>
        private bool shadowAchievement_ = false;
        [XmlElement("shadowAchievement")]
        public bool shadowAchievement
        {
            get { return shadowAchievement_; }
            set { shadowAchievement_ = value; }
        }
    }

    public static Achievements Load (XmlDocument doc)
    {
        Achievements achievements;

        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Achievements));
        using (XmlReader reader = new XmlNodeReader(doc))
        {
            // Deserialize throws InvalidOperationException when the root is not "Achievements" or
            // a value fails to convert; the as cast yields null only if a different type comes
            // back.
            achievements = serializer.Deserialize(reader) as Achievements;
        }
        return achievements;
    }

}
