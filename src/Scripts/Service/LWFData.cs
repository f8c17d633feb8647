using UnityEngine;

/// An LWF animation as AssetService loads it: its texture (name.png) and its data (name.bytes).
public class LWFData
{
    public Texture2D Texture;
    public byte[] Data;
}
