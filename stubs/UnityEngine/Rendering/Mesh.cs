// Stand-in for Unity's Mesh: vertex, index, colour, uv, normal and tangent arrays kept as given (the getters
// return copies, as Unity's do), bounds and normals recalculated for real. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private int[] m_Triangles = new int[0];
        [SerializeField] private Color[] m_Colors = new Color[0];
        [SerializeField] private Vector2[] m_UV = new Vector2[0];
        [SerializeField] private Vector2[] m_UV2 = new Vector2[0];
        [SerializeField] private Vector3[] m_Normals = new Vector3[0];
        [SerializeField] private Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] private Bounds m_Bounds;

        public Mesh() { }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name, m_Vertices = (Vector3[])m_Vertices.Clone(), m_Triangles = (int[])m_Triangles.Clone(), m_Colors = (Color[])m_Colors.Clone(),
                m_UV = (Vector2[])m_UV.Clone(), m_UV2 = (Vector2[])m_UV2.Clone(), m_Normals = (Vector3[])m_Normals.Clone(),
                m_Tangents = (Vector4[])m_Tangents.Clone(), m_Bounds = m_Bounds
            };
        }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        /// <summary>
        /// Unity rejects a triangle array whose indices pass the vertex count and logs an error.
        /// This stub stores any indices unchecked, and RecalculateNormals skips triangles that
        /// reach past the vertices.
        /// </summary>
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        /// <summary>
        /// Unity recalculates bounds when triangles are assigned. Here they change only through
        /// this setter, RecalculateBounds or Clear.
        /// </summary>
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Triangles = new int[0]; m_Colors = new Color[0]; m_UV = new Vector2[0];
            m_UV2 = new Vector2[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        /// <summary>Each vertex's normal: the normalized sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }
}
