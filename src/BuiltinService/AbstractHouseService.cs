/*
 * Defines the plain house record that lookups return, and the abstract contract for loading house
 * definitions from an XML document and querying them by id.
 */
using System.Xml;
using UnityEngine;

public class HouseData
{
    public string name;
    public int Id;
    public int Position;
    public Vector3 Location;
    public string DayFile;
    public string NightFile;
}

public abstract class IHouseService : ILoaded<XmlDocument>
{
    public abstract void Load(XmlDocument xmlDoc);
    public abstract HouseData GetHouseData(int id, int position, HouseType type);
    public abstract bool IsValidHouse(int id);
}
