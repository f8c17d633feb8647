/*
 * Parses a KTX texture from a byte array and turns it into a Unity Texture2D. The constructor
 * reads the header fields one after another through the ByteBlock readers, then the key/value
 * metadata, the imageSize word and the texture bytes, so the read order must match the file layout
 * exactly. Before building the texture it rejects a metadata size larger than the whole file and
 * any width or height that is zero or above SystemInfo.maxTextureSize, throwing ArgumentException
 * in both cases.
 */
using System;
using UnityEngine;

class KTXTexture : ByteBlock
{
    public Texture2D texture;

    public UInt32 endianness;
    public UInt32 glType;
    public UInt32 glTypeSize;
    public UInt32 glFormat;
    public UInt32 glInternalFormat;
    public UInt32 glBaseInternalFormat;
    public UInt32 pixelWidth;
    public UInt32 pixelHeight;
    public UInt32 pixelDepth;
    public UInt32 numberOfArrayElements;
    public UInt32 numberOfFaces;
    public UInt32 numberOfMipmapLevels;
    public UInt32 bytesOfKeyValueData;
    public byte[] FileIdentifier;
    public byte[] MetaData;

    public UInt32 imageSize;
    public byte[] TextureData;

    KTXTexture() {}
    
    public KTXTexture(byte[] bytes) : base(bytes)
    {
        FileIdentifier = readBytes(12);
        endianness = readUint();
        glType = readUint();
        glTypeSize = readUint();
        glFormat = readUint();
        glInternalFormat = readUint();
        glBaseInternalFormat = readUint();
        pixelWidth = readUint();
        pixelHeight = readUint();
        pixelDepth = readUint();
        numberOfArrayElements = readUint();
        numberOfFaces = readUint();
        numberOfMipmapLevels = readUint();
        bytesOfKeyValueData = readUint();
        // Checking against the file length first also keeps the later int cast from going
        // negative, since any value above int.MaxValue already fails here.
        if (bytesOfKeyValueData > bytes.Length) {
            throw new ArgumentException("KTX key/value data size exceeds file size");
        }
        MetaData = readBytes((int)bytesOfKeyValueData);

        // each mip is a UInt32, then each side in bytes, then padded to 4
        // data are right after the metadata
        imageSize = readUint();
        TextureData = readBytes();

        if (pixelWidth == 0 || pixelHeight == 0 ||
            pixelWidth > SystemInfo.maxTextureSize || pixelHeight > SystemInfo.maxTextureSize) {
            throw new ArgumentException("KTX texture dimensions are out of range");
        }

        texture = new Texture2D((int)pixelWidth, (int)pixelHeight, TextureFormat.ETC2_RGB, false);
        texture.LoadRawTextureData(TextureData);
        texture.Apply();
    }
}
