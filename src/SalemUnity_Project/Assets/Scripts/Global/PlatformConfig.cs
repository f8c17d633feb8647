/*
 * Per-platform settings with no logic; LocalAssetsOnly starts false, and the other fields start at
 * their defaults.
 */
using UnityEngine;

public class PlatformConfig 
{
    public IStore Store;
    public bool LocalAssetsOnly = false;
    public string AssetCacheDirectory;
    public string LocalAssetDirectory;
    public string NativeTextureExtension;
    public AudioType AudioType;
    public Client.Platform Platform;
}
