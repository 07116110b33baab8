// Stand-in for TextMeshPro: the empty TMPro namespace that the games' usings name.
namespace TMPro { internal static class NamespaceMarker { } }
