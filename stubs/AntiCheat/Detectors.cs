// Stand-in for the CodeStage.AntiCheat.Detectors namespace: src only imports it (no member is used), so it only has to exist.
namespace CodeStage.AntiCheat.Detectors
{
    public static class ObscuredCheatingDetector { }
}
