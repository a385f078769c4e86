// The game's one scene, built in code as the Unity scene holds it: cameras, the field, the managers,
// the HUD, the menu canvas with its panels, the prefabs and the themes, wired as persistent listeners.
using System;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using EZCameraShake;
using Lean.Localization;
using Lean.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Stands in for an effect prefab's particle system that ends by itself: removes its object after a while.</summary>
public class EffectLifetime : MonoBehaviour
{
    /// <summary>
    /// Build overrides this default for each prefab that gets the component: 0.5 s for the collect
    /// effect, 1 s for the die effect. The spawn effect prefab has none, so its copies are not
    /// removed by this class.
    /// </summary>
    public float seconds = 0.5f;
    /// <summary>
    /// Destroy with a delay schedules removal of the whole object, children included, once the
    /// given number of seconds has passed after Start.
    /// </summary>
    void Start() { Destroy(gameObject, seconds); }
}

/// <summary>
/// Build is what Program.Main registers as scene 0. Build creates every object in a fixed order,
/// and that order matters twice: later objects win ties in Look.Field, and the menu panels exist
/// before BN_MenuSystem.
/// </summary>
public static class Scene
{
    /// <summary>Border lines of the field; the cells strictly between them are free.</summary>
    public const int Left = -12, Right = 12, Bottom = -7, Top = 7;

    /// <summary>The characters the screen draws, one per sprite.</summary>
    public static class Chars
    {
        /// <summary>
        /// The classic worm's sprites: head, tip, straight piece and corner. Look.Field draws only
        /// the first character of a sprite's name, so each constant is one character and should
        /// differ from the others to stay readable on screen.
        /// </summary>
        public const string Head = "@", Straight = "=", Corner = "+", Tip = "~";
        /// <summary>
        /// The striped worm has its own four sprites, so it is told apart from the classic worm on
        /// screen.
        /// </summary>
        public const string Head2 = "&", Straight2 = "-", Corner2 = "/", Tip2 = ",";
        /// <summary>
        /// The robo worm has only its own head and reuses the classic tip, straight and corner (see
        /// the robo MakeWorm call).
        /// </summary>
        public const string Head3 = "Q";
        /// <summary>
        /// Food seen above ground, food seen only while burrowed, food always seen, the energy bug,
        /// and the coin.
        /// </summary>
        public const string FoodAbove = "f", FoodBelow = "b", FoodAlways = "a", Energy = "e", Gold = "$";
        /// <summary>
        /// The spawn marker is drawn under SpawnPosition; the shoe and its bottom are separate
        /// prefabs.
        /// </summary>
        public const string Hole = "o", Shoe = "S", ShoeBottom = "X", Slime = "*", Spawn = ">";
        /// <summary>
        /// The burrow markers and the three effect prefabs.
        /// </summary>
        public const string BurrowStart = "v", BurrowEnd = "^", Collect = ".", Die = "!", SpawnEffect = ":";
    }

    /// <summary>
    /// Shorthand so the many parent arguments in Build stay short.
    /// </summary>
    static Transform T(GameObject go) { return go.transform; }

