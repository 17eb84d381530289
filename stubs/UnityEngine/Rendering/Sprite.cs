// Stand-in for Unity's Sprite and Font: a sprite is a rectangle of a texture with a pivot and a pixels-per-unit
// scale (a blank placeholder texture when the art is missing); a font is a name. Nothing is drawn.
using System;

namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private bool m_PivotSet;
        [SerializeField] private float m_PixelsPerUnit = 100f;
        [SerializeField] private Vector4 m_Border;

        internal Sprite() { }

        /// <summary>The texture the sprite is cut from; a blank one of the sprite's size when none was given.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    Rect r = rect;
                    m_Texture = new Texture2D(Math.Max(1, (int)(r.x + r.width)), Math.Max(1, (int)(r.y + r.height))) { name = name };
                }
                return m_Texture;
            }
            internal set { m_Texture = value; }
        }
        /// <summary>In pixels of the texture: the whole texture when not given, 100x100 when there is no texture either.</summary>
        public Rect rect
        {
            get
            {
                if (m_Rect.width > 0f && m_Rect.height > 0f) return m_Rect;
                return m_Texture != null ? new Rect(0f, 0f, m_Texture.width, m_Texture.height) : new Rect(0f, 0f, 100f, 100f);
            }
            internal set { m_Rect = value; }
        }
        public Rect textureRect { get { return rect; } }
        /// <summary>In pixels from the rect's bottom-left corner; the rect's centre when not given.</summary>
        public Vector2 pivot
        {
            get { return m_PivotSet ? m_Pivot : rect.size * 0.5f; }
            internal set { m_Pivot = value; m_PivotSet = true; }
        }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } internal set { m_PixelsPerUnit = value; } }
        /// <summary>Left, bottom, right, top borders in pixels.</summary>
        public Vector4 border { get { return m_Border; } internal set { m_Border = value; } }

        /// <summary>The sprite's box in its own units, the pivot at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                Rect r = rect;
                float ppu = m_PixelsPerUnit > 0f ? m_PixelsPerUnit : 100f;
                Vector2 size = r.size / ppu;
                Vector2 center = (r.size * 0.5f - pivot) / ppu;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }

        /// <summary>A sprite from a texture; pivot is normalized (0..1) within the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            Sprite s = new Sprite { m_Texture = texture, m_Rect = rect, m_PixelsPerUnit = pixelsPerUnit, m_Border = border };
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return s;
        }
    }

    public sealed class Font : Object
    {
        public Font() { }
    }
}
