/*
 * Drives whole games through Play and Engine to check the worm's burrowing: energy cost, fading,
 * holes, gold taken only underground, shoe drops, shoe bottoms that squish what is at their depth,
 * border deaths that save the record, and tail collisions. Each test starts from NewGame, which
 * removes spawned items and pending spawns so that only the items the test places are met. Next
 * then advances the game so that each check lands just after a worm step, and Play.NoErrors closes
 * every test.
 */
using System.IO;
using System.Linq;
using EZCameraShake;
using UnityEngine;
using Xunit;

public class BurrowTests
{
    // A new game with no random items or shoes in the way: the worm at (-3, 0) heading right. Random
    // is seeded, as food spawned before the field is cleared can lie on the worm's path and be eaten.
    static Player NewGame()
    {
        Play.Start();
        UnityEngine.Random.InitState(7);
        Play.NewGame();
        // CancelInvoke with no name cancels every pending Invoke on the spawner, so nothing it had
        // scheduled runs during the test.
        Object.FindObjectOfType<Spawner>().CancelInvoke();
        // Items spawned before the cancel are destroyed as well.
        foreach (var item in Object.FindObjectsOfType<Item>()) Object.Destroy(item.gameObject);
        // Only the named SpawnShoe call is cancelled; the Z test later expects it to be scheduled
        // again after a dropped shoe lands.
        Play.Game.CancelInvoke("SpawnShoe");
        // One frame lets the queued Destroy calls finish, because Destroy takes effect at the end
        // of the frame rather than at once.
        Engine.Step();
        return Play.Worm;
    }

    static GameObject Prefab(int food) { return Object.FindObjectOfType<Spawner>().foodPrefabs[food]; }
    /// <summary>
    /// The bottom is taken from the shoe prefab, so a test can drop one directly without waiting
    /// for a shoe to fall.
    /// </summary>
    static GameObject Bottom { get { return Play.Game.shoePrefab.GetComponent<Shoe>().shoeBottom; } }
    static Vector3 Head { get { return Play.Worm.transform.position; } }
    static GameObject Put(GameObject prefab, Vector3 at) { return Object.Instantiate(prefab, at, Quaternion.identity); }
    /// <summary>
    /// Only active objects count, so hidden copies never satisfy At or a Single check.
    /// </summary>
    static GameObject[] All(string name) { return Engine.Objects.Where(g => g.name == name && g.activeInHierarchy).ToArray(); }
    static Tail[] Tails { get { return Object.FindObjectsOfType<Tail>(); } }
    /// <summary>
    /// A disabled renderer counts as fully transparent, so hidden and faded sprites are compared on
    /// the same scale.
    /// </summary>
    static float Alpha(GameObject go) { var r = go.GetComponent<SpriteRenderer>(); return r.enabled ? r.color.a : 0; }

    // Steps until the worm has just moved (then 0.2 s pass before its next step), and presses the keys.
    static void Next(params string[] keys)
    {
        var worm = Play.Worm.transform;
        var at = worm.position;
        // Ends at the first step that changes the head's position, after 20 steps, or once the
        // worm is deactivated, so a dead worm cannot stall a test.
        for (int i = 0; i < 20 && worm.gameObject.activeSelf && worm.position == at; i++) Engine.Step();
        foreach (var key in keys) Play.Do("key " + key);
    }

    /// <summary>
    /// The 0.1-unit tolerance lets a marker match a position computed from the head despite float
    /// error.
    /// </summary>
    static bool At(string name, Vector3 at) { return All(name).Any(g => Vector3.Distance(g.transform.position, at) < 0.1f); }

