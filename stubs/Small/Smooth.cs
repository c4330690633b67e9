// Stand-in for the Smooth namespace: src only imports it (no member is used), so it only has to exist.
namespace Smooth
{
    internal static class SmoothNamespaceMarker { }
}
