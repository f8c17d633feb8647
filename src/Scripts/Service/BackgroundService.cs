/*
 * Looks up background definitions loaded from XML and turns them into BackgroundData, converting
 * lynch positions from a 3000x1600 design canvas into world units. Load must be called with the
 * XML before GetBackground.
 */
using System.Xml;
using UnityEngine;

public class BackgroundService : IBackgroundService
{
    BackgroundsXML.Backgrounds backgroundsXML_;
    Vector2 designResolution_ = new Vector2(3000, 1600);

    public BackgroundService(PlatformConfig config)
    {
    }

    public override void Load(XmlDocument xmlData)
    {
        backgroundsXML_ = BackgroundsXML.Load(xmlData);
    }

    public override BackgroundData GetBackground(int id)
    {
        BackgroundData data = new BackgroundData();
        // Load must have run and id must match a Background; the first match is used.
        BackgroundsXML.Background bg = System.Array.Find(backgroundsXML_.backgrounds, b => b.id == id);

        data.Id = bg.id;
        data.Name = bg.Name;
        data.DayFile = bg.DayFile;
        data.DayFileMobile1 = bg.DayFileMobile1;
        data.DayFileMobile2 = bg.DayFileMobile2;
        data.DayLynchFile = bg.DayLynchFile;
        data.DayLynchPosition = WorldVectorFromDesignCoordinates(bg.DayLynchX, bg.DayLynchY);
        data.DayLynchScale = new Vector3(bg.DayLynchScaleX, bg.DayLynchScaleY);
        data.NightFile = bg.NightFile;
        data.NightFileMobile1 = bg.NightFileMobile1;
        data.NightFileMobile2 = bg.NightFileMobile2;
        data.NightLynchFile = bg.NightLynchFile;
        data.NightLynchPosition = WorldVectorFromDesignCoordinates(bg.NightLynchX, bg.NightLynchY);
        data.NightLynchScale = new Vector3(bg.NightLynchScaleX, bg.NightLynchScaleY);
        data.EnvironmentFile = bg.EnvironmentFile;

        // House types outside 0 to 4 fall back to Standard.
        if (bg.HouseType >= 0 && bg.HouseType <= 4)
        {
            data.HouseType = (HouseType)bg.HouseType;
        }
        else
        {
            data.HouseType = HouseType.Standard;
        }

        return data;
    }

    /// <summary>
    /// Moves the origin to the canvas centre, flips y to point up and divides by 100; for example,
    /// (1500, 800) gives (0, 0, 1) and (0, 0) gives (-15, 8, 1).
    /// </summary>
    Vector3 WorldVectorFromDesignCoordinates(float x, float y)
    {
        return new Vector3((x - designResolution_.x / 2) / 100, (designResolution_.y - y - designResolution_.y / 2) / 100, 1);
    }
}
