using System;

/// Reads a texture file's header and data in order: little-endian 32-bit numbers and runs of bytes.
class ByteBlock
{
    /// <summary>
    /// Advances with every read. Reads must follow the file order.
    /// </summary>
    protected byte[] bytes_;
    protected int offset_;

    protected ByteBlock() {}

    public ByteBlock(byte[] bytes)
    {
        bytes_ = bytes;
    }

    protected UInt32 readUint()
    {
        // BitConverter uses host byte order and throws if fewer than 4 bytes remain.
        UInt32 value = BitConverter.ToUInt32(bytes_, offset_);
        offset_ += 4;
        return value;
    }

    protected byte[] readBytes(int count)
    {
        byte[] result = new byte[count];
        Array.Copy(bytes_, offset_, result, 0, count);
        offset_ += count;
        return result;
    }

    /// The bytes left.
    protected byte[] readBytes()
    {
        // Returns an empty array when everything has been read.
        return readBytes(bytes_.Length - offset_);
    }
}
