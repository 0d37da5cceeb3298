// Stand-in for the derivative service's thumbnail renderer: writes a blank (white, 8-bit grey) PNG by hand.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CloudService
{
    internal static class Png
    {
        private static readonly uint[] s_crcTable = MakeCrcTable();

        /// <summary>A white image of the given size as PNG bytes.</summary>
        public static byte[] Blank(int width, int height)
        {
            // Each scan line is a filter byte (0 = none) followed by one grey byte per pixel.
            var pixels = new byte[(width + 1) * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = i % (width + 1) == 0 ? (byte)0 : (byte)0xFF;

            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
                deflate.Write(pixels, 0, pixels.Length);
            WriteUInt(zlib, Adler32(pixels));

            var header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5); // bit depth 8, greyscale, deflate, no filter, no interlace

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            WriteUInt(png, (uint)data.Length);
            png.Write(typeBytes, 0, 4);
            png.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { typeBytes, data })
                foreach (byte b in part)
                    crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            WriteUInt(png, crc ^ 0xFFFFFFFF);
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private static void WriteUInt(Stream s, uint value)
        {
            s.WriteByte((byte)(value >> 24));
            s.WriteByte((byte)(value >> 16));
            s.WriteByte((byte)(value >> 8));
            s.WriteByte((byte)value);
        }
    }
}
