// Stand-in for Unity's Texture, Texture2D and RenderTexture: sizes, formats and pixels kept in memory; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 4, m_Height = 4;
        [SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;
        [SerializeField] private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;
        [SerializeField] private int m_AnisoLevel = 1;

        /// <summary>In pixels; settable so that a placeholder asset can give its size.</summary>
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public int anisoLevel { get { return m_AnisoLevel; } set { m_AnisoLevel = value; } }
        public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] internal TextureFormat m_Format = TextureFormat.RGBA32;
        [SerializeField] private Color[] _pixels;

        internal Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; m_Format = textureFormat;
        }

        public TextureFormat format { get { return m_Format; } }

        private Color[] Pixels
        {
            get
            {
                if (_pixels == null || _pixels.Length != m_Width * m_Height)
                {
                    _pixels = new Color[Math.Max(0, m_Width * m_Height)];
                    for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.white;
                }
                return _pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return Pixels[y * m_Width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels[y * m_Width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
        public Color32[] GetPixels32()
        {
            Color[] p = Pixels;
            Color32[] r = new Color32[p.Length];
            for (int i = 0; i < p.Length; i++) r[i] = p[i];
            return r;
        }
        public void SetPixels32(Color32[] colors)
        {
            Color[] p = Pixels;
            for (int i = 0; i < colors.Length && i < p.Length; i++) p[i] = colors[i];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_Width = width; m_Height = height; _pixels = null; return true; }

        private static Texture2D _white, _black;
        public static Texture2D whiteTexture { get { return _white ?? (_white = Solid("UnityWhite", Color.white)); } }
        public static Texture2D blackTexture { get { return _black ?? (_black = Solid("UnityBlack", Color.black)); } }
        private static Texture2D Solid(string name, Color c)
        {
            Texture2D t = new Texture2D(4, 4) { name = name };
            for (int i = 0; i < t.Pixels.Length; i++) t.Pixels[i] = c;
            return t;
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture _active;
        [NonSerialized] private bool _created;
        [SerializeField] private int m_Depth;
        [SerializeField] private RenderTextureFormat m_Format = RenderTextureFormat.Default;
        [SerializeField] private int m_AntiAliasing = 1;

        public int depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTextureFormat format { get { return m_Format; } set { m_Format = value; } }
        public int antiAliasing { get { return m_AntiAliasing; } set { m_AntiAliasing = value; } }

        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; m_Depth = depth; m_Format = format;
        }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

        public static RenderTexture active { get { return _active; } set { _active = value; } }
        public bool Create() { _created = true; return true; }
        public void Release() { _created = false; }
        public bool IsCreated() { return _created; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            RenderTexture t = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
            t.Create();
            return t;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }
}
