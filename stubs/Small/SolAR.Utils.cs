// Stand-in for the SolAR.Utils namespace: src only imports it (no member is used), so it only has to exist.
namespace SolAR.Utils
{
    internal static class SolARUtilsNamespaceMarker { }
}
