// Stand-in for Unity's asset classes TextAsset, Texture2D, Sprite and AudioClip (blank placeholder content).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public class Texture2D : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only a PNG signature is accepted, so JPEG data returns false here, although Unity's
            // LoadImage decodes both PNG and JPEG and fills in the pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = BE(data, 16);
            height = BE(data, 20);
            return true;
        }
        static int BE(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        /// <summary>A blank (black) PNG of this size.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3], 0, 1 + width * 3);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            PutBE(ihdr, 0, width); PutBE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void PutBE(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            PutBE(b, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            PutBE(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }
        /// <summary>
        /// Empty here: no pixels are read, unlike Unity, which copies them from the active render
        /// target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        /// <summary>
        /// Empty too; Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
        internal Sprite(string name, Texture2D texture) { this.name = name; this.texture = texture; rect = new Rect(0, 0, texture.width, texture.height); }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot is stored exactly as passed, whereas Unity takes it relative to the rect
            // (0 to 1) and its pivot property reports pixels. So Create(t, new Rect(0, 0, 64, 64),
            // new Vector2(0.5f, 0.5f)) gives (0.5, 0.5) here but (32, 32) in Unity.
            return new Sprite { name = texture?.name ?? "", texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
        internal static Sprite Blank(string name) { return new Sprite(name, new Texture2D(2, 2) { name = name }); }
    }

    public sealed class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 1000;
        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        /// <summary>Samples from the data, wrapping around.</summary>
        public bool GetData(float[] buffer, int offsetSamples)
        {
            int n = samples * channels;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = data == null || n == 0 ? 0 : data[(offsetSamples * channels + i) % n];
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            int n = samples * channels;
            if (n == 0) return false;
            if (data == null) data = new float[n];
            for (int i = 0; i < buffer.Length; i++) data[(offsetSamples * channels + i) % n] = buffer[i];
            return true;
        }

        /// <summary>Clip from a PCM WAV file (8/16-bit).</summary>
        internal static AudioClip FromWav(byte[] b, string name)
        {
            var c = new AudioClip { name = name };
            int bits = 8, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt ") { c.channels = BitConverter.ToInt16(b, pos + 10); c.frequency = BitConverter.ToInt32(b, pos + 12); bits = BitConverter.ToInt16(b, pos + 22); }
                if (id == "data")
                {
                    size = Math.Min(size, b.Length - pos - 8);
                    int bytesPer = Math.Max(1, bits / 8);
                    c.samples = size / (bytesPer * Math.Max(1, c.channels));
                    c.data = new float[c.samples * c.channels];
                    for (int i = 0; i < c.data.Length; i++)
                        c.data[i] = bits == 16 ? BitConverter.ToInt16(b, pos + 8 + i * 2) / 32768f : (b[pos + 8 + i] - 128) / 128f;
                    break;
                }
                pos += 8 + size + (size & 1);
            }
            return c;
        }
    }
}
