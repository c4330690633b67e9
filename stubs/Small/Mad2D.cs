// Stand-in for the Mad2D namespace: src only imports it (no member is used), so it only has to exist.
namespace Mad2D
{
    internal static class Mad2DNamespaceMarker { }
}
