/*
 * Base component for one ad provider. It holds the provider's enum tag and platform ids, and
 * exposes four events that subclasses raise through the protected OnClosed, OnLoadedVideo,
 * OnFailToLoad and OnFinished helpers. Load, Show, ShowInterstitial and IsReady are empty virtuals
 * for subclasses to override. AdMediation subscribes to the events and makes the calls.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdNetwork : MonoBehaviour{
    [SerializeField]
    protected AdNetworks myNetwork;
    [SerializeField]
    protected ObscuredString andNetwork;
    [SerializeField]
    protected ObscuredString iosNetwork;
    protected ObscuredString currentId;

    public delegate void OnFailedToLoad(AdNetworks network);
    public event OnFailedToLoad onFailedToLoad;
    public delegate void OnFinishedPlaying(AdNetworks network);
    public event OnFinishedPlaying onFinishedPlaying;
	public delegate void OnLoaded(AdNetworks network);
	public event OnLoaded onLoaded;
    public delegate void OnClosedAd(AdNetworks network);
    public event OnClosedAd onClosedAd;

    void Awake ()
    {
        // currentId is set from the Android id in Awake, before any Start runs, so subclasses can
        // pass it to their SDK there.
        currentId = andNetwork;
    }

    public string ToString {
        get{ 
            return myNetwork.ToString();
        }
    }

    public virtual void Load(){}
	public virtual void Show(){}
	public virtual void ShowInterstitial(){}
	public virtual bool IsReady(){return false;}

    protected void OnClosed(AdNetworks network)
    {
        // Each raise helper checks for subscribers first, because invoking a null event delegate
        // would throw.
        if(onClosedAd != null)
        {
            onClosedAd(network);
        }
    }

    protected void OnLoadedVideo(AdNetworks network)
    {
        if(onLoaded != null)
        {
            onLoaded(network);
        }
    }

    protected void OnFailToLoad(AdNetworks network)
    {
        if(onFailedToLoad != null)
        {
            onFailedToLoad(network);
        }
    }

    protected void OnFinished(AdNetworks network)
    {
        if(onFinishedPlaying != null)
        {
            onFinishedPlaying(network);
        }
    }
}
