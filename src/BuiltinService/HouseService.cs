/*
 * Turns a house id, slot position and HouseType into a HouseData with day and night file names and
 * a world position, using the table that Load parsed. Load must therefore run before any lookup.
 * GetHouseData falls back to zero for an unknown id or position, picks the file pair and design
 * coordinates of the requested variant, then converts those coordinates to world space.
 */
using System;
using System.Xml;
using UnityEngine;

public class HouseService : IHouseService
{
    private HousesXML.Houses housesXML_;
    private Vector2 designResolution_ = new Vector2(3000, 1600);

    public HouseService()
    {

    }

    public override void Load(XmlDocument xmlData)
    {
        housesXML_ = HousesXML.Load(xmlData);
    }

    public override bool IsValidHouse(int id)
    {
        return Array.Exists(housesXML_.houses, house => house.id == id);
    }

    public override HouseData GetHouseData(int id, int position, HouseType type)
    {
        HouseData houseData = new HouseData();

        if(!IsValidHouse(id))
        {
            Debug.LogWarningFormat("Unknown House id {0}. Defaulting to House 0", id);
            // The fallback assumes the table defines a house with id 0.
            id = 0;
        }

        // With duplicate ids, the first matching house wins.
        HousesXML.House house = Array.Find(housesXML_.houses, h => h.id == id);
        // Valid positions run from 0 to Length - 1; for a house with three positions, 3 or -1
        // becomes 0.
        if (position < 0 || position > house.position.Length - 1)
        {
            Debug.LogWarningFormat("Unknown House Position {0}. Defaulting to Position 0", position);
            position = 0;
        }

        houseData.Id = id;
        houseData.Position = position;

        HousesXML.Position pris = house.position[position];

        // A HouseType outside these five cases leaves both file names null and Location at the
        // zero vector.
        switch (type)
        {
            case HouseType.Standard:
                houseData.DayFile = pris.DayFile;
                houseData.NightFile = pris.NightFile;
                houseData.Location = WorldVectorFromDesignCoordinates(pris.x, pris.y);
                break;
            case HouseType.Fallout:
                houseData.DayFile = pris.DayFalloutFile;
                houseData.NightFile = pris.NightFalloutFile;
                houseData.Location = WorldVectorFromDesignCoordinates(pris.FalloutX, pris.FalloutY);
                break;
            case HouseType.Holiday:
                houseData.DayFile = pris.DayHolidayFile;
                houseData.NightFile = pris.NightHolidayFile;
                houseData.Location = WorldVectorFromDesignCoordinates(pris.HolidayX, pris.HolidayY);
                break;
            case HouseType.Voxel:
                houseData.DayFile = pris.DayVoxelFile;
                houseData.NightFile = pris.NightVoxelFile;
                houseData.Location = WorldVectorFromDesignCoordinates(pris.VoxelX, pris.VoxelY);
                break;
            case HouseType.Winter:
                houseData.DayFile = pris.DayWinterFile;
                houseData.NightFile = pris.NightWinterFile;
                houseData.Location = WorldVectorFromDesignCoordinates(pris.WinterX, pris.WinterY);
                break;
        }

        return houseData;
    }

    private Vector3 WorldVectorFromDesignCoordinates(float x, float y)
    {
        // Moves the origin from the canvas's top-left with y pointing down to its centre with y
        // pointing up, at 100 pixels per unit. For example, (1500, 800) maps to (0, 0, 1) and (0,
        // 0) maps to (-15, 8, 1); z is always 1.
        return new Vector3((x - designResolution_.x / 2.0f) / 100.0f, (designResolution_.y - y - designResolution_.y / 2.0f) / 100.0f, 1.0f);
    }
}
