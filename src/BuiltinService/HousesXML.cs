/*
 * Maps the houses XML onto plain classes for XmlSerializer and deserializes a loaded XmlDocument
 * into them. The root must be a Houses element holding repeated House elements. Each House holds
 * repeated Position elements that give the file names and coordinates of every variant.
 */
using System.Xml;
using System.Xml.Serialization;

public class HousesXML
{
    [XmlRoot("Houses")]
    public class Houses
    {
        /// <summary>
        /// XmlElement on an array maps each repeated House child straight into it, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("House")]
        public House[] houses { get; set; }
    }

    public class House
    {
        [XmlElement("id")]
        public int id { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Position")]
        public Position[] position { get; set; }
    }

    /// <summary>
    /// A missing element leaves its string property null and its int property 0.
    /// </summary>
    public class Position
    {
        [XmlElement("DayFile")]
        public string DayFile { get; set; }

        [XmlElement("NightFile")]
        public string NightFile { get; set; }

        [XmlElement("DayWinterFile")]
        public string DayWinterFile { get; set; }

        [XmlElement("NightWinterFile")]
        public string NightWinterFile { get; set; }

        [XmlElement("DayHolidayFile")]
        public string DayHolidayFile { get; set; }

        [XmlElement("NightHolidayFile")]
        public string NightHolidayFile { get; set; }

        [XmlElement("DayVoxelFile")]
        public string DayVoxelFile { get; set; }

        [XmlElement("NightVoxelFile")]
        public string NightVoxelFile { get; set; }

        [XmlElement("DayFalloutFile")]
        public string DayFalloutFile { get; set; }

        [XmlElement("NightFalloutFile")]
        public string NightFalloutFile { get; set; }

        [XmlElement("x")]
        public int x { get; set; }

        [XmlElement("y")]
        public int y { get; set; }

        [XmlElement("WinterX")]
        public int WinterX { get; set; }

        [XmlElement("WinterY")]
        public int WinterY { get; set; }

        [XmlElement("FalloutX")]
        public int FalloutX { get; set; }

        [XmlElement("FalloutY")]
        public int FalloutY { get; set; }

        [XmlElement("VoxelX")]
        public int VoxelX { get; set; }

        [XmlElement("VoxelY")]
        public int VoxelY { get; set; }

        [XmlElement("HolidayX")]
        public int HolidayX { get; set; }

        [XmlElement("HolidayY")]
        public int HolidayY { get; set; }
    }

    public static Houses Load(XmlDocument doc)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Houses));
        // XmlNodeReader reads the in-memory document node by node, so the already parsed document
        // is not turned back into text first.
        using (XmlReader reader = new XmlNodeReader(doc))
        {
            // Deserialize throws InvalidOperationException if the root element is not Houses.
            return serializer.Deserialize(reader) as Houses;
        }
    }
}
