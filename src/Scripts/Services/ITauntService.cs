/*
 * Taunt data loaded from XML, then read as a whole list or by id.
 */
using System.Collections.Generic;
using System.Xml;

public abstract class ITauntService : ILoaded<XmlDocument>
{
    public abstract void Load(XmlDocument xmlDoc);
    public abstract List<TauntData> GetTauntData();
    public abstract TauntData GetTauntData(int id);
}
