using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// New game, steering, eating and energy. Times are from the Start click: the worm appears at 1.2 s
/// and steps at 2.52 s, then every 0.2 s; keys go in 3 frames after a step (2.57 + 0.2k).
/// </summary>
public class MoveTests
{
    static float t0;

    /// <summary>Seeds Random and starts a game.</summary>
    static void Begin(bool start = true)
    {
        if (start) Play.Start();
        UnityEngine.Random.InitState(7);
        Play.Do("click Play", "wait 1", "click Next", "wait 1", "click Start");
        t0 = Time.time;
    }

    static void At(double t, params string[] commands)
    {
        Play.Do("wait " + (t0 + t - Time.time).ToString("0.####", CultureInfo.InvariantCulture));
        Play.Do(commands);
    }

    static (int, int) Cell(GameObject g) { var p = g.transform.position; return ((int)Math.Round(p.x), (int)Math.Round(p.y)); }
    static (int, int) Head() { return Cell(Play.Worm.gameObject); }
    static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }
    static Transform Container() { return GameObject.FindGameObjectWithTag("SpawnContainer").transform; }
    static bool Shoe() { return GameObject.Find("Shoe(Clone)") != null || GameObject.Find("ShoeBottom(Clone)") != null; }
    static int Energy() { return Play.Game.energy.Value; }

    /// <summary>Puts one of the scene's food prefabs on a cell, as the Spawner would.</summary>
    static void Put(ItemVisibility vis, int x, ItemType type = ItemType.Food)
    {
        var prefab = Object.FindObjectOfType<Spawner>().foodPrefabs
            .First(f => f.GetComponent<Item>().type == type && f.GetComponent<Item>().visibility == vis);
        Object.Instantiate(prefab, new Vector3(x, 0, 0), Quaternion.identity, Container());
    }

    /// <summary>The tail segment on a cell: its sprite's character, z rotation and flips.</summary>
    static string Seg(int x, int y)
    {
        var g = Tagged("Tail").Single(t => Cell(t) == (x, y));
        var r = g.GetComponent<SpriteRenderer>();
        var q = g.transform.rotation;
        int z = ((int)Math.Round(Math.Atan2(q.z, q.w) * 360 / Math.PI) + 360) % 360;
        return r.sprite.name + z + (r.flipX ? "x" : "") + (r.flipY ? "y" : "");
    }

    /// <summary>From the first step, drives the worm round a 5 by 5 square for the given number of sides.</summary>
    static void Square(int sides, int from = 0)
    {
        var keys = new[] { "UpArrow", "LeftArrow", "DownArrow", "RightArrow" };
        for (int i = from; i < sides; i++) At(2.57 + i, "key " + keys[i % 4]);
    }

    static void EnergyShown(int value)
    {
        Assert.Equal(value, Energy());
        Assert.Equal(value, Program.Find<Slider>("Energy").value);
        var c = Program.Find<Image>("EnergyFill").color;
        Assert.Equal(1f - value / 100f, c.r, 3);
        Assert.Equal(value / 100f, c.g, 3);
    }

    [Fact]
    public void NewGameClearsTheFieldSpawnsTheWormThenFoodAndAShoe()
    {
        // A first game: eats, burrows, leaves food behind and dies on the right border.
        Begin();
        Put(ItemVisibility.Always, -2);
        At(2.57, "key Space");
        At(8);
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.True(Play.Game.score.Value > 0 && Energy() < 100);
        Assert.NotEmpty(Tagged("Food"));

        Begin(false);
        Play.Do("wait 0.02");
        Assert.Equal(0, Container().childCount);
        Assert.Equal("0", Play.Text("ScoreValue"));
        EnergyShown(100);
        Assert.True(Play.Game.touchControllerScript.enabled && Play.Game.leanTouchScript.enabled);

        At(1.1);
        Assert.Null(Play.Worm);
        Assert.Equal((-6, 0), Cell(GameObject.Find("SpawnEffect(Clone)")));
        At(1.3);
        Assert.Equal((-6, 0), Head());
        var hole = GameObject.Find("Hole(Clone)");
        Assert.Equal((-6, 0), Cell(hole));
        var marker = GameObject.Find("SpawnMarker").GetComponent<SpriteRenderer>();
        At(2.1);
        Assert.Equal(1f, marker.color.a);

        Square(8);
        Assert.True(marker.color.a < 0.01f);
        At(9.9);
        var cam = Camera.main.transform.position;
        Assert.Equal(Head(), ((int)Math.Round(cam.x), (int)Math.Round(cam.y)));
        Assert.Contains($"camera {Head().Item1}.0 {Head().Item2}.0", Look.Screen());
        Assert.True(hole.transform.localScale.x < 1f);
        Assert.False(Shoe());

        // The shoe falls for 3 s and its print lasts 2 s: one of them shows at 12.5 s or 15.1 s.
        Square(10, 8);
        At(12.5);
        bool shoe = Shoe();
        Square(13, 10);
        At(15.1);
        Assert.True(shoe || Shoe());
        Assert.True(hole == null);
        var food = Tagged("Food");
        var gold = Tagged("Gold");
        Assert.InRange(food.Length, 1, 5);
        Assert.InRange(gold.Length, 1, 3);
        var cells = food.Concat(gold).Select(g => g.transform.position).ToList();
        Assert.All(cells, p => Assert.True(p.x == Math.Floor(p.x) && p.y == Math.Floor(p.y)
            && p.x > Scene.Left && p.x < Scene.Right && p.y > Scene.Bottom && p.y < Scene.Top, p.ToString()));
        Assert.Equal(cells.Count, cells.Distinct().Count());
        Play.NoErrors();
    }

    [Fact]
    public void KeysAndSwipesTurnTheWormAndTheTailFollows()
    {
        Begin();
        At(2.57);
        Assert.Equal((-5, 0), Head());
        At(3.57);
        Assert.Equal((0, 0), Head());
        // A reversal is refused, the turn up taken, and a second turn in the same step refused.
        Play.Do("key LeftArrow", "key UpArrow", "key RightArrow");
        At(3.97);
        Assert.Equal((0, 2), Head());
        Assert.Equal("=90", Seg(0, 1));
        Assert.Equal("+180x", Seg(0, 0));
        Assert.Equal("~0", Seg(-1, 0));
        // A swipe under the threshold does nothing; one past it turns the worm.
        Play.Do("swipe 30 0");
        At(4.17);
        Assert.Equal((0, 3), Head());
        Play.Do("swipe -100 0");
        At(4.37);
        Assert.Equal((-1, 3), Head());
        Assert.Equal("+90y", Seg(0, 3));
        Assert.Equal("=90", Seg(0, 2));
        Assert.Equal("~90", Seg(0, 1));
        Play.Do("swipe 0 -100");
        At(4.57);
        Assert.Equal((-1, 2), Head());
        Assert.Equal("+0x", Seg(-1, 3));
        Play.NoErrors();
    }

    [Fact]
    public void FoodGrowsTheWormAndGivesScoreAndEnergyOnItsOwnLevel()
    {
        Begin();
        Put(ItemVisibility.WhenNotBurrowed, -2);        // passed burrowed: stays
        Put(ItemVisibility.Always, 1, ItemType.Energy); // step 7
        Put(ItemVisibility.WhenBurrowed, 7);            // step 13
        Put(ItemVisibility.WhenNotBurrowed, 9);         // step 15, above ground
        Put(ItemVisibility.WhenBurrowed, 10);           // step 16, above ground: stays
        At(2.57, "key Space");
        At(3.77);
        Assert.Equal(88 + 10, Energy());
        Assert.Equal(0, Play.Game.score.Value);
        At(4.97, "key Space");
        Assert.Equal(86 + 10, Energy());
        Assert.Equal("1", Play.Text("ScoreValue"));
        At(5.6);
        Assert.Equal((10, 0), Head());
        Assert.Equal(100, Energy());
        Assert.Equal("2", Play.Text("ScoreValue"));
        Assert.Equal(6, Play.Worm.GetTailLength());
        Assert.Equal(new[] { (-2, 0), (10, 0) }, Tagged("Food").Select(Cell).Where(c => c.Item2 == 0).OrderBy(c => c).ToArray());
        Play.NoErrors();
    }

    [Fact]
    public void EnergyChargesFiveEveryFiveSecondsUpToAHundred()
    {
        Begin();
        At(2.4);
        EnergyShown(100);
        At(2.57, "key UpArrow", "key Space");
        At(3.57, "key LeftArrow", "key Space");
        EnergyShown(90);
        Square(4, 2);
        At(6.1);
        EnergyShown(90);
        At(6.4);
        EnergyShown(95);
        Play.NoErrors();
    }
}
