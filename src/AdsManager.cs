/*
 * Runs the app's AdMob banner and rewarded video through a singleton that is found in the scene or
 * created on demand. Start initializes the SDK and requests a video. The game's ads initialization
 * event requests both a banner and a video, and the purchase event for removed ads tears the
 * banner down. The rewarded-video handlers pause the game with Time.timeScale while a video is on
 * screen and restore it on reward, close or load failure. A reward adds gold to the game state,
 * and a closed video starts loading the next one.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class AdsManager: MonoBehaviour
{
    private static AdsManager _instance;
    /// <summary>
    /// Returns the first AdsManager in the scene. When there is none, it creates one on a
    /// persistent GameObject named _AdsManager. The result is cached in _instance and looked up
    /// again once Unity reports that object as destroyed.
    /// </summary>
    public static AdsManager instance
    { 
        get
        { 
            if (_instance == null) 
            { 
                _instance = FindObjectOfType(typeof(AdsManager)) as AdsManager; 
                if (_instance == null) 
                { 
                    GameObject container = new GameObject("_AdsManager"); 
                    DontDestroyOnLoad(container); _instance = container.AddComponent<AdsManager> (); 
                } 
            } 
            return _instance; 
        } 
    }

    /// <summary>
    /// Replaced by a new BannerView on each RequestBanner call, and null until the first ads
    /// initialization event.
    /// </summary>
    private BannerView bannerView;
    /// <summary>
    /// Holds the SDK's shared RewardBasedVideoAd.Instance once InitializeVideoAd runs.
    /// RequestBanner does not touch it, and RequestRewardBasedVideo creates it on demand.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideo;

    void Awake()
    {
        // Subscribed in Awake so the handlers are in place before any Start runs; OnDestroy
        // unsubscribes.
        IAPManager.OnAdsRemoved += IAPManager_OnAdsRemoved;
        GameHandler.OnInitializeAds += GameHandler_OnInitializeAds;
    }

    void OnDestroy()
    {
        IAPManager.OnAdsRemoved -= IAPManager_OnAdsRemoved;
        GameHandler.OnInitializeAds -= GameHandler_OnInitializeAds;

        // The rewarded video is one instance for the whole app, so this manager's handlers go too.
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        }
    }

    /// <summary>
    /// Reacts to the game's ads initialization event by loading a banner and a rewarded video.
    /// </summary>
    private void GameHandler_OnInitializeAds()
    {
        RequestBanner();
        RequestRewardBasedVideo();
    }

    private void IAPManager_OnAdsRemoved()
    {
        RemoveAds();
    }

    /// <summary>
    /// Only the banner is removed. The rewarded video is left loaded and can still be shown.
    /// </summary>
    private void RemoveAds()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
        }
    }

    private bool isAdAvailable;

    /// <summary>
    /// Returns false rather than throwing before the video object exists. It is true only when the
    /// SDK reports a loaded ad.
    /// </summary>
    public bool IsRewaredAdAvailable()
    {
        return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
    }

    void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";
        Debug.Log("Initializing Google Ads");
        MobileAds.Initialize(appId);

        // The ads initialization event may have set up the rewarded video before Start.
        if (rewardBasedVideo == null)
        {
            InitializeVideoAd();
        }

        // Requests a video on every Start, even if the initialization event already did, so a load
        // begins as soon as the manager comes up.
        RequestRewardBasedVideo();
    }

    private void InitializeVideoAd()
    {
        // Every caller checks rewardBasedVideo for null before calling this method, so each
        // handler is attached once per manager.
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Resets timeScale to 1 so that a failed load cannot leave the game frozen by an earlier
        // open or start event.
        Time.timeScale = 1;
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        // Pauses gameplay while the video covers the screen. Close, reward or load failure sets
        // timeScale back to 1.
        Time.timeScale = 0;
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Time.timeScale = 0;

        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Time.timeScale = 1;
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        // Starts loading the next video right after this one closes, so IsRewaredAdAvailable can
        // become true again without the player asking.
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Time.timeScale = 1;
        string type = args.Type;
        double amount = args.Amount;
        
        // The amount is truncated to int before it is added. For example, a reward of 10.0 adds 10
        // gold and a reward of 2.7 adds 2.
        GameHandler.instance.gold.Value += (int)amount;

        GameHandler.instance.PlayGoldSound(1f);

        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    /// <summary>
    /// Expects rewardBasedVideo to be set already, which Start does. If no ad is ready, a load is
    /// started and the noRewardAdAvailable panel opens, with false so that any running transition
    /// is finished at once.
    /// </summary>
    public void ShowRewardedAd()
	{
		if (rewardBasedVideo.IsLoaded())
		{
			rewardBasedVideo.Show();
		}
		else
		{ 
			RequestRewardBasedVideo();
			BN_MenuSystem.instance.noRewardAdAvailable.Show(false);
		}
	}

	private void RequestRewardedVideo()
	{
		if (!rewardBasedVideo.IsLoaded())
		{
			RequestRewardBasedVideo();
		}
	}

	/// <summary>
	/// Builds a plain request with no targeting and loads the rewarded unit id from Constants. If
	/// the video object does not exist yet, it is created and its handlers are attached first.
	/// </summary>
	private void RequestRewardBasedVideo()
    {

        string adUnitId = Constants.rewardedVideoAdId;

		AdRequest request = new AdRequest.Builder().Build();
        
        if(rewardBasedVideo == null)
        {
            InitializeVideoAd();
        }

        rewardBasedVideo.LoadAd(request, adUnitId);
        
    }

    /// <summary>
    /// Each call builds a new smart banner docked at the bottom of the screen and attaches its
    /// handlers. The previous banner object is not reused.
    /// </summary>
    private void RequestBanner()
    {
        string adUnitId = Constants.bannerAdId;

        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdOpening += HandleOnAdOpened;
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        Debug.Log("Building banner request");
        AdRequest request = new AdRequest.Builder().Build();

        Debug.Log("Loading banner ad");
        bannerView.LoadAd(request);
    }
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }
}
