// Stand-in for Unity's Texture, Texture2D, Sprite and TextAsset: LoadImage takes a PNG's size from its IHDR; EncodeToPNG writes a valid PNG of that size in one colour.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size of a PNG image; false, and the texture unchanged, for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also decodes JPG data and replaces the texture's pixels; this stub
            // reads only a PNG's IHDR width and height, keeps no pixels, and gives false for JPG
            // bytes.
            if (!PngSize(data, out int w, out int h))
                return false;
            width = w;
            height = h;
            return true;
        }

        /// <summary>An 8-bit RGBA PNG of the texture's size, every pixel opaque white.</summary>
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(signature);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4];
                row.AsSpan(1).Fill(255);
                for (int y = 0; y < height; y++)
                    z.Write(row);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool PngSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
                return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return width > 0 && height > 0;
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            png.Write(head);
            png.Write(data);
            var crc = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(crc, Crc(Crc(0xFFFFFFFF, head.AsSpan(4)), data) ^ 0xFFFFFFFF);
            png.Write(crc);
        }

        static uint Crc(uint c, ReadOnlySpan<byte> data)
        {
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored: the sprite keeps only its texture, while Unity's
        /// Sprite.Create also stores them for the sprite's rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }
}
