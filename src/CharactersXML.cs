/*
 * Turns an already-loaded XML document into an object tree of characters, each with a name, a
 * file, a list of position entries, one block of shared offsets and a list of named animations.
 * Load is the only method. It runs XmlSerializer over the document, and the nested classes only
 * define the shape that elements and attributes map onto. An element missing from the XML leaves
 * its member at the type's default, so a missing float reads as 0 and a missing string or array as
 * null. Floats are parsed in XML's culture-independent form, so decimals must use a period.
 */
using System.Xml;
using System.Xml.Serialization;

public class CharactersXML
{
    /// <summary>
    /// Reads the whole document in one pass. The root element must be named Characters to match the
    /// XmlRoot below. A different root, or a value that fails to parse, makes Deserialize throw
    /// InvalidOperationException instead of returning.
    /// </summary>
    public static Characters Load(XmlDocument doc)
    {
        // A new serializer is built on every call, so Load keeps no state between calls.
        var reader = new XmlSerializer(typeof(Characters));
        Characters loaded;
        XmlNodeReader nodeReader = new XmlNodeReader(doc);
        // The using block disposes the node reader once deserialization finishes; the XmlDocument
        // is only read and stays with the caller.
        using (var xmlReader = nodeReader)
        {
            loaded = reader.Deserialize(xmlReader) as Characters;
        }
        return loaded;
    }

    /// <summary>
    /// Root of the tree. Its element name must match the document's root element exactly, since XML
    /// names are case-sensitive.
    /// </summary>
    [XmlRoot("Characters")]
    public class Characters
    {
        /// <summary>
        /// XmlElement on an array means each Character element sits directly under the root, with
        /// no wrapping element, and the array keeps document order. For example, two Character
        /// children give a two-item array.
        /// </summary>
        [XmlElementAttribute("Character")]
        public Character[] characters
        {
            get; set;
        }
    }

