// Stands in for the app's image servers: a blank (white, 8-bit grey) PNG of any size.
using System.IO.Compression;
using System.Text;

namespace Valdara.Server;

public static class Png
{
    static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
    {
        uint c = (uint)n;
        for (int k = 0; k < 8; k++)
            c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    public static byte[] Blank(int width, int height)
    {
        var pixels = new MemoryStream();
        using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            var row = new byte[width + 1]; // filter byte 0, then one grey byte per pixel
            Array.Fill(row, (byte)0xFF, 1, width);
            for (int y = 0; y < height; y++)
                z.Write(row);
        }
        var header = new byte[13];
        BigEndian(header, 0, (uint)width);
        BigEndian(header, 4, (uint)height);
        header[8] = 8; // bit depth; colour type 0 (grey), compression, filter, interlace all 0
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        var word = new byte[4];
        BigEndian(word, 0, (uint)data.Length);
        s.Write(word);
        s.Write(typeAndData);
        uint crc = 0xFFFFFFFF;
        foreach (var b in typeAndData)
            crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        BigEndian(word, 0, crc ^ 0xFFFFFFFF);
        s.Write(word);
    }

    static void BigEndian(byte[] a, int at, uint v)
    {
        for (int i = 0; i < 4; i++)
            a[at + i] = (byte)(v >> (24 - 8 * i));
    }
}
