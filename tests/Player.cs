using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scene through its commands, with HOME, and so the scores file and the kept
// settings, in a new temporary folder.
public abstract class Player
{
    protected readonly string home = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter log = new StringWriter();
    protected Game game;
    protected Mahjongspiel spiel => game.scene.spiel;

    protected Player()
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Console.SetOut(log);
        game = new Game();
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) game.Run(command);
    }

    protected bool Shown(string name) => game.scene.controls[name].activeInHierarchy;

    protected string Text(string name) => game.scene.controls[name].GetComponent<TMPro.TMP_Text>().text;

    protected string ScoresFile => Directory.GetFiles(home, "scores.json", SearchOption.AllDirectories).Single();

    // A new board of one layer, its tiles from left to right, then from bottom to top.
    protected List<GameObject> Deal(int rows, int cols)
    {
        spiel.layers = new List<LayerLayout> { new LayerLayout { rows = rows, cols = cols } };
        Do("press NewGame");
        return spiel.spawnedTiles.OrderBy(t => t.transform.position.y).ThenBy(t => t.transform.position.x).ToList();
    }

    protected void Name(GameObject tile, string kind)
    {
        tile.name = kind;
        tile.GetComponent<TileInfo>().tileID = kind;
    }

    protected void Click(GameObject tile, string command = "click")
    {
        Vector3 p = game.ScreenPoint(tile);
        Do($"{command} {Math.Round(p.x)} {Math.Round(p.y)}");
    }

    protected static bool Selected(GameObject tile) => tile.transform.Find("Highlight").gameObject.activeSelf;
}
