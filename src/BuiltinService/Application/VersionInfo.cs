using System;

/// The client's version, read with JsonUtility from ApplicationController's version file.
[Serializable]
public class VersionInfo
{
    /// <summary>
    /// JsonUtility fills public fields by name, so these names must match the file's keys.
    /// </summary>
    public int major;
    public int minor;
    public int patch;
    public int build;
}
