// Stand-in for the GalneVan namespace: src only imports it (no member is used), so it only has to exist.
namespace GalneVan
{
    internal static class GalneVanNamespaceMarker { }
}
