// Stand-in for Unity's UnityEngine.Assertions namespace: the game only imports it (using UnityEngine.Assertions)
// and calls nothing in it, so the namespace holds Assert with no members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
