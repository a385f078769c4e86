// Starts the game as the host does, each run in a data folder of its own, and drives it with the host's
// commands; the tests run one at a time, as the engine's state is static.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static Play() { Engine.RegisterScene(0, Scene.Build); }

    /// <summary>Starts the game (a new data folder unless one is given) and waits until loading ends.</summary>
    public static string Start(string data = null, string device = "device-1", string account = null)
    {
        data = data ?? Path.Combine(Path.GetTempPath(), "wormtests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", device);
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", account);
        Engine.Start(0);
        Engine.Wait(2);
        return data;
    }

    /// <summary>Runs host commands; one the host refuses (an inactive button, say) fails the test.</summary>
    public static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            var output = new StringWriter();
            Program.Run(command, output);
            Assert.True(output.ToString() == "", command + ": " + output);
        }
    }

    public static void NewGame() { Do("click Play", "wait 1", "click Next", "wait 1", "click Start", "wait 3"); }

    public static string Text(string name) { return Program.Find<TextMeshProUGUI>(name)?.text; }
    public static bool Shown(string panel) { return GameObject.Find(panel) != null; }
    public static GameHandler Game { get { return GameHandler.instance; } }
    public static Player Worm { get { return GameObject.FindGameObjectWithTag("Player")?.GetComponent<Player>(); } }
    public static void NoErrors() { Assert.Empty(Engine.Errors); }
}
