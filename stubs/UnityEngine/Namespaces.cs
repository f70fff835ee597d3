// Stand-in for the Unity engine (UnityEngine): namespaces the game's files name in `using`
// but take nothing from. A namespace exists only with a type in it.
namespace UnityEngine.AI
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespacePlaceholder
    {
    }
}
