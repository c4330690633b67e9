// Stand-in for the Mopsicus.InfiniteScroll namespace: src only imports it (no member is used), so it only has to exist.
namespace Mopsicus.InfiniteScroll
{
    internal static class MopsicusInfiniteScrollNamespaceMarker { }
}