    /// <summary>
    /// SetParent with worldPositionStays false makes x and y local to the parent. For example,
    /// BorderTop at (0, Top) under Borders at the origin ends at world (0, 7). A tag is set only
    /// when one is passed, so the object otherwise keeps the default tag.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>
    /// Unlike Obj, the result has no parent or position. Build adds its sprite, scripts and fields
    /// after this call, and may set its tag here.
    /// </summary>
    static GameObject Prefab(string name, string tag = null)
    {
        var go = new GameObject(name);
        Engine.MakePrefab(go);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>
    /// An existing SpriteRenderer is reused, so a second call swaps the sprite instead of adding a
    /// renderer. sortingOrder decides which sprite shows in a shared cell: the head (5) beats a
    /// tail (4), which beats food (3), burrow markers (2) and holes or slime (1).
    /// </summary>
    static SpriteRenderer Draw(GameObject go, string ch, int order)
    {
        var r = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
        r.sprite = new Sprite(ch);
        r.sortingOrder = order;
        return r;
    }

    /// <summary>
    /// Food uses 0.8 by 0.8 triggers; the tail and worm use solid 0.8 boxes; borders are solid and
    /// as long as their side of the field.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger)
    {
        var c = go.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// The RectTransform is created with the object, and sizeDelta holds width and height. Both
    /// canvases are placed at (540, 960), the same point Program.Swipe treats as the screen centre.
    /// </summary>
    static GameObject UI(string name, Transform parent, float w = 0, float h = 0, float x = 0, float y = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// Every text gets the same 400 by 80 box; only the string differs.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var t = UI(name, parent, 400, 80).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Buttons made without onClick get no listener here. The confirm and cancel pairs are handed
    /// to their panel's confirmButtonTrue/False fields instead.
    /// </summary>
    static Button Btn(string name, Transform parent, Action onClick = null)
    {
        var go = UI(name, parent, 400, 120);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        // The lambda wraps the Action so any parameterless method or closure can be stored.
        // Program's click command reaches it by invoking onClick.
        if (onClick != null) b.onClick.AddPersistentListener(() => onClick());
        return b;
    }

    /// <summary>
    /// Unity's Slider clamps its value to the range and rounds it when wholeNumbers is set. Setting
    /// value after min, max and wholeNumbers means it is checked against the final range.
    /// </summary>
    static Slider Slide(string name, Transform parent, float min, float max, bool whole, float value)
    {
        var s = UI(name, parent, 600, 60).AddComponent<Slider>();
        s.minValue = min; s.maxValue = max; s.wholeNumbers = whole; s.value = value;
        return s;
    }

    /// <summary>
    /// Full-screen panels are 1080 by 1920, slide in from the right, slide out to the left and take
    /// 0.3 s. These are the same settings Build gives BN_MenuSystem at the end.
    /// </summary>
    static BN_MenuPanel Panel(string name, Transform canvas, bool popup = false)
    {
        var go = UI(name, canvas, 1080, 1920);
        go.AddComponent<Image>();
        var p = go.AddComponent<BN_MenuPanel>();
        p.easeTypeIn = Ease.OutQuad; p.easeTypeOut = Ease.InQuad;
        p.transitionTypeIn = BN_MenuSystem.TransitionTypeIn.SlideInFromRight;
        p.transitionTypeOut = BN_MenuSystem.TransitionTypeOut.SlideOutToLeft;
        p.transitionSpeedIn = p.transitionSpeedOut = 0.3f;
        // Popups replace those settings: 900 by 700, overrideSystem and useBackground on, sliding
        // in from and out to the bottom in 0.25 s.
        if (popup)
        {
            ((RectTransform)go.transform).sizeDelta = new Vector2(900, 700);
            p.overrideSystem = true;
            p.useBackground = true;
            p.transitionTypeIn = BN_MenuSystem.TransitionTypeIn.SlideInFromBottom;
            p.transitionTypeOut = BN_MenuSystem.TransitionTypeOut.SlideOutToBottom;
            p.transitionSpeedIn = p.transitionSpeedOut = 0.25f;
        }
        return p;
    }

    /// <summary>
    /// Alpha is always 1. Look.Field skips sprites at alpha 0.05 or less and moves those under 0.5
    /// to the faded grid.
    /// </summary>
    static Color Rgb(float r, float g, float b) { return new Color(r, g, b, 1f); }

    /// <summary>
    /// The three worms share the same worm, tail and burrow prefabs and differ only in their
    /// sprites. The corner sprite goes in up90left and the straight one in horizontal.
    /// </summary>
    static Worm MakeWorm(GameObject wormPrefab, GameObject tailPrefab, GameObject start, GameObject end,
        string head, string tip, string straight, string corner)
    {
        var w = ScriptableObject.CreateInstance<Worm>();
        w.wormPrefab = wormPrefab; w.tailPrefab = tailPrefab;
        w.startBurrowingPrefab = start; w.endBurrowingPrefab = end;
        w.head = new Sprite(head); w.tip = new Sprite(tip);
        w.horizontal = new Sprite(straight); w.up90left = new Sprite(corner);
        return w;
    }

    /// <summary>
    /// name is the Object name of the asset. The image sprite is named "theme" plus the id.
    /// </summary>
    static Theme MakeTheme(int id, string name, int cost, bool bought, bool upcoming, Worm worm, Color selected)
    {
        var t = ScriptableObject.CreateInstance<Theme>();
        t.themeId = id; t.name = name; t.cost = cost; t.bought = bought; t.upcoming = upcoming;
        t.image = new Sprite("theme" + id); t.worm = worm; t.selectedColor = selected;
        return t;
    }

    public static void Build()
    {
        // ---- Prefabs (kept out of the world; their scripts never run) ----
        var collectEffect = Prefab("CollectEffect");
        // The collect effect draws '.' at order 0, under everything else on the field.
        Draw(collectEffect, Chars.Collect, 0);
        collectEffect.AddComponent<EffectLifetime>().seconds = 0.5f;

        var dieEffect = Prefab("DieEffect");
        Draw(dieEffect, Chars.Die, 0);
        dieEffect.AddComponent<EffectLifetime>().seconds = 1f;

        var spawnEffect = Prefab("SpawnEffect");
        Draw(spawnEffect, Chars.SpawnEffect, 0);

        var burrowStart = Prefab("BurrowStart");
        // Burrow markers use order 2: above holes and slime, below food.
        Draw(burrowStart, Chars.BurrowStart, 2);
        var burrowEnd = Prefab("BurrowEnd");
        Draw(burrowEnd, Chars.BurrowEnd, 2);

        var hole = Prefab("Hole");
        Draw(hole, Chars.Hole, 1);
        hole.AddComponent<Hole>();

        var slime = Prefab("Slime");
        Draw(slime, Chars.Slime, 1);
        slime.AddComponent<Slime>();

        // All food, energy and gold items share one collect effect, a 0.8 trigger box and order 3.
        // They differ in type, visibility, value and tag.
        GameObject Food(string name, string ch, ItemType type, ItemVisibility vis, int value, string tag)
        {
            var go = Prefab(name, tag);
            Draw(go, ch, 3);
            var item = go.AddComponent<Item>();
            item.type = type; item.visibility = vis; item.value = value; item.collectEffect = collectEffect;
            Box(go, 0.8f, 0.8f, true);
            return go;
        }
        var foodAbove = Food("Beetle", Chars.FoodAbove, ItemType.Food, ItemVisibility.WhenNotBurrowed, 1, "Food");
        var foodBelow = Food("Grub", Chars.FoodBelow, ItemType.Food, ItemVisibility.WhenBurrowed, 1, "Food");
        var foodAlways = Food("Ant", Chars.FoodAlways, ItemType.Food, ItemVisibility.Always, 1, "Food");
        // The energy bug is worth 10, while the other foods are worth 1.
        var energyFood = Food("EnergyBug", Chars.Energy, ItemType.Energy, ItemVisibility.Always, 10, "Food");
        // The coin is tagged Gold, not Food, and only shows while burrowed. It is also handed to
        // the spawner and to GameHandler.
        var coin = Food("Coin", Chars.Gold, ItemType.Gold, ItemVisibility.WhenBurrowed, 1, "Gold");

        // The shoe bottom carries the "Shoe" tag; the Shoe prefab itself is made without a tag.
        var shoeBottom = Prefab("ShoeBottom", "Shoe");
        Draw(shoeBottom, Chars.ShoeBottom, 5);
        shoeBottom.AddComponent<ShoeBottom>();
        var poly = shoeBottom.AddComponent<PolygonCollider2D>();
        poly.size = new Vector2(2, 2); poly.isTrigger = true;

        var shoe = Prefab("Shoe");
        Draw(shoe, Chars.Shoe, 6);
        // The shoe only references its bottom prefab here; the bottom is drawn at 5, one order
        // under the shoe's 6.
        shoe.AddComponent<Shoe>().shoeBottom = shoeBottom;

        // Tail pieces start with the straight sprite at order 4, under the head's 5, and have a
        // solid box like the worm.
        var tail = Prefab("Tail", "Tail");
        Draw(tail, Chars.Straight, 4);
        tail.AddComponent<Tail>();
        Box(tail, 0.8f, 0.8f, false);

        // The worm object has no SpriteRenderer of its own; its "Head" child draws the head at
        // order 5. tailLength starts at 3.
        var worm = Prefab("Worm", "Player");
        var player = worm.AddComponent<Player>();
        player.tailLength = 3;
        Box(worm, 0.8f, 0.8f, false);
        Draw(Obj("Head", T(worm)), Chars.Head, 5);

        var classic = MakeWorm(worm, tail, burrowStart, burrowEnd, Chars.Head, Chars.Tip, Chars.Straight, Chars.Corner);
        var striped = MakeWorm(worm, tail, burrowStart, burrowEnd, Chars.Head2, Chars.Tip2, Chars.Straight2, Chars.Corner2);
        var robo = MakeWorm(worm, tail, burrowStart, burrowEnd, Chars.Head3, Chars.Tip, Chars.Straight, Chars.Corner);
        // The theme ids 1 to 3 also name the theme items, which are placed at x = -300, 0 and 300.
        // Classic is free and already bought; Robo is marked upcoming.
        var themes = new[]
        {
            MakeTheme(1, "Classic", 0, true, false, classic, Rgb(1f, 0.8f, 0.2f)),
            MakeTheme(2, "Striped", 50, false, false, striped, Rgb(0.4f, 0.9f, 1f)),
            MakeTheme(3, "Robo", 200, false, true, robo, Rgb(0.7f, 0.7f, 0.7f)),
        };

        // ---- Cameras and music ----
        var cam = Obj("Main Camera", null, 0, 0, "MainCamera");
        // z = -10 keeps the camera in front of the field. orthographicSize 8 gives a view 16 units
        // tall, which covers the 15 rows from Bottom to Top.
        cam.transform.localPosition = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 8;
        // This AudioSource also becomes the Options sound source, and its volume seeds the Sound
        // slider.
        var sounds = cam.AddComponent<AudioSource>();
        cam.AddComponent<CameraShaker>();
        cam.AddComponent<CinemachineBrain>();
        cam.AddComponent<ShakeOnKeyPress>();

        // Follow is not set here. The CinemachineBrain in Cinemachine.cs leaves the camera where
        // it is while Follow is null.
        var vcam = Obj("CM vcam1", null, 0, 0);
        vcam.AddComponent<CinemachineVirtualCamera>();
        vcam.AddComponent<CinemachineConfiner>();

        var music = Obj("Music", null).AddComponent<AudioSource>();
        music.clip = new AudioClip("music");
        // This 0.5 is the start value of the Music slider in Options.
        music.volume = 0.5f;

        // ---- The field ----
        var ground = Obj("Ground", null);
        // The scale is 25 by 15: Right - Left + 1 and Top - Bottom + 1, which covers the border
        // cells too.
        ground.transform.localScale = new Vector3(Right - Left + 1, Top - Bottom + 1, 1);
        // Order -10 puts the ground under everything. Look.Field skips GroundHandler objects, so
        // the ground never fills a cell.
        var groundRenderer = Draw(ground, "ground", -10);
        var gh = ground.AddComponent<GroundHandler>();
        gh.normalColor = Rgb(0.55f, 0.4f, 0.25f);
        gh.burrowedColor = Rgb(0.3f, 0.2f, 0.12f);
        // The ground starts in the normal colour; burrowedColor is the alternative.
        groundRenderer.color = gh.normalColor;

        var borders = Obj("Borders", null);
        // The "Border" tag and an enabled BoxCollider2D are what Look.Field uses to find the
        // walls.
        GameObject Border(string name, float x, float y, float w, float h)
        {
            var b = Obj(name, T(borders), x, y, "Border");
            Box(b, w, h, false);
            return b;
        }
        // width = 25 and height = 15.
        int width = Right - Left + 1, height = Top - Bottom + 1;
        // With half width 12.5, Look.Field fills x from ceil(-12.5) = -12 to floor(12.5) = 12 on
        // row 7. The side borders fill y -7 to 7, so the four lines meet at the corners.
        var bTop = Border("BorderTop", 0, Top, width, 1);
        var bBottom = Border("BorderBottom", 0, Bottom, width, 1);
        var bLeft = Border("BorderLeft", Left, 0, 1, height);
        var bRight = Border("BorderRight", Right, 0, 1, height);

        var spawnContainer = Obj("SpawnContainer", null, 0, 0, "SpawnContainer");
        var tailContainer = Obj("TailContainer", null, 0, 0, "TailContainer");

        // The marker is a child, and game.spawnPosition gets the parent at (-6, 0). The marker
        // draws '>' at order 1.
        var spawnPos = Obj("SpawnPosition", null, -6, 0);
        var marker = Obj("SpawnMarker", T(spawnPos));
        Draw(marker, Chars.Spawn, 1);
        marker.AddComponent<SpawnPosition>();

        // The spawner gets the four border transforms, not numbers. Food spawns every 2 s up to 5
        // at a time, gold every 3 s up to 3.
        var spawner = Obj("Spawner", null).AddComponent<Spawner>();
        spawner.borderTop = T(bTop); spawner.borderBottom = T(bBottom);
        spawner.borderLeft = T(bLeft); spawner.borderRight = T(bRight);
        spawner.foodPrefabs = new[] { foodAbove, foodBelow, foodAlways, energyFood };
        spawner.goldPrefab = coin;
        spawner.spawnDelayFood = 2f; spawner.spawnDelayGold = 3f;
        spawner.maxFoodInGame = 5; spawner.maxGoldInGame = 3;

        // ---- HUD ----
        var hud = UI("HUDCanvas", null, 1080, 1920, 540, 960);
        Text("ScoreLabel", T(hud), "SCORE");
        Text("ScoreValue", T(hud), "0");
        Text("GoldLabel", T(hud), "GOLD");
        Text("GoldValue", T(hud), "0");
        // Whole numbers from 0 to 100, starting full. GameHandler receives it as energySlider, and
        // its fill image below as energyFillImage.
        var energySlider = Slide("Energy", T(hud), 0, 100, true, 100);
        var energyFill = UI("EnergyFill", T(energySlider.gameObject), 600, 60).AddComponent<Image>();
        // No listener yet, because GameHandler is created later. PauseGame is attached further
        // down.
        var pauseButton = Btn("Pause", T(hud));

        // ---- Managers ----
        var leanTouchGo = Obj("LeanTouch", null);
        var leanTouch = leanTouchGo.AddComponent<LeanTouch>();
        // 40 pixels is also where the Swipe slider in Options starts, within its range of 10 to
        // 200.
        leanTouch.SwipeThreshold = 40;
        var touchController = leanTouchGo.AddComponent<TouchController>();

        var localization = Obj("LeanLocalization", null).AddComponent<LeanLocalization>();
        // The key matches the name of the ConfirmBuy text object, "BuyItemText".
        localization.SetPhrase("BuyItemText", "Buy [item] for [price] gold?");
        localization.SetPhrase("SignInText", "SIGN IN");

        var game = Obj("GameHandler", null).AddComponent<GameHandler>();
        var database = Obj("DatabaseHandler", null).AddComponent<DatabaseHandler>();
        var gpgs = Obj("GooglePlayGamesManager", null).AddComponent<GooglePlayGamesManager>();
        var ads = Obj("AdsManager", null).AddComponent<AdsManager>();
        Obj("IAPManager", null).AddComponent<IAPManager>();

        // 0.3 is below 0.5 but above 0.05, so a sprite at that alpha lands in the faded (burrowed)
        // grid of Look.Field.
        game.burrowingAlpha = 0.3f;
        game.playerColor = Rgb(1f, 0.6f, 0.7f);
        game.shoePrefab = shoe;
        game.shoeGroundSound = new AudioClip("shoe");
        game.buttonTapSound = new AudioClip("tap");
        game.eatSounds = new[] { new AudioClip("eat1"), new AudioClip("eat2") };
        game.squishSounds = new[] { new AudioClip("squish1"), new AudioClip("squish2") };
        game.dieSound = new AudioClip("die");
        game.goldSound = new AudioClip("gold");
        game.buySound = new AudioClip("buy");
        game.burrowSoundDown = new AudioClip("burrowDown");
        game.burrowSoundUp = new AudioClip("burrowUp");
        game.slimePrefab = slime;
        game.holePrefab = hole;
        game.diePrefab = dieEffect;
        game.wormTailContainer = T(tailContainer);
        game.spawnPosition = T(spawnPos);
        game.spawnEffectPrefab = spawnEffect;
        game.coinPrefab = coin;
        game.coinContainer = T(spawnContainer);
        game.energySlider = energySlider;
        game.energyFillImage = energyFill;
        game.leanTouchScript = leanTouch;
        game.touchControllerScript = touchController;

        // Added only here, once the GameHandler instance it points to exists.
        pauseButton.onClick.AddPersistentListener(game.PauseGame);

        // ---- Menu canvas and panels (built before BN_MenuSystem, so their Awake runs first) ----
        var canvas = UI("MenuCanvas", null, 1080, 1920, 540, 960);
        // The menu canvas is tagged "MenuCanvas"; the HUD canvas has no tag.
        canvas.tag = "MenuCanvas";
        var background = UI("Background", T(canvas), 1080, 1920);
        background.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
        // The dim backdrop starts inactive and is handed to BN_MenuSystem as its background.
        background.SetActive(false);

        // Loader
        var loader = Panel("LoaderPanel", T(canvas));
        Text("LoadingText", T(loader.gameObject), "LOADING...");
        var reload = Btn("Reload", T(loader.gameObject), game.ReloadGame);
        var loaderScript = loader.gameObject.AddComponent<Loader>();
        loaderScript.reloadButton = reload.gameObject;
        // The loader's notification text starts empty; the Reload button calls game.ReloadGame.
        loaderScript.notificationText = Text("LoaderText", T(loader.gameObject), "");

        // Main menu
        var mainMenu = Panel("MainMenuPanel", T(canvas));
        var mm = T(mainMenu.gameObject);
        Text("Title", mm, "WORM GAME");
        var version = Text("VersionText", mm, "");
        Btn("Play", mm, game.OpenInstructions);
        Btn("Options", mm, game.ShowOptions);
        Btn("Leaderboard", mm, gpgs.ShowLeaderboards);
        var signIn = Btn("SignIn", mm, gpgs.ToggleSignIn);
        var signInText = Text("SignInText", T(signIn.gameObject), "SIGN IN");
        // TranslationName matches the "SignInText" phrase set on LeanLocalization.
        signInText.gameObject.AddComponent<LeanLocalizedTextMeshPro>().TranslationName = "SignInText";
        Btn("RemoveAds", mm, game.ShowRemoveAds);
        var reward = Btn("Reward", mm, ads.ShowRewardedAd);
        // The reward button also gets a RewardedAd script with its own colour for when an ad is
        // available.
        reward.gameObject.AddComponent<RewardedAd>().adAvailableColor = Rgb(1f, 0.85f, 0.1f);
        Btn("Privacy", mm, game.ShowPrivacyPolicy);
        Btn("Quit", mm, game.QuitGame);
        gpgs.signinImage = signIn.GetComponent<Image>();
        // The sign-in button's Image and a pair of sprites are handed to the Google Play Games
        // manager.
        gpgs.signinSprites = new[] { new Sprite("signedOut"), new Sprite("signedIn") };

        // Instructions
        var instructions = Panel("InstructionsPanel", T(canvas));
        Text("InstructionsText", T(instructions.gameObject),
            "Swipe or use the arrow keys to move. Space burrows (costs energy). Eat to grow, gold only underground, mind the shoes!");
        // The menu path runs Play → instructions → Next → the worm-theme panel → Start, which
        // calls game.StartNewGame.
        Btn("Next", T(instructions.gameObject), game.OpenPimpYourWorm);

        // Pimp your worm
        var pimp = Panel("PimpYourWormPanel", T(canvas));
        var pp = T(pimp.gameObject);
        var pimpScript = pimp.gameObject.AddComponent<PimpYourWorm>();
        Text("PimpTitle", pp, "PIMP YOUR WORM");
        pimpScript.selectedThemeText = Text("SelectedTheme", pp, "");
        pimpScript.removeAdsButton = Btn("PimpRemoveAds", pp, game.ShowRemoveAds);
        var scroll = UI("ThemeScroll", pp, 1000, 600);
        pimpScript.scrollRect = scroll.AddComponent<ScrollRect>();
        var content = T(UI("Content", T(scroll), 3000, 600));
        var items = new ThemeItem[themes.Length];
        var itemParts = new List<(GameObject go, Image image, TextMeshProUGUI name, TextMeshProUGUI cost, GameObject buy, GameObject soon)>();
        // The first loop builds every theme item's parts while items is still empty. The Buy
        // lambdas read items only when clicked, after the second loop has filled the array.
        for (int i = 0; i < themes.Length; i++)
        {
            string id = themes[i].themeId.ToString();
            // The copy is needed because a C# for-loop variable is one variable shared by all
            // lambdas. Without it every Buy would read items[3] and fail.
            int index = i;
            // The x positions are -300, 0 and 300 inside the 3000-wide content of the 1000-wide
            // scroll view.
            var go = UI("Theme" + id, content, 300, 500, -300 + 300 * i, 0);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            itemParts.Add((go, UI("Theme" + id + "Image", T(go), 200, 200).AddComponent<Image>(),
                Text("Theme" + id + "Name", T(go), ""), Text("Theme" + id + "Cost", T(go), ""),
                Btn("Theme" + id + "Buy", T(go), () => items[index].Buy()).gameObject,
                Text("Theme" + id + "ComingSoon", T(go), "COMING SOON").gameObject));
        }
        // Each ThemeItem gets its theme and the parts built above, then is stored where its Buy
        // lambda looks.
        for (int i = 0; i < themes.Length; i++)
        {
            var part = itemParts[i];
            var item = items[i] = part.go.AddComponent<ThemeItem>();
            item.theme = themes[i];
            item.themeImage = part.image; item.themeName = part.name; item.costText = part.cost;
            item.buyButton = part.buy; item.comingSoonTextGO = part.soon;
        }
        Btn("Start", pp, game.StartNewGame);

        // Pause
        var pause = Panel("PausePanel", T(canvas));
        Text("PauseTitle", T(pause.gameObject), "PAUSED");
        Btn("Resume", T(pause.gameObject), game.UnpauseGame);
        Btn("Restart", T(pause.gameObject), game.RestartGame);

        // Options
        var options = Panel("OptionsPanel", T(canvas));
        var op = T(options.gameObject);
        var optionsScript = options.gameObject.AddComponent<Options>();
        optionsScript.leanTouch = leanTouch;
        optionsScript.soundSource = sounds;
        optionsScript.musicSource = music;
        // The sliders hold the values the scene saved, as their sources do.
        optionsScript.soundVolumeSlider = Slide("Sound", op, 0, 1, false, sounds.volume);
        optionsScript.musicVolumeSlider = Slide("Music", op, 0, 1, false, music.volume);
        // Quality runs from 0 to 5 in whole steps and starts at 3.
        optionsScript.qualitySlider = Slide("Quality", op, 0, 5, true, 3);
        optionsScript.qualityNameText = Text("QualityName", op, "");
        optionsScript.swipeThresholdSlider = Slide("Swipe", op, 10, 200, true, leanTouch.SwipeThreshold);
        optionsScript.swipeThresholdText = Text("SwipeThreshold", op, "");
        // The settings are saved before game.SaveAndCloseOptions runs.
        Btn("Save", op, () => { optionsScript.SaveSettings(); game.SaveAndCloseOptions(); });

        // Notification
        var notification = Panel("NotificationPanel", T(canvas), true);
        Text("NotificationText", T(notification.gameObject), "NOT ENOUGH ENERGY!");
        // Each time the popup is shown it hides itself after 1.5 s.
        notification.OnShown.AddPersistentListener(() => notification.HideDelayed(1.5f));

        // Leaderboard
        var leaderboard = Panel("LeaderboardPanel", T(canvas));
        Text("LeaderboardText", T(leaderboard.gameObject), "LEADERBOARD");

        // Confirm loading a record saved on another device
        var confirmLoad = Panel("ConfirmLoadPanel", T(canvas), true);
        var cl = T(confirmLoad.gameObject);
        Text("ConfirmLoadText", cl, "A save from another device was found. Load it?");
        var display = confirmLoad.gameObject.AddComponent<DisplayLoadedData>();
        display.createdValue = Text("CreatedValue", cl, "");
        display.goldValue = Text("LoadedGoldValue", cl, "");
        display.playedValue = Text("PlayedValue", cl, "");
        // These two buttons are built without a listener and handed to the panel.
        confirmLoad.confirmButtonTrue = Btn("LoadYes", cl);
        confirmLoad.confirmButtonFalse = Btn("LoadNo", cl);

        // Remove ads
        var removeAds = Panel("RemoveAdsPanel", T(canvas), true);
        var ra = T(removeAds.gameObject);
        Text("RemoveAdsText", ra, "Remove all ads?");
        removeAds.confirmButtonTrue = Btn("RemoveAdsYes", ra);
        removeAds.confirmButtonFalse = Btn("RemoveAdsNo", ra);
        // The price text is a child of the confirm button.
        removeAds.gameObject.AddComponent<RemoveAds>().buttonText = Text("RemoveAdsPrice", T(removeAds.confirmButtonTrue.gameObject), "");

        // No rewarded ad available
        var noReward = Panel("NoRewardAdPanel", T(canvas), true);
        Text("NoRewardText", T(noReward.gameObject), "No video available right now, try again later.");
        Btn("NoRewardOk", T(noReward.gameObject), () => noReward.Hide(false));

        // Confirm a purchase
        var confirmBuy = Panel("ConfirmBuyPanel", T(canvas), true);
        var cb = T(confirmBuy.gameObject);
        confirmBuy.gameObject.AddComponent<ConfirmBuy>().itemText = Text("BuyItemText", cb, "");
        confirmBuy.confirmButtonTrue = Btn("BuyYes", cb);
        confirmBuy.confirmButtonFalse = Btn("BuyNo", cb);

        // Not enough gold
        var notEnough = Panel("NotEnoughGoldPanel", T(canvas), true);
        Text("NotEnoughGoldText", T(notEnough.gameObject), "NOT ENOUGH GOLD!");
        // This popup gets only a confirm button.
        notEnough.confirmButtonTrue = Btn("NotEnoughGoldOk", T(notEnough.gameObject));

        // The loader shows the main menu once loading ends.
        loader.OnHidden.AddPersistentListener(() => BN_MenuSystem.instance.mainMenu.Show(false));

        // ---- The menu system ----
        var menu = Obj("BN_MenuSystem", null).AddComponent<BN_MenuSystem>();
        menu.defaultFont = new TMP_FontAsset { name = "DefaultFont" };
        menu.background = background;
        menu.versionText = version;
        menu.signInText = signInText;
        menu.easeTypeIn = Ease.OutQuad; menu.easeTypeOut = Ease.InQuad;
        menu.transitionTypeIn = BN_MenuSystem.TransitionTypeIn.SlideInFromRight;
        menu.transitionTypeOut = BN_MenuSystem.TransitionTypeOut.SlideOutToLeft;
        menu.transitionSpeedIn = menu.transitionSpeedOut = 0.3f;
        // Every panel built above is handed to the menu system here, including the loader that
        // leads to the main menu.
        menu.loader = loader; menu.mainMenu = mainMenu; menu.pauseMenu = pause; menu.optionsMenu = options;
        menu.notificationPanel = notification; menu.leaderboardPanel = leaderboard;
        menu.confirmLoadPlayerData = confirmLoad; menu.pimpYourWorm = pimp; menu.instructionsPanel = instructions;
        menu.removeAds = removeAds; menu.noRewardAdAvailable = noReward; menu.confirmBuy = confirmBuy;
        menu.notEnoughGold = notEnough;
    }
}
