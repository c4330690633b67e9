// Stand-in for CreativeSpore.SmartColliders: src only imports the namespace, so it holds nothing usable.
namespace CreativeSpore.SmartColliders
{
    internal static class SmartCollidersNamespace
    {
    }
}
