// Stand-in for the SmartLocalization namespace: src only imports it (no member is used), so it only has to exist.
namespace SmartLocalization
{
    internal static class SmartLocalizationNamespaceMarker { }
}
