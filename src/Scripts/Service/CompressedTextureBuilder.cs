using UnityEngine;

/// Makes a texture from the bytes of a file in the platform's native texture format.
public static class CompressedTextureBuilder
{
    public static Texture2D GetTexture2D(byte[] data, string extension)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(data);
        return texture;
    }
}
