// Stand-in for UnityEngine's textures and sprites: Texture2D keeps its pixels (bottom row first) and
// EncodeToPNG/LoadImage write and read real PNG files; Texture3D and RenderTexture keep values only.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
        public int mipmapCount { get; protected set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color[w * h];
        }

        public Color GetPixel(int x, int y)
        {
            // Always clamps, whatever wrapMode holds, unlike Unity, where GetPixel repeats or
            // clamps coordinates outside the texture according to its wrapMode.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        /// <summary>
        /// Does nothing here because pixels live only in m_Pixels and there is no GPU copy, whereas
        /// Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Nothing is rendered, so the screen reads as opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>An 8-bit RGBA PNG, top row first as PNG wants.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 4 + 1) * height];
            int k = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    raw[k++] = c.r;
                    raw[k++] = c.g;
                    raw[k++] = c.b;
                    raw[k++] = c.a;
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            // Colour type 6 (RGBA) is written for every texture whatever its format, unlike Unity,
            // which leaves the alpha channel out of the PNG for a format without one such as
            // RGB24.
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", Zlib(raw));
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Reads a PNG (8-bit grey, grey+alpha, RGB, RGBA or palette; not interlaced), taking its size.
        /// Returns false, leaving the texture as it was, for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                // Only PNG data is read, so JPG bytes return false here, unlike Unity, whose
                // LoadImage also loads JPG.
                return DecodePng(data);
            }
            catch (Exception)
            {
                return false;
            }
        }

        bool DecodePng(byte[] data)
        {
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
            {
                return false;
            }
            int w = 0, h = 0, depth = 0, type = 0, interlace = 0;
            byte[] palette = null, alphas = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = (int)ReadBigEndian(data, p);
                string name = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                int body = p + 8;
                if (name == "IHDR")
                {
                    w = (int)ReadBigEndian(data, body);
                    h = (int)ReadBigEndian(data, body + 4);
                    depth = data[body + 8];
                    type = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (name == "PLTE")
                {
                    palette = Slice(data, body, len);
                }
                else if (name == "tRNS")
                {
                    alphas = Slice(data, body, len);
                }
                else if (name == "IDAT")
                {
                    idat.Write(data, body, len);
                }
                else if (name == "IEND")
                {
                    break;
                }
                p = body + len + 4;
            }
            int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (depth != 8 || channels == 0 || interlace != 0 || w <= 0 || h <= 0 || (type == 3 && palette == null))
            {
                return false;
            }
            int stride = w * channels;
            var raw = new byte[(stride + 1) * h];
            idat.Position = 2;
            using (var inflate = new DeflateStream(idat, CompressionMode.Decompress))
            {
                for (int read = 0, n; read < raw.Length; read += n)
                {
                    n = inflate.Read(raw, read, raw.Length - read);
                    if (n == 0)
                    {
                        return false;
                    }
                }
            }
            var pixels = new Color[w * h];
            var prev = new byte[stride];
            var line = new byte[stride];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
                Unfilter(filter, line, prev, channels);
                for (int x = 0; x < w; x++)
                {
                    int i = x * channels;
                    byte r, g, b, a = 255;
                    switch (type)
                    {
                        case 0: r = g = b = line[i]; break;
                        case 4: r = g = b = line[i]; a = line[i + 1]; break;
                        case 2: r = line[i]; g = line[i + 1]; b = line[i + 2]; break;
                        case 6: r = line[i]; g = line[i + 1]; b = line[i + 2]; a = line[i + 3]; break;
                        default:
                            int e = line[i];
                            r = palette[e * 3]; g = palette[e * 3 + 1]; b = palette[e * 3 + 2];
                            if (alphas != null && e < alphas.Length) { a = alphas[e]; }
                            break;
                    }
                    pixels[(h - 1 - row) * w + x] = new Color32(r, g, b, a);
                }
                var swap = prev; prev = line; line = swap;
            }
            Resize(w, h);
            m_Pixels = pixels;
            return true;
        }

        static void Unfilter(int filter, byte[] line, byte[] prev, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int left = i >= bpp ? line[i - bpp] : 0;
                int up = prev[i];
                int upLeft = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = left; break;
                    case 2: add = up; break;
                    case 3: add = (left + up) / 2; break;
                    case 4:
                        int pa = Math.Abs(up - upLeft), pb = Math.Abs(left - upLeft), pc = Math.Abs(left + up - 2 * upLeft);
                        add = pa <= pb && pa <= pc ? left : pb <= pc ? up : upLeft;
                        break;
                    default: add = 0; break;
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        static byte[] Slice(byte[] data, int start, int len)
        {
            var result = new byte[len];
            Array.Copy(data, start, result, 0, len);
            return result;
        }

        /// <summary>zlib stream: header, deflate data, Adler-32 of the input.</summary>
        static byte[] Zlib(byte[] raw)
        {
            var ms = new MemoryStream();
            ms.WriteByte(0x78);
            ms.WriteByte(0x9C);
            using (var deflate = new DeflateStream(ms, CompressionLevel.Optimal, true))
            {
                deflate.Write(raw, 0, raw.Length);
            }
            uint s1 = 1, s2 = 0;
            foreach (byte b in raw)
            {
                s1 = (s1 + b) % 65521;
                s2 = (s2 + s1) % 65521;
            }
            var adler = new byte[4];
            BigEndian(adler, 0, (s2 << 16) | s1);
            ms.Write(adler, 0, 4);
            return ms.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + body.Length; i++)
            {
                crc ^= i < 8 ? head[i] : body[i - 8];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            var tail = new byte[4];
            BigEndian(tail, 0, ~crc);
            s.Write(tail, 0, 4);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static uint ReadBigEndian(byte[] b, int at)
        {
            return ((uint)b[at] << 24) | ((uint)b[at + 1] << 16) | ((uint)b[at + 2] << 8) | b[at + 3];
        }
    }

    public sealed class Texture3D : Texture
    {
        Color[] m_Pixels;
        public int depth { get; private set; }

        /// <summary>
        /// format and mipChain are ignored: format is not kept and mipmapCount stays 1, whereas
        /// Unity's Texture3D builds a mip chain when mipChain is true.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            m_Pixels = new Color[width * height * depth];
        }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        /// <summary>
        /// Empty, as in Texture2D, so nothing is sent to a GPU, unlike Unity's Apply.
        /// </summary>
        public void Apply() { }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// A plain field, so setting it changes no render target, unlike Unity's
        /// RenderTexture.active, which switches where rendering and ReadPixels go.
        /// </summary>
        public static RenderTexture active;

        /// <summary>
        /// depth is ignored and not kept, while Unity stores it as the depth buffer's bit count in
        /// RenderTexture.depth.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels, as in Unity.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is given as a 0..1 fraction of the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }
    }
}