    /// <summary>
    /// One character entry. Each member maps to a child element named in its attribute, so the
    /// lowercase id element fills id.
    /// </summary>
    public class Character
    {
        [XmlElementAttribute("id")]
        public int id
        {
            get; set;
        }
        [XmlElement("Name")]
        public string Name { get; set; }
        [XmlElement("File")]
        public string File { get; set; }
        [XmlElement("PositionData")]
        public PositionData PositionData
        {
            get; set;
        }
        [XmlElement("SharedData")]
        public SharedData SharedData
        {
            get; set;
        }
        /// <summary>
        /// Unlike the Character list, animations use a wrapper element. Each Animation element must
        /// sit inside an Animations element to be read, in the form &lt;Animations&gt;&lt;Animation
        /// name="…" loopTo="…"/&gt;&lt;/Animations&gt;.
        /// </summary>
        [XmlArray("Animations"), XmlArrayItem("Animation", typeof(Animation))]
        public Animation[] Animations
        {
            get; set;
        }
        public bool IsMale
        {
            get; set;
        }
        [XmlElement("IsMale")]
        public int isMale_
        {
            // Write-only, with no getter; the value is only kept as the converted IsMale.
            set
            {
                // The mapping is inverted: 0 makes IsMale true, and any other number, such as 1 or
                // 2, makes it false.
                IsMale = (value == 0);
            }
        }
        [XmlElement("SpecialDeath")]
        public int SpecialDeath_
        {
            set
            {
                // Only exactly 1 sets SpecialDeath true; 0, 2 and -1 all set it false.
                SpecialDeath = (value == 1);
            }
        }
        [XmlElement("DeathSound")]
        public string DeathSound { get; set; }
        [XmlElement("ExtraDeathAnimationTime")]
        public float ExtraDeathAnimationTime
        {
            get; set;
        }
        /// <summary>
        /// Plain field that the SpecialDeath_ setter writes.
        /// </summary>
        public bool SpecialDeath;
    }
    /// <summary>
    /// One named animation. Both values come from attributes on the Animation element, not from
    /// child elements, and a missing loopTo leaves LoopTo at 0.
    /// </summary>
    public class Animation
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("loopTo")]
        public int LoopTo;
    }

    /// <summary>
    /// Holds Position entries as repeated Position elements directly inside PositionData, with no
    /// further wrapper, in document order.
    /// </summary>
    public class PositionData
    {
        [XmlElement("Position")]
        public Position[] Position { get; set; }
    }

    /// <summary>
    /// One set of sixteen placement floats, grouped by the prefixes Idle, WalkForward,
    /// WalkBackward, Dead and Name. Each value is read from its own child element, so any element
    /// left out stays 0.
    /// </summary>
    public class Position
    {
        [XmlElement("IdleX")]
        public float IdleX
        {
            get; set;
        }
        [XmlElement("IdleY")]
        public float IdleY
        {
            get; set;
        }
        [XmlElement("IdleScaleX")]
        public float IdleScaleX
        {
            get; set;
        }
        [XmlElement("IdleScaleY")]
        public float IdleScaleY
        {
            get; set;
        }
        [XmlElement("WalkForwardX")]
        public float WalkForwardX
        {
            get; set;
        }
        [XmlElement("WalkForwardY")]
        public float WalkForwardY
        {
            get; set;
        }
        [XmlElement("WalkForwardScaleX")]
        public float WalkForwardScaleX
        {
            get; set;
        }
        [XmlElement("WalkForwardScaleY")]
        public float WalkForwardScaleY
        {
            get; set;
        }
        /// <summary>
        /// The WalkBackward group carries only the two scale values.
        /// </summary>
        [XmlElement("WalkBackwardScaleX")]
        public float WalkBackwardScaleX
        {
            get; set;
        }
        [XmlElement("WalkBackwardScaleY")]
        public float WalkBackwardScaleY
        {
            get; set;
        }
        /// <summary>
        /// Dead group: offset and scale, read the same way as the Idle group.
        /// </summary>
        [XmlElement("DeadX")]
        public float DeadX
        {
            get; set;
        }
        [XmlElement("DeadY")]
        public float DeadY
        {
            get; set;
        }
        [XmlElement("DeadScaleX")]
        public float DeadScaleX
        {
            get; set;
        }
        [XmlElement("DeadScaleY")]
        public float DeadScaleY
        {
            get; set;
        }
        /// <summary>
        /// The Name pair closes the entry with an X and a Y only, no scale.
        /// </summary>
        [XmlElement("NameX")]
        public float NameX
        {
            get; set;
        }
        [XmlElement("NameY")]
        public float NameY
        {
            get; set;
        }
    }
    /// <summary>
    /// One block per character, holding six floats per state: X, Y, ScaleX, ScaleY, NameX and
    /// NameY. The states use the prefixes Hanging, Burning, Rock, Lightning, Drowning, Guillotine,
    /// Pixel and TopIdle, for 48 floats in all.
    /// </summary>
    public class SharedData
    {
        /// <summary>
        /// Hanging group. Element names join this prefix with each of the six suffixes, and each
        /// value is read on its own, so a file may give some and omit others, which then stay 0.
        /// </summary>
        [XmlElement("HangingX")]
        public float HangingX
        {
            get; set;
        }
        [XmlElement("HangingY")]
        public float HangingY
        {
            get; set;
        }
        [XmlElement("HangingScaleX")]
        public float HangingScaleX
        {
            get; set;
        }
        [XmlElement("HangingScaleY")]
        public float HangingScaleY
        {
            get; set;
        }
        [XmlElement("HangingNameX")]
        public float HangingNameX
        {
            get; set;
        }
        [XmlElement("HangingNameY")]
        public float HangingNameY
        {
            get; set;
        }

        //Burning
        [XmlElement("BurningX")]
        public float BurningX
        {
            get; set;
        }
        [XmlElement("BurningY")]
        public float BurningY
        {
            get; set;
        }
        [XmlElement("BurningScaleX")]
        public float BurningScaleX
        {
            get; set;
        }
        [XmlElement("BurningScaleY")]
        public float BurningScaleY
        {
            get; set;
        }
        [XmlElement("BurningNameX")]
        public float BurningNameX
        {
            get; set;
        }
        [XmlElement("BurningNameY")]
        public float BurningNameY
        {
            get; set;
        }

        // Rocks
        [XmlElement("RockX")]
        public float RockX
        {
            get; set;
        }
        [XmlElement("RockY")]
        public float RockY
        {
            get; set;
        }
        [XmlElement("RockScaleX")]
        public float RockScaleX
        {
            get; set;
        }
        [XmlElement("RockScaleY")]
        public float RockScaleY
        {
            get; set;
        }
        [XmlElement("RockNameX")]
        public float RockNameX
        {
            get; set;
        }
        [XmlElement("RockNameY")]
        public float RockNameY
        {
            get; set;
        }

        //Lightning
        [XmlElement("LightningX")]
        public float LightningX
        {
            get; set;
        }
        [XmlElement("LightningY")]
        public float LightningY
        {
            get; set;
        }
        [XmlElement("LightningScaleX")]
        public float LightningScaleX
        {
            get; set;
        }
        [XmlElement("LightningScaleY")]
        public float LightningScaleY
        {
            get; set;
        }
        [XmlElement("LightningNameX")]
        public float LightningNameX
        {
            get; set;
        }
        [XmlElement("LightningNameY")]
        public float LightningNameY
        {
            get; set;
        }

        //Drowning
        [XmlElement("DrowningX")]
        public float DrowningX
        {
            get; set;
        }
        [XmlElement("DrowningY")]
        public float DrowningY
        {
            get; set;
        }
        [XmlElement("DrowningScaleX")]
        public float DrowningScaleX
        {
            get; set;
        }
        [XmlElement("DrowningScaleY")]
        public float DrowningScaleY
        {
            get; set;
        }
        [XmlElement("DrowningNameX")]
        public float DrowningNameX
        {
            get; set;
        }
        [XmlElement("DrowningNameY")]
        public float DrowningNameY
        {
            get; set;
        }

        //Guillotine
        [XmlElement("GuillotineX")]
        public float GuillotineX
        {
            get; set;
        }
        [XmlElement("GuillotineY")]
        public float GuillotineY
        {
            get; set;
        }
        [XmlElement("GuillotineScaleX")]
        public float GuillotineScaleX
        {
            get; set;
        }
        [XmlElement("GuillotineScaleY")]
        public float GuillotineScaleY
        {
            get; set;
        }
        [XmlElement("GuillotineNameX")]
        public float GuillotineNameX
        {
            get; set;
        }
        [XmlElement("GuillotineNameY")]
        public float GuillotineNameY
        {
            get; set;
        }

        //Pixel
        [XmlElement("PixelX")]
        public float PixelX
        {
            get; set;
        }
        [XmlElement("PixelY")]
        public float PixelY
        {
            get; set;
        }
        [XmlElement("PixelScaleX")]
        public float PixelScaleX
        {
            get; set;
        }
        [XmlElement("PixelScaleY")]
        public float PixelScaleY
        {
            get; set;
        }
        [XmlElement("PixelNameX")]
        public float PixelNameX
        {
            get; set;
        }
        [XmlElement("PixelNameY")]
        public float PixelNameY
        {
            get; set;
        }

        //Top Idle
        [XmlElement("TopIdleX")]
        public float TopIdleX
        {
            get; set;
        }
        [XmlElement("TopIdleY")]
        public float TopIdleY
        {
            get; set;
        }
        [XmlElement("TopIdleScaleX")]
        public float TopIdleScaleX
        {
            get; set;
        }
        [XmlElement("TopIdleScaleY")]
        public float TopIdleScaleY
        {
            get; set;
        }
        [XmlElement("TopIdleNameX")]
        public float TopIdleNameX
        {
            // With TopIdleNameY the eighth group of six is complete.
            get; set;
        }
        [XmlElement("TopIdleNameY")]
        public float TopIdleNameY
        {
            get; set;
        }
    }
}
