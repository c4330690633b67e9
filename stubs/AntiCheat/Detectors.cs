// Stand-in for CodeStage.AntiCheat.Detectors: src only imports the namespace; a detector whose StartDetection never reports.
using System;

namespace CodeStage.AntiCheat.Detectors
{
    public static class ObscuredCheatingDetector
    {
        public static void StartDetection(Action callback) { }
        public static void StopDetection() { }
    }
}
