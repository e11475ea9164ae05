// Stand-in for UnityEngine's Texture, Texture2D and TextureFormat: sizes and formats without pixels; PNG/JPEG headers are read, blank images written.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        private TextureFormat m_Format = TextureFormat.ARGB32;
        // The image file last loaded by LoadImage, handed back by the encoder of the same kind.
        private byte[] m_Encoded;
        private bool m_EncodedIsPng;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        // Takes the size from a PNG (IHDR) or JPEG (SOF) header: PNG loads as ARGB32, JPEG as RGB24.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (ReadPngSize(data, out w, out h))
            {
                m_EncodedIsPng = true;
                m_Format = TextureFormat.ARGB32;
            }
            else if (ReadJpegSize(data, out w, out h))
            {
                m_EncodedIsPng = false;
                m_Format = TextureFormat.RGB24;
            }
            else
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            // Unlike Unity, which decodes the pixels, only the header's size is read, and the
            // file's bytes are kept for the encoder of the same kind to return.
            m_Encoded = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG()
        {
            if (m_Encoded != null && m_EncodedIsPng)
            {
                // The loaded PNG comes back unchanged, whereas Unity encodes the texture's current
                // pixels afresh.
                return (byte[])m_Encoded.Clone();
            }
            // With no PNG loaded the result is blank rather than the pixels Unity would encode; an
            // RGB24 texture gives a PNG without alpha.
            return BlankPng(m_Width, m_Height, m_Format != TextureFormat.RGB24);
        }

        public byte[] EncodeToJPG()
        {
            if (m_Encoded != null && !m_EncodedIsPng)
            {
                return (byte[])m_Encoded.Clone();
            }
            // A loaded PNG is not carried over: the JPEG is plain grey at the texture's size,
            // where Unity would encode its pixels.
            return BlankJpeg(m_Width, m_Height);
        }

        private static readonly byte[] s_PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        private static int ReadBigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | d[at + i];
            }
            return v;
        }

        private static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24 || !d.AsSpan(0, 8).SequenceEqual(s_PngSignature) || d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R')
            {
                return false;
            }
            w = ReadBigEndian(d, 16, 4);
            h = ReadBigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        private static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int p = 2;
            while (p + 3 < d.Length)
            {
                if (d[p] != 0xFF)
                {
                    return false;
                }
                byte marker = d[p + 1];
                if (marker == 0xFF)
                {
                    p++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    p += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                int length = ReadBigEndian(d, p + 2, 2);
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame && p + 9 <= d.Length)
                {
                    h = ReadBigEndian(d, p + 5, 2);
                    w = ReadBigEndian(d, p + 7, 2);
                    return w > 0 && h > 0;
                }
                p += 2 + length;
            }
            return false;
        }

        private static uint[] s_CrcTable;

        private static uint Crc(byte[] data, int start, int count)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++)
            {
                crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteBigEndian(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] block = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                block[i] = (byte)type[i];
            }
            Array.Copy(data, 0, block, 4, data.Length);
            WriteBigEndian(s, (uint)data.Length);
            s.Write(block, 0, block.Length);
            WriteBigEndian(s, Crc(block, 0, block.Length));
        }

        // A width x height PNG, all zero (transparent black, or black without alpha).
        private static byte[] BlankPng(int width, int height, bool alpha)
        {
            MemoryStream png = new MemoryStream();
            png.Write(s_PngSignature, 0, s_PngSignature.Length);
            MemoryStream header = new MemoryStream();
            WriteBigEndian(header, (uint)width);
            WriteBigEndian(header, (uint)height);
            header.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * (alpha ? 4 : 3)];
                for (int y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // A width x height baseline greyscale JPEG, mid grey: every 8x8 block is a zero DC difference and
        // an end-of-block, each coded by a one-bit Huffman code.
        private static byte[] BlankJpeg(int width, int height)
        {
            MemoryStream jpg = new MemoryStream();
            byte[] quant = new byte[69];
            quant[0] = 0xFF; quant[1] = 0xDB; quant[3] = 67;
            for (int i = 5; i < quant.Length; i++)
            {
                quant[i] = 1;
            }
            jpg.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
            jpg.Write(quant, 0, quant.Length);
            jpg.Write(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 }, 0, 13);
            foreach (byte tableClass in new byte[] { 0x00, 0x10 })
            {
                byte[] huffman = new byte[22];
                huffman[0] = 0xFF; huffman[1] = 0xC4; huffman[3] = 20;
                huffman[4] = tableClass;
                huffman[5] = 1;
                jpg.Write(huffman, 0, huffman.Length);
            }
            jpg.Write(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0x00, 0, 63, 0 }, 0, 10);
            long bits = 2L * ((width + 7) / 8) * ((height + 7) / 8);
            byte[] scan = new byte[(bits + 7) / 8];
            int spare = (int)(scan.Length * 8 - bits);
            if (spare > 0)
            {
                scan[scan.Length - 1] = (byte)((1 << spare) - 1);
            }
            jpg.Write(scan, 0, scan.Length);
            jpg.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return jpg.ToArray();
        }
    }
}
