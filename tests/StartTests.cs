// Start-up, load failure and reload, the menus, sign-in, a record from another device, the Delete key and
// the save on quit, driven through the host's commands as a player would.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game through Play.Start and waits for loading to settle, and a test reuses
/// a data folder when it needs a restart that reads back what the previous run saved.
/// </summary>
public class StartTests
{
    /// <summary>
    /// A stored record whose identifier is not the "device-1" that Play.Start passes, which makes
    /// an account load of it ask first; the confirm panel shows its created text, gold 99 and
    /// gamesPlayed 5.
    /// </summary>
    const string Other = "{\"updatedTicks\":638000000000000000,\"created\":\"01.02.2023 10:00\",\"identifier\":\"devX\",\"gold\":99,\"gamesPlayed\":5}";

    /// <summary>
    /// Builds the same layout Play.Start uses by default: a fresh folder under the temp path's
    /// "wormtests", named by a GUID in "N" form (32 hex digits, no hyphens).
    /// </summary>
    static string NewFolder() { return Path.Combine(Path.GetTempPath(), "wormtests", Guid.NewGuid().ToString("N")); }

    /// <summary>
    /// The game keeps each record as JSON under the data folder, named by id: "device-1" for the
    /// device, or the part before the colon of an account such as "acc1:name".
    /// </summary>
    static string File(string data, string id) { return Path.Combine(data, "firebase", "PlayerData", id + ".json"); }

    /// <summary>
    /// Writes a record before the game starts and returns its folder, so one call can be nested in
    /// another to seed two records into the same folder.
    /// </summary>
    static string Seed(string id, string json, string data = null)
    {
        data = data ?? NewFolder();
        Directory.CreateDirectory(Path.GetDirectoryName(File(data, id)));
        System.IO.File.WriteAllText(File(data, id), json);
        return data;
    }

    /// <summary>
    /// Returns null when nothing was saved under the id, so a test can tell a missing record from
    /// an empty one; JsonUtility leaves fields missing from the JSON at their defaults.
    /// </summary>
    static PlayerData Record(string data, string id)
    {
        return System.IO.File.Exists(File(data, id)) ? JsonUtility.FromJson<PlayerData>(System.IO.File.ReadAllText(File(data, id))) : null;
    }

    /// <summary>
    /// Counts matching log lines since start or since the last Engine.Log.Clear, so the asserted
    /// counts are totals, not per action.
    /// </summary>
    static int Logged(string part) { return Engine.Log.Count(l => l.Contains(part)); }

    // Runs frames until done (10 s at most), then lets panels settle.
    static void Until(Func<bool> done)
    {
        // done is checked before each frame, so a condition that already holds runs no frames, and
        // 600 frames bounds the wait if it never holds.
        for (int i = 0; i < 600 && !done(); i++) Engine.Step();
        Engine.Wait(1);
    }

    static string Start(string data = null, string account = null)
    {
        data = Play.Start(data, account: account);
        // Loading ends in one of two ways: the loader panel goes on success, or a Reload button
        // appears on failure; waiting on either keeps failure tests from spinning the full 600
        // frames.
        Until(() => !Play.Shown("LoaderPanel") || Program.Find<Button>("Reload") != null);
        return data;
    }

    /// <summary>Runs a command that fetches the record of id, and waits for the fetch.</summary>
    static void Fetch(string command, string id)
    {
        // The count is taken before the command, so a second fetch of the same id waits for a new
        // log line instead of matching an earlier one.
        int before = Logged("Loaded player data for: " + id);
        Play.Do(command);
        Until(() => Logged("Loaded player data for: " + id) > before);
    }

