/*
 * Unity Ads rewarded video behind the AdNetwork interface. Start initializes the SDK only when the
 * saved count of finished views is above 5; otherwise Show initializes it on first use.
 * HandleShowResult turns a finished view into OnFinished and saves the incremented count in
 * PlayerPrefs, a skip into OnClosed, and a failure into OnFailToLoad.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsNetwork : AdNetwork
{
    private int count;
    private bool inited;
    private string placementId = "rewardedVideo";
    private ShowOptions options = new ShowOptions();

    void Start ()
    {
        count = PlayerPrefs.GetInt("uaCount",0);
        if(count > 5)
        {
            Advertisement.Initialize (currentId, false);
            options.resultCallback = HandleShowResult;
            inited = true;
        }
    }

    public override bool IsReady()
    {
        return Advertisement.IsReady();
    }
	
    public override void Load()
    {
    }

    public override void Show()
    {
        if(!inited)
        {
            Advertisement.Initialize (currentId, false);
            options.resultCallback = HandleShowResult;
            inited = true;
        }
        Advertisement.Show (placementId, options);
    }

    void HandleShowResult(ShowResult result) {
        switch (result)
        {
            case ShowResult.Finished:{
                count = count + 1;
                PlayerPrefs.SetInt("uaCount",count);
                OnFinished(myNetwork);
                break;
            }
            case ShowResult.Skipped:{
                OnClosed(myNetwork);
                break;
            }
            case ShowResult.Failed:{
                OnFailToLoad(myNetwork);
                break;
            }
        }

    }
}
