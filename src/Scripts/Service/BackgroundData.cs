using UnityEngine;

/// One town background with its files and where the lynch scene sits, in world units.
public class BackgroundData
{
    public int Id;
    public string Name;
    public string DayFile;
    public string DayFileMobile1;
    public string DayFileMobile2;
    public string NightFile;
    public string NightFileMobile1;
    public string NightFileMobile2;
    public string DayLynchFile;
    public string NightLynchFile;
    public string EnvironmentFile;
    public Vector3 DayLynchPosition;
    public Vector3 DayLynchScale;
    public Vector3 NightLynchPosition;
    public Vector3 NightLynchScale;
    public HouseType HouseType;
}