    [Fact]
    public void StartUpLoadsTheRecordAndShowsTheMainMenu()
    {
        var data = Start();
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.False(Play.Shown("LoaderPanel"));
        var saved = Record(data, "device-1");
        Assert.Equal("device-1", saved.identifier);
        Assert.Equal(saved.created, Play.Game.GetPlayerData().created);
        Assert.Equal(1, Logged("Building banner request"));
        Assert.Equal(2, Logged("HandleRewardBasedVideoLoaded"));
        Play.NoErrors();
        // Reward adds 10 gold to the new record's 0, and quit saves it, so the file then holds 10.
        Play.Do("click Reward", "wait 1", "quit");
        saved = Record(data, "device-1");
        Assert.Equal(10, saved.gold);

        Start(data);
        Assert.True(Play.Shown("MainMenuPanel"));
        // Equal ticks show the restart read the saved file instead of making a new record.
        Assert.Equal(saved.updatedTicks, Play.Game.GetPlayerData().updatedTicks);
        Assert.Equal("10", Play.Text("GoldValue"));
        Play.NoErrors();
    }

    [Fact]
    public void StartUpWithAdsRemovedRequestsNoBanner()
    {
        Start(Seed("device-1", "{\"updatedTicks\":1,\"created\":\"c\",\"identifier\":\"device-1\",\"gold\":3,\"adsRemoved\":true}"));
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.Equal("3", Play.Text("GoldValue"));
        Assert.Equal(0, Logged("Building banner request"));
        Play.NoErrors();
    }

    [Fact]
    public void LoadFailureShowsReloadAndReloadLoadsAgain()
    {
        var data = NewFolder();
        // A plain file is written where the data folder should be, so the game cannot use that
        // path as a folder and loading fails.
        Directory.CreateDirectory(Path.GetDirectoryName(data));
        System.IO.File.WriteAllText(data, "not a folder");
        Start(data);
        Assert.True(Play.Shown("LoaderPanel"));
        Assert.False(Play.Shown("MainMenuPanel"));
        Assert.Equal("Problem loading data from the database!", Play.Text("LoaderText"));
        Assert.NotNull(Program.Find<Button>("Reload"));

        // Still failing: the new scene's loader tells it once more, and the old scene's is gone.
        const string problem = "Problem loading data from the database!";
        // Reload loads the scene again; the wait lets the old scene go before polling for the new
        // loader's message.
        Play.Do("click Reload", "wait 0.1");
        Until(() => Play.Text("LoaderText") == problem);
        Assert.Equal(problem, Play.Text("LoaderText"));
        Assert.NotNull(Program.Find<Button>("Reload"));
        Play.NoErrors();

        // Removing the file lets the next load succeed, and clearing the log makes the counts of 1
        // below prove a single load and a single banner request after the reload.
        System.IO.File.Delete(data);
        Engine.Log.Clear();
        Fetch("click Reload", "device-1");
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.False(Play.Shown("LoaderPanel"));
        Assert.Null(Play.Text("LoaderText"));
        Assert.Equal(1, Logged("Loaded player data for: device-1"));
        Assert.Equal(1, Logged("Building banner request"));
        Assert.Equal("device-1", Record(data, "device-1").identifier);
        Play.NoErrors();
    }

    [Fact]
    public void MenusLeadOnAndEscapeStepsBack()
    {
        Start();
        Play.Do("click Play", "wait 1");
        Assert.True(Play.Shown("InstructionsPanel"));
        Play.Do("click Next", "wait 1");
        Assert.True(Play.Shown("PimpYourWormPanel"));
        // Escape steps back one panel at a time: customising to instructions, then instructions to
        // the main menu.
        Play.Do("key Escape", "wait 1");
        Assert.True(Play.Shown("InstructionsPanel"));
        Assert.False(Play.Shown("PimpYourWormPanel"));
        Play.Do("key Escape", "wait 1");
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.False(Play.Shown("InstructionsPanel"));

        Play.Do("click Options", "wait 1");
        Assert.True(Play.Shown("OptionsPanel"));
        Assert.False(Play.Shown("MainMenuPanel"));
        Play.Do("click Save", "wait 1");
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.False(Play.Shown("OptionsPanel"));

        // Key A opens the same panel as the RemoveAds button.
        Play.Do("key A", "wait 1");
        Assert.True(Play.Shown("RemoveAdsPanel"));
        Play.Do("click RemoveAdsNo", "wait 1");
        Assert.False(Play.Shown("RemoveAdsPanel"));
        Play.Do("click RemoveAds", "wait 1");
        Assert.True(Play.Shown("RemoveAdsPanel"));
        Play.Do("click RemoveAdsNo", "wait 1");
        Assert.False(Play.Shown("RemoveAdsPanel"));
        Assert.True(Play.Shown("MainMenuPanel"));

        Play.Do("click Privacy");
        Assert.Contains(Engine.Log, l => l.Contains("privacy_policy"));
        Assert.False(Engine.HasQuit);
        // On the main menu, Escape quits rather than stepping back.
        Play.Do("key Escape");
        Assert.True(Engine.HasQuit);
        Play.NoErrors();
    }

