/*
 * Maps a StringTable root holding Entry elements, each with key and style attributes and the text
 * as its content. Load deserializes raw bytes into that shape for LocalizationService.Load.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.IO;

[Serializable]
public class XMLStringTable
{
    public static StringTable Load(byte[] xmlData)
    {
        XmlSerializer ser = new XmlSerializer(typeof(StringTable));
        MemoryStream memo = new MemoryStream(xmlData);
        StringTable d = ser.Deserialize(memo) as StringTable;

        return d;
    }

    [XmlRootAttribute("StringTable")]
    public class StringTable
    {
        [XmlElementAttribute("Entry")]
        public TextEntry[] entries
        {
            get;
            set;
        }
    }

    public class TextEntry
    {
        [XmlAttribute("key")]
        public string key
        {
            get;
            set;
        }

        /// <summary>
        /// A missing attribute leaves this null, which Load treats as no style.
        /// </summary>
        [XmlAttribute("style")]
        public string style
        {
            get;
            set;
        }

        /// <summary>
        /// XmlText binds the element's text content, so an empty element leaves this null.
        /// </summary>
        [XmlText]
        public string value
        {
            get;
            set;
        }
    }
}
