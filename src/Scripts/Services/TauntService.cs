/*
 * Parses every Taunt element into a TauntData and keeps the list for lookups. For each TauntPhase
 * value it looks for a child element of the same name; if present, its Position children, in
 * document order, become the per-seat positions, each turned from design pixels into world units.
 * Phases with no element are left out of Positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BMG;
using UnityEngine;

/// Reads Taunts.xml: Taunt[@id] with Name, Path, SoundFile, RemoveCharacterFrame and, for each phase
/// it is shown in (Day, Night, Dead), one Position[@x][@y][@scaleX][@scaleY] per seat in design coordinates.
public class TauntService : ITauntService
{
    private IServiceLogger logger_;
    private List<TauntData> taunts_ = new List<TauntData>();
    private Vector2 designResolution_ = new Vector2(3000, 1600);

    public TauntService(IServiceLogger logger)
    {
        logger_ = logger;
    }

    public override void Load(XmlDocument xmlDoc)
    {
        // The new list replaces taunts_ only after every taunt has parsed, so a parse error keeps
        // the earlier list.
        List<TauntData> taunts = new List<TauntData>();
        foreach (XmlElement node in xmlDoc.SelectNodes("/Taunts/Taunt"))
        {
            TauntData taunt = new TauntData();
            taunt.Id = int.Parse(node.GetAttribute("id"));
            // Name, Path and SoundFile are required: a missing element makes the indexer return
            // null and this read throw.
            taunt.Name = node["Name"].InnerText;
            taunt.Path = node["Path"].InnerText;
            taunt.SoundFile = node["SoundFile"].InnerText;
            // Optional; 0 when absent.
            taunt.RemoveCharacterFrame = node["RemoveCharacterFrame"] != null ? int.Parse(node["RemoveCharacterFrame"].InnerText) : 0;
            foreach (TauntPhase phase in Enum.GetValues(typeof(TauntPhase)))
            {
                XmlElement positions = node[phase.ToString()];
                if (positions != null)
                {
                    List<TauntData.PositionInfo> seats = new List<TauntData.PositionInfo>();
                    foreach (XmlElement p in positions.SelectNodes("Position"))
                    {
                        TauntData.PositionInfo info = new TauntData.PositionInfo();
                        info.Position = WorldVectorFromDesignCoordinates(ParseFloat(p, "x"), ParseFloat(p, "y"));
                        info.Scale = new Vector2(ParseFloat(p, "scaleX"), ParseFloat(p, "scaleY"));
                        seats.Add(info);
                    }
                    taunt.Positions.Add(phase, seats.ToArray());
                }
            }
            taunts.Add(taunt);
        }
        taunts_ = taunts;
        logger_.LogFormat("Loaded {0} Taunts.", taunts_.Count);
    }

    public override List<TauntData> GetTauntData()
    {
        // Returns the stored list itself, not a copy.
        return taunts_;
    }

    public override TauntData GetTauntData(int id)
    {
        // First taunt with this id, or null when none matches.
        return taunts_.Find(t => t.Id == id);
    }

    private static float ParseFloat(XmlElement node, string name)
    {
        return float.Parse(node.GetAttribute(name), CultureInfo.InvariantCulture);
    }

    private Vector3 WorldVectorFromDesignCoordinates(float x, float y)
    {
        // Origin moved to the centre of the 3000x1600 design space, y flipped, 100 pixels per
        // unit; e.g. (0, 0) becomes (-15, 8, 0).
        return new Vector3((x - designResolution_.x / 2) / 100, (designResolution_.y - y - designResolution_.y / 2) / 100, 0);
    }
}
