// Shared switch of the ad stand-ins (Unity Ads, AdMob): by default no ad is ever ready or finished; only a test's own call may turn finished ads on.
public static class AdsStandIn
{
    /// <summary>
    /// For tests only. While true, ads load and play to the end (Unity Ads: ShowResult.Finished; AdMob: OnAdRewarded).
    /// EngineLoop.Reset() sets it back to false. While false (the default), ads never load: Unity Ads answers not ready / ShowResult.Failed, AdMob raises OnAdFailedToLoad.
    /// </summary>
    public static bool FinishAdsForTest;

    static AdsStandIn()
    {
        UnityEngine.EngineLoop.onReset += delegate { FinishAdsForTest = false; };
    }
}
