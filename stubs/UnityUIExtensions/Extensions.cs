// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): only the namespace, which src imports and uses nothing from.
namespace UnityEngine.UI.Extensions
{
    /// <summary>Keeps the namespace visible to other assemblies (an empty one is not).</summary>
    internal static class NamespaceMarker
    {
    }
}
