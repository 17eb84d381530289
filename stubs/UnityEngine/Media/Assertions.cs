// Stand-in for Unity's UnityEngine.Assertions namespace: game files import it but call none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
