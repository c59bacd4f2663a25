/*
 * Deflate block types, numbered as in the format's two-bit block header.
 */
namespace Unity.IO.Compression
{
    enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2
    }
}
