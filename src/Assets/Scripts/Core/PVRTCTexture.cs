using System;
using System.Collections.Generic;
using UnityEngine;

class PVRTCTexture : ByteBlock
{
    /// <summary>
    /// Only PixelFormat1 values 0–3 produce a texture. Any other value leaves texture null.
    /// </summary>
    public readonly Dictionary<uint, TextureFormat> PVRTCFormatMap = new Dictionary<uint, TextureFormat>() {
        {0, TextureFormat.PVRTC_RGB2 },
        {1, TextureFormat.PVRTC_RGBA2 },
        {2, TextureFormat.PVRTC_RGB4 },
        {3, TextureFormat.PVRTC_RGBA4 }
    };

    // https://github.com/powervr-graphics/PVRTexTool/blob/master/Documentation/PVRTextureFileFormatSpecification.md#-version-3-file-format
    public uint Version;
    public uint Flags;
    public uint PixelFormat1; // Even for non-compressed textures, this is a multi-valued field where the low 32-bits defines the channel bit ordering.
    public uint PixelFormat2; // For non-compressed textures, this contains the number of bits per channel.
    public uint ColourSpace; // (0 = lRGB, 1 = sRGB). Non-sRGB compatible textures must always set this to 0.
    public uint ChannelType; // (0 = UnsignedByteNorm, 1 = SignedByteNorm, 2 = UnsignedShortNorm, 3 = SignedShortNorm, 4 = UnsignedIntegerNorm, 5 = SignedIntegerNorm, 6 = UnsignedFloat, 7 = SignedFloat)
    public uint Height;
    public uint Width;
    public uint Depth;
    public uint NumSurfaces; // This is the number of 3D textures, or volume textures. This is normally 1.
    public uint NumFaces; // If the texture is a cube map, this will define the number of faces. If the texture is not a cube map, this must be 1.
    public uint MIPMapCount;
    public uint MetaDataSize; // size of all metadata - metadata describes various useful information about the texture

    public byte[] MetaData;
    public byte[] TextureData;

    public Texture2D texture;

    PVRTCTexture() { }

    public PVRTCTexture(byte[] bytes) : base(bytes)
    {
        // The header fields are read in file order, and this order must match the layout in the
        // format specification.
        Version = this.readUint();
        Flags = this.readUint();
        PixelFormat1 = this.readUint();
        PixelFormat2 = this.readUint();
        ColourSpace = this.readUint();
        ChannelType = this.readUint();
        Height = this.readUint();
        Width = this.readUint();
        Depth = this.readUint();
        NumSurfaces = this.readUint();
        NumFaces = this.readUint();
        MIPMapCount = this.readUint();
        MetaDataSize = this.readUint();

        // Caps MetaDataSize at the file length, which is at most int.MaxValue. Without this, a
        // larger uint would turn negative in the (int) cast below.
        if (MetaDataSize > bytes.Length) {
            throw new ArgumentException("PVR metadata size exceeds file size");
        }

        if (MetaDataSize > 0) {
            MetaData = this.readBytes((int)MetaDataSize);
        }

        // Everything after the metadata is taken as pixel data for the single top mip level.
        TextureData = this.readBytes();
        
        TextureFormat? textureFormat = this.PVRTCFormatMap.GetValue(PixelFormat1);
        // Zero sizes or sizes above the GPU limit leave texture null instead of failing in the
        // Texture2D constructor.
        bool dimensionsValid = Width > 0 && Height > 0 &&
            Width <= SystemInfo.maxTextureSize && Height <= SystemInfo.maxTextureSize;
        if (textureFormat != null && dimensionsValid) {
            this.texture = new Texture2D((int)Width, (int)Height, (TextureFormat)textureFormat, false);
            this.texture.LoadRawTextureData(this.TextureData);
            texture.Apply();
        }
    }
}
