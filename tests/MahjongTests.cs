/*
 * Plays small hand-made boards and full deals through the Player commands, then checks the game's
 * state directly. Deal gives a one-layer board, Name and Place rewrite a tile's kind and position,
 * and Click sends a click at the tile's screen point. Wait commands let timed steps such as the
 * match delay or the next-frame redeal run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MahjongTests : Player
{
    /// <summary>
    /// Layer counts from the lowest tile now on the board, so layer 1 sits one layerHeight above
    /// the dealt height.
    /// </summary>
    void Place(GameObject tile, float x, float y, int layer)
    {
        float bottom = spiel.spawnedTiles.Min(t => t.transform.position.z);
        tile.transform.position = new Vector3(x, y, bottom + layer * spiel.layerHeight);
    }

    [Fact]
    public void TileCoveredFromAboveOrFlankedInItsLayerIsBlocked()
    {
        // Expected results: t[0] lies under t[1]; in the row t[2], t[3], t[4] only the middle tile
        // is flanked; t[5] stands alone.
        var t = Deal(1, 6);
        Place(t[0], 0f, 0f, 0);
        Place(t[1], 0.5f, 0f, 1);
        Place(t[2], -2f, 3f, 0);
        Place(t[3], -1f, 3f, 0);
        Place(t[4], 0f, 3f, 0);
        Place(t[5], 3f, -3f, 0);
        Assert.Equal(new[] { false, true, true, false, true, true }, t.Select(spiel.IsTileFree));
    }

    [Fact]
    public void OverlapUsesTheRendererSizeElseTheBoardTileSize()
    {
        // The two tiles are 1.5 apart and one layer apart. The default tileWidth gives no overlap,
        // a width of 2 does, and once both tiles have a Renderer the overlap goes away again.
        var t = Deal(1, 2);
        Place(t[0], 0f, 0f, 0);
        Place(t[1], 1.5f, 0f, 1);
        Assert.True(spiel.IsTileFree(t[0]));
        spiel.tileWidth = 2f;
        Assert.False(spiel.IsTileFree(t[0]));
        foreach (var tile in t) tile.AddComponent<Renderer>();
        Assert.True(spiel.IsTileFree(t[0]));
    }

    [Fact]
    public void NewGameFromTheMenuDealsAtOnceAndShowsTheHud()
    {
        // With the board at z 1, the lowest of the 88 tiles lands at z 1.4, which is 0.4 above the
        // board.
        game.scene.board.position = new Vector3(0f, 0f, 1f);
        Do("press NewGame");
        Assert.Equal(88, spiel.spawnedTiles.Count);
        Assert.Equal(1.4f, spiel.spawnedTiles.Min(t => t.transform.position.z), 3);
        Assert.True(Shown("HudNewGame"));
        Assert.False(Shown("NewGame"));
    }

    [Fact]
    public void DealHasAFreeMatchingPair()
    {
        Do("press NewGame");
        // At least one kind has two free tiles, so a move is open right after the deal.
        Assert.Contains(spiel.spawnedTiles.Where(spiel.IsTileFree).GroupBy(t => t.name), kind => kind.Count() >= 2);
    }

    [Fact]
    public void NewGameFromTheHudDealsAFrameLater()
    {
        Do("press NewGame");
        var old = spiel.spawnedTiles.ToList();
        // The HUD button redeals only after a frame. The check old[0] == null uses GameObject
        // equality, which in Unity reports a destroyed object as null.
        Do("press HudNewGame");
        Assert.Equal(old, spiel.spawnedTiles);
        Do("wait 0.02");
        Assert.Equal(88, spiel.spawnedTiles.Count);
        Assert.DoesNotContain(spiel.spawnedTiles, old.Contains);
        Assert.True(old[0] == null);
    }

    [Fact]
    public void LeftClickPicksAFreeTileAndRightClickUndoesIt()
    {
        var t = Deal(1, 4);
        Click(t[0]);
        Assert.True(Selected(t[0]));
        Click(t[0], "rclick");
        Assert.False(Selected(t[0]));
    }

    [Fact]
    public void BlockedTileIsRefused()
    {
        var t = Deal(1, 4);
        // t[1] is flanked by t[0] and t[2], so its click is ignored.
        Click(t[1]);
        Assert.False(Selected(t[1]));
        Click(t[0]);
        Assert.True(Selected(t[0]));
    }

    [Fact]
    public void MatchingPairGoesAfterTheMatchDelay()
    {
        var t = Deal(1, 4);
        Name(t[0], "A");
        Name(t[3], "A");
        Click(t[0]);
        Click(t[3]);
        // The pair is still there at 0.4 s and gone at 0.6 s.
        Do("wait 0.4");
        Assert.Equal(4, spiel.spawnedTiles.Count);
        Do("wait 0.2");
        Assert.Equal(new[] { t[1], t[2] }, spiel.spawnedTiles.OrderBy(tile => tile.transform.position.x));
        Assert.True(t[0] == null && t[3] == null);
        Name(t[1], "B");
        Name(t[2], "B");
        Click(t[1]);
        Click(t[2]);
        // The end tiles are gone, so t[1] and t[2] are now free. This right click cancels the
        // second pick, so nothing is removed.
        Click(t[2], "rclick");
        Do("wait 0.6");
        Assert.Equal(2, spiel.spawnedTiles.Count);
        Assert.True(Selected(t[1]));
    }

    [Fact]
    public void MismatchIsUnselectedAfterTheMatchDelay()
    {
        var t = Deal(1, 4);
        Name(t[0], "A");
        Name(t[3], "B");
        Click(t[0]);
        Click(t[3]);
        Assert.True(Selected(t[0]) && Selected(t[3]));
        Do("wait 0.6");
        Assert.False(Selected(t[0]) || Selected(t[3]));
        Assert.Equal(4, spiel.spawnedTiles.Count);
        Click(t[0]);
        Click(t[3]);
        // A right click while a mismatch is pending must not block later picks.
        Click(t[3], "rclick");
        Do("wait 0.6");
        Click(t[0]);
        Assert.True(Selected(t[0]));
    }

    [Fact]
    public void ClearedBoardIsAWinThatIsSaved()
    {
        // The two tiles are not renamed, so this test relies on a one-by-two deal forming a pair.
        var t = Deal(1, 2);
        Click(t[0]);
        Click(t[1]);
        Do("wait 0.6");
        Assert.True(Shown("siegText"));
        Assert.False(Shown("losttext"));
        Assert.True(game.scene.applause.isPlaying);
        Assert.Contains("\"wins\": 1", File.ReadAllText(ScoresFile));
    }

    [Fact]
    public void NoFreePairLeftIsALossThatIsSaved()
    {
        // Removing the A pair leaves B and C, which are free but unlike, so no move is left.
        var t = Deal(1, 4);
        Name(t[0], "A");
        Name(t[1], "B");
        Name(t[2], "C");
        Name(t[3], "A");
        Click(t[0]);
        Click(t[3]);
        Do("wait 0.6");
        Assert.True(Shown("losttext") && Shown("sieginfo"));
        Assert.False(Shown("siegText"));
        Assert.True(game.scene.applause.isPlaying);
        Assert.Contains("\"losses\": 1", File.ReadAllText(ScoresFile));
    }

    [Fact]
    public void ShufflesMoveTheTilesAmongTheirOwnPlaces()
    {
        Do("press NewGame");
        var tiles = spiel.spawnedTiles.ToHashSet();
        // Places ignores which tile sits where, so each shuffle must keep the occupied spots while
        // moving at least one tile.
        var places = Places();
        var before = spiel.spawnedTiles.ToDictionary(t => t, t => t.transform.position.ToString());
        Do("press Shuffle");
        Assert.Equal(places, Places());
        Assert.Contains(spiel.spawnedTiles, t => before[t] != t.transform.position.ToString());
        Do("press ShuffleUntilPlayable");
        Assert.Equal(places, Places());
        Assert.True(tiles.SetEquals(spiel.spawnedTiles));
        Assert.True(spiel.CheckForFreePair());
    }

    List<string> Places() => spiel.spawnedTiles.Select(t => t.transform.position.ToString()).OrderBy(p => p).ToList();

    [Fact]
    public void TileColourIsChosenAndKeptForTheNextStart()
    {
        Do("press NewGame", "press IngameSettings", "press DarkTiles", "press BackToGame", "press HudNewGame", "wait 0.02");
        Assert.All(spiel.spawnedTiles, t => Assert.StartsWith("Dunkel", t.name));
        // A new Game in the same HOME must read the kept colour back.
        game = new Game();
        Do("press NewGame");
        Assert.All(spiel.spawnedTiles, t => Assert.StartsWith("Dunkel", t.name));
        Do("press IngameSettings", "press LightTiles", "press BackToGame", "press HudNewGame", "wait 0.02");
        Assert.All(spiel.spawnedTiles, t => Assert.StartsWith("Hell", t.name));
    }

    [Fact]
    public void ScoresAreLoadedAtStartAndReset()
    {
        File.WriteAllText(ScoresFile, "{\"wins\": 4, \"losses\": 2}");
        game = new Game();
        Assert.Equal("Siege: 4, Niederlagen: 2", spiel.scoreAnzeige.text);
        Do("press Score", "press ResetScores");
        Assert.Equal("Siege: 0, Niederlagen: 0", spiel.scoreAnzeige.text);
        Assert.Contains("\"wins\": 0", File.ReadAllText(ScoresFile));
    }

    [Fact]
    public void TestFileButtonWritesTheExampleScores()
    {
        Do("press Score", "press CreateTestFile");
        Assert.Equal("Siege: 5, Niederlagen: 3", spiel.scoreAnzeige.text);
        Assert.Contains("\"losses\": 3", File.ReadAllText(ScoresFile));
    }

    [Fact]
    public void CorruptScoresFileIsReplacedByZeros()
    {
        // The JSON is cut off, so the game falls back to zeros and rewrites the file.
        File.WriteAllText(ScoresFile, "{\"wins\": 4,");
        game = new Game();
        Assert.Equal("Siege: 0, Niederlagen: 0", spiel.scoreAnzeige.text);
        Assert.Contains("\"wins\": 0", File.ReadAllText(ScoresFile));
    }

    [Fact]
    public void QuitButtonEndsTheProgram()
    {
        // Run returns false once Quit ends the program.
        Assert.False(game.Run("press Quit"));
    }
}