    [Fact]
    public void BurrowingCostsEnergyFadesTheWormAndLeavesHolesWhereItWentDownAndCameUp()
    {
        var worm = NewGame();
        var ground = Object.FindObjectOfType<GroundHandler>().GetComponent<SpriteRenderer>();
        var head = worm.transform.Find("Head").gameObject;
        // Both items lie four units off the worm's row, one on each side; which of them is visible
        // flips each time the worm changes depth.
        var below = Put(Prefab(1), new Vector3(0, 4, 0));
        var above = Put(Prefab(0), new Vector3(0, -4, 0));
        Next("Space");
        Vector3 down = Head;
        int energy = Play.Game.energy.Value;
        Assert.True(worm.IsBurrowed);
        Assert.True(At("BurrowStart(Clone)", down) && At("Hole(Clone)", down));
        Play.Do("wait 1.2");
        // Digging costs two energy per whole unit moved along x. If the head went from x = -2 to x
        // = 4, the bar shows 12 less; the cast truncates, so a fraction of a unit costs nothing.
        Assert.Equal(energy - 2 * (int)(Head.x - down.x), Play.Game.energy.Value);
        Assert.Equal(0.3f, Alpha(head), 2);
        // The ground renderer takes the handler's burrowedColor underground and its normalColor
        // after surfacing, as checked below.
        Assert.True(Object.FindObjectOfType<GroundHandler>().burrowedColor == ground.color);
        Assert.All(Tails, t => Assert.True(t.IsBurrowed && Alpha(t.gameObject) < 0.5f));
        Assert.Empty(All("BurrowStart(Clone)"));
        Assert.True(At("Hole(Clone)", down));
        Assert.True(Alpha(below) == 1 && Alpha(above) == 0);

        Next("Space");
        Vector3 up = Head;
        // The second Space surfaces the worm, and the head position then is where the end effect
        // and a second hole must be.
        Assert.False(worm.IsBurrowed);
        Assert.True(At("BurrowEnd(Clone)", up) && At("Hole(Clone)", up));
        Play.Do("wait 1.2");
        Assert.Equal(1f, Alpha(head), 2);
        Assert.True(Object.FindObjectOfType<GroundHandler>().normalColor == ground.color);
        Assert.All(Tails, t => Assert.True(!t.IsBurrowed && Alpha(t.gameObject) == 1));
        Assert.Empty(All("BurrowEnd(Clone)"));
        Assert.True(At("Hole(Clone)", up) && At("Hole(Clone)", down));
        // The visibility of the two items is the reverse of the burrowed check.
        Assert.True(Alpha(below) == 0 && Alpha(above) == 1);
        Play.NoErrors();
    }

    [Fact]
    public void TooLittleEnergyShowsTheNotificationAndNoneLeftBringsTheWormUp()
    {
        var worm = NewGame();
        Play.Game.energy.Value = 1;
        // Play.Do presses the key without waiting for a worm step; with one energy the burrow is
        // refused and a notification opens.
        Play.Do("key Space", "wait 0.5");
        Assert.False(worm.IsBurrowed);
        Assert.True(Play.Shown("NotificationPanel"));
        Play.Game.energy.Value = 4;
        Next("Space");
        Assert.True(worm.IsBurrowed);
        Play.Do("wait 0.5");
        // Within half a second the four energy is used up and the worm comes up without a key,
        // leaving one end effect.
        Assert.False(worm.IsBurrowed);
        Assert.Equal(0, Play.Game.energy.Value);
        Assert.Single(All("BurrowEnd(Clone)"));
        Play.NoErrors();
    }

    [Fact]
    public void GoldIsCollectedUndergroundAndPassedOverAboveGround()
    {
        NewGame();
        // This record instance is checked again at the end, so the game must update it in place.
        var record = Play.Game.GetPlayerData();
        int gold = Play.Game.gold.Value, collected = record.collectedGold, total = record.totalGold;
        Next();
        // Placed one unit ahead while the worm is above ground; 0.5 s later the worm has passed
        // over it and the gold is unchanged.
        var passed = Put(Play.Game.coinPrefab, Head + Vector3.right);
        Play.Do("wait 0.5");
        // This uses Unity-style comparison, in which a destroyed object equals null.
        Assert.True(passed != null);
        Assert.Equal(gold.ToString(), Play.Text("GoldValue"));

        Next("Space");
        var coin = Put(Play.Game.coinPrefab, Head + 2 * Vector3.right);
        // A value of 5 makes the gold gain (+5) differ from the counter gains (+1 each per coin).
        coin.GetComponent<Item>().value = 5;
        Play.Do("wait 0.6");
        Assert.True(coin == null);
        Assert.Equal((gold + 5).ToString(), Play.Text("GoldValue"));
        Assert.Equal(collected + 1, record.collectedGold);
        Assert.Equal(total + 1, record.totalGold);
        Play.NoErrors();
    }

