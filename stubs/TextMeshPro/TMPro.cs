// Stand-in for TextMeshPro (TMPro): only the namespace, which src imports and uses nothing from.
namespace TMPro
{
    /// <summary>Keeps the namespace visible to other assemblies (an empty one is not).</summary>
    internal static class NamespaceMarker
    {
    }
}
