/*
 * Ad unit and in-app product identifiers shared across the game. AdsManager reads the banner and
 * rewarded video ids from here.
 */
using UnityEngine;

public static class Constants
{
    public static string defaultInterstitialAdId = "";

    public static string videoInterstitialAdId = "";

    public static string bannerAdId = "YOUR_BANNER_AD_UNIT_ID";

    public static string testBannerAdId = "ca-app-pub-3940256099942544/6300978111";

    public static string rewardedVideoAdId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";

    public static string testRewardedVideoAdId = "ca-app-pub-3940256099942544/5224354917";


    public static string nonConsumable_removeAds = "wormie_remove_ads";
}