    [Fact]
    public void ZDropsAShoeNearTheWormThatLandsLeavingABottomAndSchedulesTheNext()
    {
        NewGame();
        Next("Space");
        var at = Head;
        // Z drops exactly one shoe within five units of the head; the 0.01 allows for float error.
        Play.Do("key Z");
        var shoe = All("Shoe(Clone)").Single();
        Vector3 where = shoe.transform.position;
        Assert.True(Vector3.Distance(where, at) <= 5.01f);
        // The worm turns up and then left while the shoe falls and lands, and it is still alive
        // afterwards.
        Play.Do("wait 1.4", "key UpArrow", "wait 1", "key LeftArrow", "wait 0.7");
        Assert.True(shoe == null);
        Assert.True(At("ShoeBottom(Clone)", where));
        Assert.True(Play.Game.IsInvoking("SpawnShoe"));
        Assert.NotNull(Play.Worm);
        Play.NoErrors();
    }

    [Fact]
    public void AShoeBottomSquishesWhatIsAboveGroundAndTheTailBehindTheCut()
    {
        var worm = NewGame();
        // Underground, the head and its tail under a bottom survive.
        Next("Space");
        // Four more steps underground, then a bottom is placed right on the head: the tail keeps
        // its three segments and no slime appears.
        Next(); Next(); Next(); Next();
        Put(Bottom, Head);
        Play.Do("wait 0.1");
        Assert.Equal(3, worm.GetTailLength());
        Assert.Empty(All("Slime(Clone)"));

        // Above ground, turned up: a bottom by the bend cuts the segment there; the tip behind it goes too.
        Next("Space");
        // After surfacing, the worm moves four steps, turns up and moves two more, so corner, two
        // units below the head, is the bend.
        Next(); Next(); Next(); Next("UpArrow");
        Next(); Next();
        var corner = Head + 2 * Vector3.down;
        // The bottom falls between the two items, and only the Prefab(0) one, at the corner's
        // height, is squished.
        var beetle = Put(Prefab(0), corner + 2 * Vector3.right);
        var grub = Put(Prefab(1), corner + new Vector3(2, -2, 0));
        Engine.Step();
        Put(Bottom, corner + new Vector3(1, -1, 0));
        Play.Do("wait 0.1");
        Assert.NotNull(Play.Worm);
        // The tail goes from three segments to one, and the survivor is redrawn with the tip
        // sprite.
        Assert.Equal(1, worm.GetTailLength());
        Assert.Equal(Scene.Chars.Tip, Tails.Single().GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(beetle == null && grub != null);
        Assert.Equal(3, All("Slime(Clone)").Length);

        // On the head above ground: the worm is squished, slime stays, the menu follows its last segment.
        Next();
        Put(Bottom, Head);
        Play.Do("wait 0.1");
        Assert.Null(Play.Worm);
        Assert.True(All("Slime(Clone)").Length > 4);
        // The main menu waits: it is still hidden 0.1 s after the squish and shown 2.5 s later.
        Assert.False(Play.Shown("MainMenuPanel"));
        Play.Do("wait 2.5");
        Assert.True(Play.Shown("MainMenuPanel"));
        Play.NoErrors();
    }

    [Fact]
    public void ASegmentGrownUndergroundIsUnderground()
    {
        var worm = NewGame();
        Next("Space");
        // Food one unit ahead of the burrowed head grows the tail from three segments to four.
        Put(Prefab(2), Head + Vector3.right);
        Next(); Next();
        Assert.Equal(4, worm.GetTailLength());
        // A bottom on the head leaves all four segments, since the new one grew underground.
        Put(Bottom, Head);
        Play.Do("wait 0.1");
        Assert.Equal(4, worm.GetTailLength());
        // Two segments still above ground are squished in one frame, each reporting where the head went down.
        Vector3 down = Head + new Vector3(-2, 0, 0);
        // The bottom lands 1.5 units behind the burrow point, over segments still above ground,
        // and the tail drops from four to two.
        Put(Bottom, down + new Vector3(-1.5f, 0, 0));
        Play.Do("wait 1");
        Assert.Equal(2, worm.GetTailLength());
        // Single requires exactly one hole at the burrow point despite the two reports, and that
        // hole's parent must carry the SpawnContainer tag.
        Assert.Equal("SpawnContainer", All("Hole(Clone)").Single(h => h.transform.position == down).transform.parent.tag);
        Play.NoErrors();

        // Down, up and down again; the tip, behind the first point, is cut and reports both points it had not
        // reached, so the second burrow start goes before the new tip gets there.
        worm = NewGame();
        Next("Space"); Next("Space"); Next("Space");
        Vector3 second = Head;
        Put(Bottom, second + new Vector3(-3.5f, 0, 0));
        Play.Do("wait 0.6");
        Assert.Equal(2, worm.GetTailLength());
        Assert.False(At("BurrowStart(Clone)", second));
        Play.NoErrors();
    }

    [Fact]
    public void TheWormExplodesOnTheBorderAndSavesTheRecordThenTheMenuComesBack()
    {
        NewGame();
        int played = Play.Game.GetPlayerData().gamesPlayed;
        // With no keys the worm runs right into the border; the 600 steps only cap the loop.
        for (int i = 0; i < 600 && Play.Worm != null; i++) Engine.Step();
        Assert.Contains("Hit border!", Engine.Log);
        Assert.Equal(3, Tails.Length);
        Assert.True(CameraShaker.Instance.enabled && CameraShaker.Instance.ShakeInstances.Count > 0);
        Play.Do("wait 0.15");
        // Segments go one at a time: two remain after 0.15 s and none after 0.2 s more, each
        // leaving a death effect.
        Assert.Equal(2, Tails.Length);
        Assert.False(Play.Shown("MainMenuPanel"));
        Play.Do("wait 0.2");
        Assert.Empty(Tails);
        Assert.True(All("DieEffect(Clone)").Length >= 3);
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.Equal(played + 1, Play.Game.GetPlayerData().gamesPlayed);
        // The played count and a record length of 3 must both be in the player's JSON file under
        // the data folder.
        string saved = File.ReadAllText(Path.Combine(Engine.DataFolder, "firebase", "PlayerData", "device-1.json"));
        Assert.Contains("\"gamesPlayed\":" + (played + 1), saved);
        Assert.Contains("\"recordLength\":3", saved);
        Play.NoErrors();
    }

    [Fact]
    public void OwnTailKillsOnlyAtTheSameDepth()
    {
        var worm = NewGame();
        Next();
        // Food ahead grows the tail to four, then the worm burrows and turns up.
        Put(Prefab(2), Head + Vector3.right);
        Next(); Next(); Next("Space", "UpArrow");
        Assert.Equal(4, worm.GetTailLength());
        // Underground the head crosses its tip, which is still above ground.
        Next("LeftArrow"); Next("DownArrow"); Next();
        Assert.NotNull(Play.Worm);
        // The worm surfaces turning right, loops back across its own tail at the same depth and
        // dies, and the log shows that the border played no part.
        Next("Space", "RightArrow");
        Next(); Next(); Next(); Next("UpArrow"); Next("LeftArrow"); Next("DownArrow");
        Next();
        Assert.Null(Play.Worm);
        Assert.DoesNotContain("Hit border!", Engine.Log);
        Play.NoErrors();
    }
}
