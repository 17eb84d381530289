// Stand-in for Unity's UnityEngine.Networking namespace: one game file imports it but uses none of its types.
namespace UnityEngine.Networking
{
    internal static class NamespaceAnchor { }
}
