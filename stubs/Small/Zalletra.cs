// Stand-in for the Zalletra namespace: src only imports it (no member is used), so it only has to exist.
namespace Zalletra
{
    internal static class ZalletraNamespaceMarker { }
}
