// Stand-in for AdMob (GoogleMobileAds.Api): ads load at once, the banner prints that it shows, a shown rewarded video pays its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Does nothing. The real MobileAds.Initialize starts the AdMob SDK.
        /// </summary>
        public static void Initialize(string appId) { }
    }

    public sealed class AdRequest
    {
        AdRequest() { }

        public sealed class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public sealed class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");
        readonly string name;

        AdSize(string name) { this.name = name; }

        public override string ToString() => name;
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public sealed class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        readonly AdPosition position;

#pragma warning disable CS0067 // never raised: the stand-in's ads always load and are never clicked
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            // Loads at once and always succeeds, so OnAdFailedToLoad is never raised. AdMob loads
            // the banner over the network and reports later.
            Debug.Log("Ads: " + size + " banner " + adUnitId + " shows at the " + position.ToString().ToLowerInvariant());
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Hide() => Debug.Log("Ads: banner " + adUnitId + " is hidden");

        public void Destroy() => Debug.Log("Ads: banner " + adUnitId + " is destroyed");
    }

    public sealed class RewardBasedVideoAd
    {
        bool loaded;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

#pragma warning disable CS0067
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        // Plays the whole video at once: opening, started, rewarded (10 Gold), closed.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "Gold", Amount = 10 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
