// Stand-in for Unity's Texture, Texture2D and RenderTexture: sizes (and a render texture's format) kept in memory; nothing is drawn.

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 4, m_Height = 4;

        /// <summary>In pixels; settable so that a placeholder asset can give its size.</summary>
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public class RenderTexture : Texture
    {
        [SerializeField] private RenderTextureFormat m_Format = RenderTextureFormat.Default;

        public RenderTextureFormat format { get { return m_Format; } set { m_Format = value; } }

        internal RenderTexture() { }
        /// <summary>No depth buffer is kept, as nothing is drawn.</summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; m_Format = format;
        }
    }
}
