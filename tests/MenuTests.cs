/*
 * Drives the menus through Play's click, slide, key and wait commands and checks both the screen
 * and the saved data. The tests cover pausing, options that persist, the theme shop and its gold
 * purchases, Remove Ads paid and unpaid, the rewarded ad and camera shake. The value Play.Start
 * returns is passed back to Play.Start to begin another run on the same saved data, which is how
 * persistence is checked. The stubs are steered from here through UnityPurchasing.PurchasesPay and
 * the rewarded ad's private loaded field.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EZCameraShake;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The played list of this camera source records clip names for the shop and reward checks.
    /// </summary>
    static AudioSource Sounds { get { return Camera.main.GetComponent<AudioSource>(); } }
    static Color ColorOf(string name) { return GameObject.Find(name).GetComponent<Image>().color; }
    /// <summary>
    /// Sums the absolute RGB differences and ignores alpha. For example, 0.4 against 0.403 in red
    /// alone gives 0.003, which passes under 0.01.
    /// </summary>
    static void Near(Color a, Color b) { Assert.True(Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) < 0.01f, a + " " + b); }
    /// <summary>
    /// Matches a substring in any log line.
    /// </summary>
    static bool Logged(string part) { return Engine.Log.Any(l => l.Contains(part)); }

    [Fact]
    public void PauseStopsTimeAndControlsUntilResumedAndRestartEndsTheRun()
    {
        Play.Start();
        Play.NewGame();
        // With the time scale at 0 the wait still passes, and the worm must not move during it.
        Play.Do("key Escape", "wait 1");
        Assert.True(Play.Shown("PausePanel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Play.Game.touchControllerScript.enabled || Play.Game.leanTouchScript.enabled);
        var at = Play.Worm.transform.position;
        Play.Do("wait 1");
        Assert.Equal(at, Play.Worm.transform.position);

        // Escape again resumes: time runs, both touch scripts are back on and the worm moves on.
        Play.Do("key Escape", "wait 1");
        Assert.False(Play.Shown("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Play.Game.touchControllerScript.enabled && Play.Game.leanTouchScript.enabled);
        Assert.NotEqual(at, Play.Worm.transform.position);

        // The on-screen Pause and Resume buttons do the same as Escape.
        Play.Do("click Pause", "wait 1", "click Resume", "wait 0.5");
        Assert.False(Play.Shown("PausePanel"));
        Assert.Equal(1f, Time.timeScale);

        // Restart returns to the main menu and counts the run as one game played.
        Play.Do("click Pause", "wait 1", "click Restart", "wait 4");
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.False(Play.Shown("PausePanel"));
        Assert.Equal(1, Play.Game.GetPlayerData().gamesPlayed);
        Play.NoErrors();
    }

    [Fact]
    public void OptionsActAtOnceAndSaveKeepsThemForTheNextStart()
    {
        var data = Play.Start();
        int quality = QualitySettings.GetQualityLevel();
        // Sound, music volume and swipe threshold take effect as soon as their sliders move.
        Play.Do("click Options", "wait 1", "slide Sound 0.2", "slide Music 0.7", "slide Quality 1", "slide Swipe 80");
        Assert.Equal(0.2f, Sounds.volume);
        Assert.Equal(0.7f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
        Assert.Equal("LOW", Play.Text("QualityName"));
        Assert.Equal("80", Play.Text("SwipeThreshold"));
        Assert.Equal(80f, Play.Game.leanTouchScript.SwipeThreshold);
        // Quality alone is not applied until Save, which sets level 1 and shows the main menu.
        Assert.Equal(quality, QualitySettings.GetQualityLevel());

        Play.Do("click Save", "wait 1");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.True(Play.Shown("MainMenuPanel"));

        // A new start on the same data reads the saved values back into the sliders and applies
        // them.
        Play.Start(data);
        Play.Do("click Options", "wait 1");
        Assert.Equal(0.2f, Program.Find<Slider>("Sound").value);
        Assert.Equal(0.7f, Program.Find<Slider>("Music").value);
        Assert.Equal(1f, Program.Find<Slider>("Quality").value);
        Assert.Equal(80f, Program.Find<Slider>("Swipe").value);
        Assert.Equal(0.2f, Sounds.volume);
        Assert.Equal("LOW", Play.Text("QualityName"));
        Assert.Equal("80", Play.Text("SwipeThreshold"));
        Assert.Equal(80f, Play.Game.leanTouchScript.SwipeThreshold);
        Play.NoErrors();
    }

    [Fact]
    public void ShopShowsThemesBuysWithGoldAndSelectsAnOwnedTheme()
    {
        var data = Play.Start();
        Play.Do("click Play", "wait 1", "click Next", "wait 1");
        Assert.Equal("Striped", Play.Text("Theme2Name"));
        Assert.Equal("50", Play.Text("Theme2Cost"));
        Assert.Equal("theme2", GameObject.Find("Theme2Image").GetComponent<Image>().sprite.name);
        // Theme 3 shows only COMING SOON and has no buy button, while theme 2 has a buy button and
        // no such label.
        Assert.Equal("COMING SOON", Play.Text("Theme3ComingSoon"));
        Assert.False(Play.Shown("Theme3Buy") || Play.Shown("Theme2ComingSoon"));
        Assert.Equal("Classic", Play.Text("SelectedTheme"));

        // Too little gold.
        Play.Do("click Theme2Buy", "wait 1");
        Assert.True(Play.Shown("NotEnoughGoldPanel"));
        Assert.False(Play.Shown("ConfirmBuyPanel"));
        Play.Do("click NotEnoughGoldOk", "wait 1");
        Assert.False(Play.Shown("NotEnoughGoldPanel"));

        // Gold as the rewarded ad gives it.
        Play.Game.gold.Value = 60;
        Play.Do("click Theme2Buy", "wait 1");
        Assert.Equal("Buy Striped for 50 gold?", Play.Text("BuyItemText"));
        // Declining leaves gold at 60, keeps the buy button, and leaves themes null rather than an
        // empty list.
        Play.Do("click BuyNo", "wait 1");
        Assert.False(Play.Shown("ConfirmBuyPanel"));
        Assert.Equal(60, Play.Game.gold.Value);
        Assert.True(Play.Shown("Theme2Buy"));
        Assert.Null(Play.Game.GetPlayerData().themes);

        // Confirming charges 50 (60 - 50 = 10), shows the new total at once and plays the buy
        // sound.
        Play.Do("click Theme2Buy", "wait 1", "click BuyYes", "wait 1");
        Assert.False(Play.Shown("ConfirmBuyPanel"));
        Assert.Equal(10, Play.Game.gold.Value);
        Assert.Equal("10", Play.Text("GoldValue"));
        Assert.False(Play.Shown("Theme2Buy"));
        Assert.Contains("buy", Sounds.played.Select(c => c.name));

        var classic = ColorOf("Theme1");
        // Selecting the owned theme tints its tile and resets the previous tile to white; a game
        // started after that uses the theme's head sprite.
        Play.Do("click Theme2", "wait 1");
        Assert.Equal("Striped", Play.Text("SelectedTheme"));
        Near(new Color(0.4f, 0.9f, 1f, 1f), ColorOf("Theme2"));
        Assert.NotEqual(classic, ColorOf("Theme1"));
        Near(Color.white, ColorOf("Theme1"));
        Play.Do("click Start", "wait 3");
        Assert.Equal("&", Play.Worm.transform.Find("Head").GetComponent<SpriteRenderer>().sprite.name);
        Play.NoErrors();

        // The second start keeps the purchase: gold 10, themes [2], and Striped still selected.
        Play.Start(data);
        Assert.Equal(10, Play.Game.GetPlayerData().gold);
        Assert.Equal(new[] { 2 }, Play.Game.GetPlayerData().themes);
        Play.Do("click Play", "wait 1", "click Next", "wait 1");
        Assert.Equal("Striped", Play.Text("SelectedTheme"));
        Assert.False(Play.Shown("Theme2Buy"));
        Near(new Color(0.4f, 0.9f, 1f, 1f), ColorOf("Theme2"));
        Play.NoErrors();
    }

    [Fact]
    public void ShopScrollsByTheSavedThemeId()
    {
        // Each case pairs a saved ThemeId with the scroll position the shop must open at.
        foreach (var (id, position) in new[] { (1, 0f), (6, 0.5f), (9, 1f) })
        {
            // Each case gets a fresh folder holding only a prefs.json with ThemeId, so no earlier
            // run's data mixes in.
            string data = Path.Combine(Path.GetTempPath(), "wormtests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "prefs.json"), "{\"ints\":{\"ThemeId\":" + id + "},\"floats\":{}}");
            Play.Start(data);
            Play.Do("click Play", "wait 1", "click Next", "wait 1");
            Assert.Equal(position, GameObject.Find("ThemeScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition);
            Play.NoErrors();
        }
    }

    [Fact]
    public void RemoveAdsShowsThePriceAndAnUnpaidPurchaseChangesNothing()
    {
        Play.Start();
        Play.Do("click RemoveAds", "wait 1");
        // The price is the stub store's fixed metadata, written as amount then currency code.
        Assert.Equal("1.99 EUR", Play.Text("RemoveAdsPrice"));
        // PurchasesPay is off, so the store declines: the panel closes, OnPurchaseFailed is
        // logged, adsRemoved stays false and the button stays.
        Play.Do("click RemoveAdsYes", "wait 1");
        Assert.False(Play.Shown("RemoveAdsPanel"));
        Assert.True(Logged("OnPurchaseFailed"));
        Assert.False(Play.Game.GetPlayerData().adsRemoved);
        Assert.False(Logged("is destroyed"));
        Assert.True(Play.Shown("RemoveAds"));

        // Restore is called directly, and after 0.1 s the log must report that it is not
        // supported.
        IAPManager.instance.RestorePurchases();
        Play.Do("wait 0.1");
        Assert.True(Logged("Not supported on this platform"));
        Play.NoErrors();
    }

    [Fact]
    public void PaidRemoveAdsDropsTheBannerAndTheNextStartRequestsNoAds()
    {
        // Bought in a second start, after the first start's shop screen is gone.
        var data = Play.Start();
        Play.Start(data);
        Play.Do("click Play", "wait 1", "click Next", "wait 1");
        Assert.True(Play.Shown("PimpRemoveAds"));
        // PurchasesPay is static, so it is set only around the clicks and reset in finally; later
        // tests then see declined purchases even if a click throws.
        UnityPurchasing.PurchasesPay = true;
        try { Play.Do("click PimpRemoveAds", "wait 1", "click RemoveAdsYes", "wait 1"); }
        finally { UnityPurchasing.PurchasesPay = false; }
        // The paid purchase sets adsRemoved, logs an is-destroyed message and hides the shop's
        // Remove Ads button.
        Assert.True(Play.Game.GetPlayerData().adsRemoved);
        Assert.True(Logged("is destroyed"));
        Assert.False(Play.Shown("PimpRemoveAds"));
        Play.NoErrors();

        // A third start on the same data keeps adsRemoved and logs nothing about a banner.
        Play.Start(data);
        Assert.True(Play.Game.GetPlayerData().adsRemoved);
        Assert.False(Logged("banner"));
        Play.Do("click Play", "wait 1", "click Next", "wait 1");
        Assert.False(Play.Shown("PimpRemoveAds"));
        Play.NoErrors();
    }

    [Fact]
    public void RewardedAdPulsesPaysGoldWhileTimeStandsAndLoadsTheNext()
    {
        Play.Start();
        // Before any click the reward button pulses: 0.25 s in, its x scale is above 1.01.
        Play.Do("wait 0.25");
        Assert.True(GameObject.Find("Reward").transform.localScale.x > 1.01f);

        var ad = RewardBasedVideoAd.Instance;
        float scaleDuringAd = -1;
        // The handler records the time scale when the ad starts; removing it in finally keeps it
        // off the shared ad instance even if the click fails.
        EventHandler<EventArgs> watch = (s, e) => scaleDuringAd = Time.timeScale;
        ad.OnAdStarted += watch;
        try { Play.Do("click Reward"); }
        finally { ad.OnAdStarted -= watch; }
        // Time stood still during the ad and runs again after it; the reward brought 10 gold and
        // the gold sound, and the next ad is already loaded.
        Assert.Equal(0f, scaleDuringAd);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(10, Play.Game.gold.Value);
        Assert.Contains("gold", Sounds.played.Select(c => c.name));
        Assert.True(ad.IsLoaded());
        Assert.False(Play.Shown("NoRewardAdPanel"));

        // The stand-in's ad is always filled: empty it as a store with no fill would leave it.
        typeof(RewardBasedVideoAd).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ad, false);
        // With no ad loaded, the click opens the no-reward panel and the gold stays at 10.
        Play.Do("click Reward", "wait 1");
        Assert.True(Play.Shown("NoRewardAdPanel"));
        Assert.Equal(10, Play.Game.gold.Value);
        Play.NoErrors();
    }

    [Fact]
    public void CameraShakesOnKeyByDistanceAndOnTrigger()
    {
        Play.Start();
        var shaker = CameraShaker.Instance;
        var cam = Camera.main.transform;
        // LeftShift starts a single shake that moves the camera off its rest position; 5 s later
        // the shake is gone and the camera is back at rest.
        Play.Do("key LeftShift", "wait 0.5");
        Assert.Single(shaker.ShakeInstances);
        Assert.NotEqual(shaker.RestPosition, cam.localPosition);
        Play.Do("wait 5");
        Assert.Empty(shaker.ShakeInstances);
        Assert.Equal(shaker.RestPosition, cam.localPosition);
        Assert.Contains("camera 0.0 0.0", Look.Screen());

        var target = new GameObject("Target");
        var quake = new GameObject("Quake").AddComponent<ShakeByDistance>();
        quake.Player = target;
        quake.Distance = 10f;
        // Strength falls linearly to zero at Distance and no lower: with Distance 10, x = 5 gives
        // 1 - 5/10 = 0.5, and x = 30 gives 0 rather than -2.
        foreach (var (x, strength) in new[] { (0f, 1f), (5f, 0.5f), (10f, 0f), (30f, 0f) })
        {
            target.transform.position = new Vector3(x, 0, 0);
            Play.Do("wait 0.1");
            // Single requires one shake instance throughout, its scale updated as the target
            // moves.
            Assert.Equal(strength, shaker.ShakeInstances.Single().ScaleMagnitude, 3);
        }
        UnityEngine.Object.Destroy(quake.gameObject);
        Play.Do("wait 0.1");
        Assert.DoesNotContain(shaker.ShakeInstances, s => s.CurrentMagnitude > 0);

        // A trigger box at x = 100 and a Player-tagged body with a collider at 110, outside it, so
        // no shake may start.
        var zone = new GameObject("Zone");
        zone.transform.position = new Vector3(100, 0, 0);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<ShakeOnTrigger>();
        var body = new GameObject("Body");
        body.tag = "Player";
        body.transform.position = new Vector3(110, 0, 0);
        body.AddComponent<BoxCollider>();
        Play.Do("wait 0.5");
        Assert.DoesNotContain(shaker.ShakeInstances, s => s.CurrentMagnitude > 0);

        // Entering the trigger starts a shake that fades in and, a second later, holds at
        // magnitude 2.
        body.transform.position = new Vector3(100, 0, 0);
        Play.Do("wait 0.5");
        var shake = shaker.ShakeInstances.Single(s => s.CurrentMagnitude > 0);
        Assert.Equal(CameraShakeState.FadingIn, shake.CurrentState);
        Play.Do("wait 1");
        Assert.Equal(CameraShakeState.Sustained, shake.CurrentState);
        Assert.Equal(2f, shake.CurrentMagnitude, 3);

        // Leaving makes it fade out: about 1 after 1.5 s, and 0 after 2 s more.
        body.transform.position = new Vector3(110, 0, 0);
        Play.Do("wait 1.5");
        Assert.Equal(CameraShakeState.FadingOut, shake.CurrentState);
        Assert.Equal(1f, shake.CurrentMagnitude, 1);
        Play.Do("wait 2");
        Assert.Equal(0f, shake.CurrentMagnitude);

        // Re-entering brings the same shake instance, still in the shaker's list, back to 2.
        body.transform.position = new Vector3(100, 0, 0);
        Play.Do("wait 1.5");
        Assert.Equal(2f, shake.CurrentMagnitude, 3);
        Assert.Contains(shake, shaker.ShakeInstances);
        Play.NoErrors();
    }
}