    [Fact]
    public void SignInLoadsTheAccountsRecordAndSignOutSavesIt()
    {
        var data = Start(Seed("device-1", "{\"updatedTicks\":1,\"created\":\"dev\",\"identifier\":\"device-1\",\"gold\":5}"));
        // With no account set, sign-in and the leaderboard only reload the device record: the
        // label stays "SIGN IN" and no leaderboard is shown.
        Fetch("click SignIn", "device-1");
        Fetch("click Leaderboard", "device-1");
        Assert.Equal("SIGN IN", Play.Text("SignInText"));
        Assert.Equal("dev", Play.Game.GetPlayerData().created);
        Assert.Equal("5", Play.Text("GoldValue"));
        Assert.Equal(0, Logged("leaderboard is shown"));
        Play.NoErrors();

        Seed("acc1", "{\"updatedTicks\":1,\"created\":\"acc\",\"identifier\":\"device-1\",\"gold\":60}", data);
        // Restarting in the same folder with an account set loads that account's record (gold 60)
        // instead of the device's (gold 5).
        Start(data, account: "acc1:Alice");
        Assert.Equal("Alice", Play.Text("SignInText"));
        Assert.Equal("acc", Play.Game.GetPlayerData().created);
        Assert.Equal("60", Play.Text("GoldValue"));
        Play.Do("click Leaderboard", "wait 1");
        Assert.Equal(1, Logged("leaderboard is shown for Alice"));

        // Reward takes the account to 60 + 10 = 70, and signing out saves it to the account's file
        // while the device file keeps 5.
        Play.Do("click Reward", "wait 1", "click SignIn", "wait 2");
        Assert.Equal("SIGN IN", Play.Text("SignInText"));
        Assert.Equal(70, Record(data, "acc1").gold);
        Assert.Equal(5, Record(data, "device-1").gold);

        Fetch("click SignIn", "acc1");
        Assert.Equal("Alice", Play.Text("SignInText"));
        Assert.Equal(2, Logged("Loaded player data for: acc1"));
        Assert.Equal("70", Play.Text("GoldValue"));

        // Signing out first leaves Leaderboard to sign in again, fetching acc1 a third time,
        // before it shows the board.
        Play.Do("click SignIn", "wait 1");
        Fetch("click Leaderboard", "acc1");
        Assert.Equal(2, Logged("leaderboard is shown for Alice"));
        Assert.Equal("Alice", Play.Text("SignInText"));
        Assert.Equal(3, Logged("Loaded player data for: acc1"));

        // After sign-out the device record carries the account's data: 70 + 10 from the reward =
        // 80 gold, created "acc", while the account's file stays at 70.
        Play.Do("click SignIn", "wait 2", "click Reward", "wait 1", "quit");
        Assert.Equal(80, Record(data, "device-1").gold);
        Assert.Equal("acc", Record(data, "device-1").created);
        Assert.Equal(70, Record(data, "acc1").gold);
        Play.NoErrors();
    }

