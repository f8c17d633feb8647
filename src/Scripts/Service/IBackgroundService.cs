/*
 * Contract for loading background XML and looking backgrounds up by id.
 */
using BMG;
using System.Xml;

public abstract class IBackgroundService : ILoaded<XmlDocument>
{
    abstract public void Load(XmlDocument xmlDoc);
    abstract public BackgroundData GetBackground(int id);
}
