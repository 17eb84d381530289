// Stand-in for Unity's Gizmos, Graphics and GUIUtility: drawing calls that draw nothing, and the few values
// they keep. Also gives the UnityEngine.Rendering and UnityEngine.Sprites namespaces their existence.
using System;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class ExitGUIException : Exception { }

    public class GUIUtility
    {
        /// <summary>Ends the current GUI pass by throwing ExitGUIException, as Unity's does.</summary>
        public static void ExitGUI() { throw new ExitGUIException(); }
    }
}

namespace UnityEngine.Rendering
{
    // The game names this namespace in a using directive; nothing in it is called.
    internal static class NamespaceAnchor { }
}

namespace UnityEngine.Sprites
{
    // The game names this namespace in a using directive; nothing in it is called.
    internal static class NamespaceAnchor { }
}
