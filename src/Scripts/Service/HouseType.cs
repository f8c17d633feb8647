/// The look of the town's houses; a background names one by number (0-4).
public enum HouseType
{
    Standard,
    Fallout,
    Holiday,
    Voxel,
    Winter
}