    [Fact]
    public void RecordFromAnotherDeviceAsksBeforeLoading()
    {
        // The confirm panel shows the fetched record's fields before anything is loaded.
        var data = Start(Seed("acc1", Other), account: "acc1:Alice");
        Assert.True(Play.Shown("ConfirmLoadPanel"));
        Assert.Equal("01.02.2023 10:00", Play.Text("CreatedValue"));
        Assert.Equal("99", Play.Text("LoadedGoldValue"));
        Assert.Equal("5", Play.Text("PlayedValue"));
        Play.Do("click LoadYes", "wait 1");
        Assert.False(Play.Shown("ConfirmLoadPanel"));
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.Equal("99", Play.Text("GoldValue"));
        Assert.Equal(5, Play.Game.GetPlayerData().gamesPlayed);
        Play.NoErrors();
    }

    [Fact]
    public void LoadNoKeepsTheRecordTheDeviceHadBeforeTheFetch()
    {
        // At a first start: a new record.
        var data = Start(Seed("acc1", Other), account: "acc1:Alice");
        // At a first start the device has no record of its own, so refusing leaves a fresh one
        // with 0 gold and 0 games.
        Play.Do("click LoadNo", "wait 1");
        Assert.False(Play.Shown("ConfirmLoadPanel"));
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.Equal("0", Play.Text("GoldValue"));
        Assert.NotEqual("01.02.2023 10:00", Play.Game.GetPlayerData().created);
        Assert.Equal(0, Play.Game.GetPlayerData().gamesPlayed);
        Play.NoErrors();

        // Signed in later: the device's own record.
        data = Start(Seed("device-1", "{\"updatedTicks\":1,\"created\":\"dev\",\"identifier\":\"device-1\",\"gold\":5}", Seed("acc1", Other)));
        // Set after start, so the account only takes effect at the sign-in click, once the device
        // record is loaded.
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", "acc1:Alice");
        Fetch("click SignIn", "acc1");
        Assert.True(Play.Shown("ConfirmLoadPanel"));
        Play.Do("click LoadNo", "wait 1");
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.Equal("5", Play.Text("GoldValue"));
        Assert.Equal("dev", Play.Game.GetPlayerData().created);
        // Refusing writes the device's record to the account's file as well, replacing the other
        // device's one.
        Assert.Equal("dev", Record(data, "acc1").created);
        Play.NoErrors();
    }

    [Fact]
    public void DeleteKeyClearsThePrefs()
    {
        var data = Start(Seed("device-1", "{\"updatedTicks\":1,\"created\":\"c\",\"identifier\":\"device-1\",\"gold\":60}"));
        // Music, swipe and the chosen theme are changed and saved before Delete clears them; gold
        // 60 is seeded so that Theme2Buy can go ahead.
        Play.Do("click Options", "wait 1", "slide Music 0.2", "slide Swipe 100", "click Save", "wait 1",
            "click Play", "wait 1", "click Next", "wait 1", "click Theme2Buy", "wait 1", "click BuyYes", "wait 1",
            "click Theme2", "wait 1");
        Assert.Equal("Striped", Play.Text("SelectedTheme"));
        Play.Do("key Delete");
        Play.NoErrors();

        Start(data);
        Play.Do("click Options", "wait 1");
        // After Delete the restart shows the defaults: music 0.5, swipe 40 and the Classic theme.
        Assert.Equal(0.5f, Program.Find<Slider>("Music").value);
        Assert.Equal(40f, Program.Find<Slider>("Swipe").value);
        Play.Do("click Save", "wait 1", "click Play", "wait 1", "click Next", "wait 1");
        Assert.Equal("Classic", Play.Text("SelectedTheme"));
        Play.NoErrors();
    }

    [Fact]
    public void QuitSavesTheRecord()
    {
        var data = Start();
        // The Quit button saves too: Reward's 10 gold on a new record is in the file after
        // quitting.
        Play.Do("click Reward", "wait 1", "click Quit", "wait 1");
        Assert.True(Engine.HasQuit);
        Assert.Equal(10, Record(data, "device-1").gold);
        Play.NoErrors();
    }
}
