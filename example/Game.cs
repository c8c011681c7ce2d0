/*
 * The program's start: it does the engine's part as host. It loads the scene, runs the player loop
 * and reads one command a line from standard input as the player's input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Each step lasts this long, so Wait(1) runs 50 steps.
    /// </summary>
    public const float FrameTime = 0.02f;
    public const string Commands = "press NAME, click X Y, rclick X Y, slide NAME VALUE, pick NAME INDEX, wait SECONDS, look, quit";
    public readonly GameScene scene;

    public static void Main()
    {
        var game = new Game();
        Console.WriteLine("Commands: " + Commands);
        string line;
        while ((line = Console.ReadLine()) != null && game.Run(line)) { }
        // If input ran out without a quit command, the quit path, which saves PlayerPrefs, still
        // runs once here.
        if (!EngineHost.QuitRequested) Application.Quit();
    }

    public Game()
    {
        // Clearing the engine state first lets the scene below be built into an empty world, even
        // if a Game was made before in the same process.
        EngineHost.Unload();
        scene = new GameScene();
        EngineHost.Step(FrameTime);
    }

    // Runs one command; false once the program has quit.
    public bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float a = 0f, b = 0f;
        // Used by click and rclick: true only for exactly three words whose last two parse as
        // invariant-culture floats, as in "click 960 540" (a 960, b 540).
        bool numbers = w.Length == 3 && Number(w[1], ref a) && Number(w[2], ref b);
        // A blank line gives null here and, like a known word with the wrong arguments, ends at
        // the default branch.
        switch (w.FirstOrDefault())
        {
            case "press" when w.Length == 2: Press(w[1]); break;
            case "click" when numbers: Click(0, a, b); break;
            case "rclick" when numbers: Click(1, a, b); break;
            case "slide" when w.Length == 3 && Number(w[2], ref b): Slide(w[1], b); break;
            case "pick" when w.Length == 3 && int.TryParse(w[2], out int index): Pick(w[1], index); break;
            case "wait" when w.Length == 2 && Number(w[1], ref a): Wait(a); break;
            case "look": Look(); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine($"Unknown command '{line}'. Commands: {Commands}"); break;
        }
        // Any script that called Application.Quit during the steps also ends the loop in Main
        // here.
        return !EngineHost.QuitRequested;
    }

    static bool Number(string s, ref float value) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    /// <summary>
    /// Gives null, with a message, for an unknown name, an object inactive in the hierarchy (as on
    /// a hidden canvas) or one without a T component.
    /// </summary>
    T Control<T>(string name)
    {
        var go = scene.controls.GetValueOrDefault(name);
        T control = go != null && go.activeInHierarchy ? go.GetComponent<T>() : default;
        if (control == null) Console.WriteLine($"No {typeof(T).Name} named '{name}' on the screen.");
        return control;
    }

    // A click on a UI control: the board ignores it.
    void Press(string name)
    {
        var button = Control<Button>(name);
        if (button == null) return;
        // The next step sees a left press flagged as over the UI; the handler itself runs before
        // that step.
        EngineHost.Click(0, 0f, 0f, true);
        button.onClick.Invoke();
        EngineHost.Step(FrameTime);
    }

    void Click(int button, float x, float y)
    {
        // Step reads the press through Input and clears it at its end, so it lasts one frame.
        EngineHost.Click(button, x, y, false);
        EngineHost.Step(FrameTime);
    }

    void Slide(string name, float value)
    {
        var slider = Control<Slider>(name);
        if (slider == null) return;
        slider.value = value;
        EngineHost.Step(FrameTime);
    }

    void Pick(string name, int index)
    {
        var dropdown = Control<Dropdown>(name);
        if (dropdown == null) return;
        // An out-of-range index leaves the value unchanged.
        if (index < 0 || index >= dropdown.options.Count)
        {
            Console.WriteLine($"'{name}' has no entry {index}.");
            return;
        }
        dropdown.value = index;
        EngineHost.Step(FrameTime);
    }

    public void Wait(float seconds)
    {
        // The 0.001 margin absorbs float rounding: for 0.1 seconds the sum reaches about 0.1 after
        // five steps and stops instead of running a sixth.
        for (float t = 0f; t < seconds - 0.001f; t += FrameTime)
            EngineHost.Step(FrameTime);
    }

    public Vector3 ScreenPoint(GameObject tile) => scene.camera.WorldToScreenPoint(tile.transform.position);

    void Look()
    {
        // Hidden canvases, and children that are inactive themselves, are skipped.
        foreach (var canvas in scene.canvases.Where(c => c.activeInHierarchy))
        {
            Console.WriteLine($"[{canvas.name}]");
            foreach (Transform child in canvas.transform)
                if (child.gameObject.activeSelf) Console.WriteLine("  " + Describe(child.gameObject));
        }
        Console.WriteLine($"Board: {scene.spiel.spawnedTiles.Count} tiles, angle {scene.board.localEulerAngles.y:0.#}");
        // Layer 0 sits on the board's top face plus the base offset; a tile one layerHeight above
        // it shows as layer 1.
        float bottom = scene.board.position.z + scene.board.localScale.z / 2f + scene.spiel.baseZOffset;
        foreach (var tile in scene.spiel.spawnedTiles)
        {
            Vector3 p = ScreenPoint(tile);
            int layer = (int)Math.Round((tile.transform.position.z - bottom) / scene.spiel.layerHeight);
            Console.WriteLine($"  {tile.name} at {p.x:0} {p.y:0}, layer {layer}" +
                (scene.controller.IsTileFree(tile) ? ", free" : ", blocked") +
                (tile.transform.Find("Highlight").gameObject.activeSelf ? ", selected" : ""));
        }
        Console.WriteLine($"Lights: sun {scene.sun.intensity:0.##}, candle {scene.candle.intensity:0.##}");
        foreach (var track in scene.tracks)
            Console.WriteLine($"Music: {track.gameObject.name} {(track.isPlaying ? "playing" : "stopped")} at {track.time:0.#} s, volume {track.volume:0.##}");
        Console.WriteLine($"Screen: {Screen.width} x {Screen.height}{(Screen.fullScreen ? ", full screen" : "")}; " +
            $"locale: {LocalizationSettings.SelectedLocale?.code ?? "none"}");
    }

    static string Describe(GameObject go)
    {
        // The first matching component wins; an object with none of them is listed as a button.
        if (go.GetComponent<Slider>() is Slider s) return $"slider {go.name}: {s.value:0.##} ({s.minValue:0.##} to {s.maxValue:0.##})";
        if (go.GetComponent<Dropdown>() is Dropdown d) return $"dropdown {go.name}: '{d.captionText}' of {string.Join(" | ", d.options)}";
        if (go.GetComponent<TMP_Text>() is TMP_Text t) return $"text {go.name}: {t.text.Replace("\n", " ")}";
        return "button " + go.name;
    }
}
