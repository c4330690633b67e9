/*
 * Singleton that sends rewarded-ad requests through a serialized chain of AdNetwork components and
 * counts finished views. Start subscribes to every network's events unless the game is in paid
 * mode. ShowAd starts at networks[0], and OnFailedToLoad moves along the array. OnFinishedPlaying
 * runs the stored callback one second later and saves the incremented count through ES2. The
 * showing flag blocks new requests until an ad finishes, is closed, or every network has failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdMediation : MonoBehaviour
{
    [SerializeField]
    private AdNetwork[] networks;
    private Action callback;
    private static AdMediation _instance;
    /// <summary>
    /// True from ShowAd until the ad finishes, closes or the chain runs out; while it is true,
    /// further ShowAd calls are ignored.
    /// </summary>
    private ObscuredBool showing;
    private string[] networkNames;
    private string savePath;
    private ObscuredInt count;

    void Awake ()
    {
        _instance = this;
        savePath = Definitions.kSavePath_g + "&tag=ffff";
        // Names are indexed by AdNetworks value and used only to label analytics events.
        networkNames = Enum.GetNames(typeof(AdNetworks));
        Load();
    }

    public void Load()
    {
        if (ES2.Exists(savePath))
        {
            count = ES2.Load<int>(savePath);
        }
        else
        {
            count = 0;
        }
    }

    void MySave()
    {
        ES2.Save<int>((int)count,savePath);
    }

    public static AdMediation Instance
    {
        get{ 
            return _instance;
        }
    }

    void Start ()
    {
		// In paid mode no handlers are attached, so network events never reach this class.
		if (GameController.instance.PaidMode) {
			return;
		}

        for(int i=0; i<networks.Length; i++)
        {
            networks[i].onFinishedPlaying += OnFinishedPlaying;
            networks[i].onFailedToLoad += OnFailedToLoad;
            networks[i].onLoaded += OnLoaded;
            networks[i].onClosedAd += OnClosed;
        }
    }

    public void Show() {
        ShowAd(null);
    }

    public void ShowUnity() {
        networks[0].Show();    
    }

    public void ShowChartBoost() {
        networks[1].Show();    
    }

    public void ShowNetwork(int i) {
        networks[i].Show();
    }

	public void UpdateNetworkOrder(int Admob)
	{
	}

	public bool HaveAds()
	{
		bool haveAd = false;
		for(int i=0;i < networks.Length;i++)
		{
			if(networks[i].IsReady())
			{
				haveAd = true;
				break;
			}
		}
		return haveAd;
	}

    public void ShowAd(Action callback)
    {
		if (GameController.instance.PaidMode) {
			return;
		}
        if(!showing)
        {
            showing = true;
            this.callback = callback;
            // The chain always begins at the first array entry; each failure moves it one step in
            // OnFailedToLoad.
            networks[0].Show();
        }
    }

    public void ShowInterstitial()
    {
        for(int i=0; i<networks.Length; i++)
        {
            if(networks[i] is AdmobNetwork)
            {
                networks[i].ShowInterstitial();
                break;
            }
        }
    }

    void OnFailedToLoad(AdNetworks network)
    {
        MyAnalytics.LogEvent("Ads Failed " + networkNames[(int)network],"Ads");
        // A preload that fails while no ad was asked for goes no further.
        if(!showing)
        {
            return;
        }
        // The failed network's enum value is used as its array position, so the array order must
        // match AdNetworks. For example, a failure from value 0 tries networks[1], and a failure
        // from the last entry ends the chain with the no-ads message.
        int next = (int)network+1;
        if(next < networks.Length)
        {
            networks[next].Show();
        }
        else
        {
            GameController.instance.hud.ui_Message.Show(Translations.kNoAds,true);
            MyAnalytics.LogEvent("All ads Failed","Ads");
            // Clearing both fields lets a later ShowAd start a fresh chain with no reward pending
            // from this one.
            callback = null;
            showing = false;
        }
    }

    void OnLoaded(AdNetworks network)
    {

    }

    void OnClosed(AdNetworks network)
    {
        showing = false;
    }

    void OnFinishedPlaying(AdNetworks network)
    {
		if (GameController.instance.PaidMode) {
			return;
		}
        MyAnalytics.LogEvent("Ads Finished " + networkNames[(int)network],"Ads");
        // The reward runs one second later through a MovementEffects coroutine, and _Reward clears
        // callback after calling it.
        Timing.RunCoroutine(_Reward(1));
        showing = false;
		count++;
        MySave();
    }

    public int Count
    {
        get{ 
            return count;
        }
    }

    IEnumerator<float> _Reward(float delay)
    {
        yield return Timing.WaitForSeconds(delay);
        if(callback != null)
        {
            callback();
        }
        callback = null;
    }
}
