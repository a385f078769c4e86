// The start: loads the scene and runs it on commands read from standard input, one a line; Look.Screen
// prints the screen as text (menu panels, texts, buttons, sliders, the camera, then the field as characters).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const string Usage = "commands: wait S | key NAME | swipe DX DY | click NAME | slide NAME V | look | quit";
    static readonly Vector3 ScreenCentre = new Vector3(540, 960, 0);

    public static int Main(string[] args)
    {
        Engine.RegisterScene(0, Scene.Build);
        Engine.Start(0);
        string line;
        while (!Engine.HasQuit && (line = Console.In.ReadLine()) != null) Run(line, Console.Out);
        if (!Engine.HasQuit) Run("quit", Console.Out);
        return 0;
    }

    static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command line; game time stands still between commands.</summary>
    public static void Run(string line, TextWriter output)
    {
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || Engine.HasQuit) return;
        try
        {
            switch (w[0].ToLowerInvariant())
            {
                case "wait" when w.Length == 2: Engine.Wait(Num(w[1])); return;
                case "key" when w.Length == 2:
                    if (!Enum.TryParse(w[1], true, out KeyCode key)) { output.WriteLine("no key named " + w[1]); return; }
                    Engine.SetKey(key, true); Engine.Step();
                    Engine.SetKey(key, false); Engine.Step();
                    return;
                case "swipe" when w.Length == 3: Swipe(Num(w[1]), Num(w[2])); return;
                case "click" when w.Length == 2:
                    var button = Find<Button>(w[1]);
                    if (button == null) output.WriteLine("no active button named " + w[1]);
                    else button.onClick.Invoke();
                    return;
                case "slide" when w.Length == 3:
                    var slider = Find<Slider>(w[1]);
                    if (slider == null) output.WriteLine("no active slider named " + w[1]);
                    else slider.value = Num(w[2]);
                    return;
                case "look" when w.Length == 1: output.Write(Look.Screen()); return;
                case "quit" when w.Length == 1: Engine.Quit(); Engine.Step(); return;
            }
            output.WriteLine(Usage);
        }
        catch (FormatException) { output.WriteLine(Usage); }
        catch (Exception e)
        {
            // A script that throws from a click or a slider runs outside the engine's frame: report it as the engine does.
            Engine.Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    /// <summary>Drags the mouse, button held, from the screen centre by dx, dy pixels over a few frames, then lets go.</summary>
    static void Swipe(float dx, float dy)
    {
        const int steps = 5;
        Engine.SetMouse(ScreenCentre, true);
        Engine.Step();
        for (int i = 1; i <= steps; i++)
        {
            Engine.SetMouse(ScreenCentre + new Vector3(dx * i / steps, dy * i / steps, 0), true);
            Engine.Step();
        }
        Engine.SetMouse(ScreenCentre + new Vector3(dx, dy, 0), false);
        Engine.Step();
    }

    /// <summary>The enabled T on the first active object with that name.</summary>
    public static T Find<T>(string name) where T : Behaviour
    {
        return Engine.Objects.Where(g => g.name == name && g.activeInHierarchy)
            .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);
    }
}

public static class Look
{
    /// <summary>The screen as text: panels, texts, buttons and sliders that are active, the camera, then the field.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        var objects = Engine.Objects.Where(g => g.activeInHierarchy).ToList();
        foreach (var g in objects)
            if (g.GetComponent<BN_MenuPanel>() is BN_MenuPanel p && p.isActiveAndEnabled) sb.AppendLine("panel " + g.name);
        foreach (var g in objects)
            if (g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI t && t.isActiveAndEnabled)
                sb.AppendLine("text " + g.name + ": " + (t.text ?? "").Replace("\r", "").Replace("\n", " / "));
        foreach (var g in objects)
            if (g.GetComponent<Button>() is Button b && b.isActiveAndEnabled) sb.AppendLine("button " + g.name);
        foreach (var g in objects)
            if (g.GetComponent<Slider>() is Slider s && s.isActiveAndEnabled)
                sb.AppendLine("slider " + g.name + ": " + s.value.ToString(CultureInfo.InvariantCulture));
        if (Camera.main != null)
            sb.AppendLine("camera " + OneDecimal(Camera.main.transform.position.x) + " " + OneDecimal(Camera.main.transform.position.y));
        Field(sb, objects);
        return sb.ToString();
    }

    static int Round(float v) { return (int)Math.Floor(v + 0.5f); }
    // One decimal; + 0.0 turns a rounded -0.0 into 0.0.
    static string OneDecimal(float v) { return (Math.Round(v, 1) + 0.0).ToString("0.0", CultureInfo.InvariantCulture); }

    /// <summary>
    /// Two grids side by side, each framed by the border cells ('#'): on the left the sprites drawn at
    /// half alpha or more, on the right the faded ones (the burrowed worm). In a cell the sprite with
    /// the highest sorting order wins, then the one made last.
    /// </summary>
    static void Field(StringBuilder sb, List<GameObject> objects)
    {
        var walls = new HashSet<(int, int)>();
        foreach (var g in objects)
        {
            if (g.tag != "Border" || !(g.GetComponent<BoxCollider2D>() is BoxCollider2D c) || !c.enabled) continue;
            var pos = g.transform.position; var s = g.transform.lossyScale;
            float hw = Math.Abs(c.size.x * s.x) / 2, hh = Math.Abs(c.size.y * s.y) / 2;
            for (int x = (int)Math.Ceiling(pos.x - hw); x <= (int)Math.Floor(pos.x + hw); x++)
                for (int y = (int)Math.Ceiling(pos.y - hh); y <= (int)Math.Floor(pos.y + hh); y++) walls.Add((x, y));
        }
        if (walls.Count == 0) { sb.AppendLine("(no field)"); return; }
        int minX = walls.Min(p => p.Item1), maxX = walls.Max(p => p.Item1);
        int minY = walls.Min(p => p.Item2), maxY = walls.Max(p => p.Item2);
        int w = maxX - minX + 1, h = maxY - minY + 1;
        var grids = new[] { new char[h, w], new char[h, w] };
        var rank = new[] { new int[h, w], new int[h, w] };
        foreach (var grid in grids) for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) grid[y, x] = ' ';
        foreach (var (x, y) in walls) { grids[0][maxY - y, x - minX] = '#'; grids[1][maxY - y, x - minX] = '#'; }
        foreach (var g in objects)
        {
            var r = g.GetComponent<SpriteRenderer>();
            if (r == null || !r.enabled || r.sprite == null || string.IsNullOrEmpty(r.sprite.name)) continue;
            if (g.GetComponent<GroundHandler>() != null || r.color.a <= 0.05f) continue;
            int cx = Round(g.transform.position.x), cy = Round(g.transform.position.y);
            if (cx <= minX || cx >= maxX || cy <= minY || cy >= maxY || walls.Contains((cx, cy))) continue;
            int layer = r.color.a < 0.5f ? 1 : 0, row = maxY - cy, col = cx - minX;
            if (grids[layer][row, col] != ' ' && rank[layer][row, col] > r.sortingOrder) continue;
            grids[layer][row, col] = r.sprite.name[0];
            rank[layer][row, col] = r.sortingOrder;
        }
        string gap = "   ";
        sb.AppendLine("field".PadRight(w) + gap + "faded (burrowed)");
        for (int y = 0; y < h; y++)
        {
            var line = new StringBuilder();
            for (int x = 0; x < w; x++) line.Append(grids[0][y, x]);
            line.Append(gap);
            for (int x = 0; x < w; x++) line.Append(grids[1][y, x]);
            sb.AppendLine(line.ToString());
        }
    }
}
