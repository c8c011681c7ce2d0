/*
 * Drives the menu pages, help pages, music, volume, screen resolution, light, board tilt, language
 * and credit controls through press, pick, slide and wait commands. It then checks controls, audio
 * sources, lights, the board transform and the screen size. Some tests build a new Game in the
 * same HOME to check what is kept between starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Player
{
    [Fact]
    public void MenuOpensEachPageAndBackReturns()
    {
        Assert.Equal("", Text("NewGameText"));
        // Each entry holds the button that opens a page, a control found only on that page, and
        // its back button.
        foreach (var (open, inside, back) in new[] { ("Credits", "Instagram", "CreditsBack"), ("Score", "ResetScores", "ScoreBack"),
            ("Help", "NextPage", "HelpBack"), ("Settings", "Mute", "SettingsBack") })
        {
            Do("press " + open);
            Assert.True(Shown(inside));
            Assert.False(Shown("NewGame"));
            Do("press " + back);
            Assert.False(Shown(inside));
            Assert.True(Shown("NewGame"));
        }
    }

    [Fact]
    public void OpenMenuAndResumeSwitchBetweenMenuAndHud()
    {
        Do("press NewGame", "press OpenMenu");
        Assert.True(Shown("NewGame"));
        Assert.False(Shown("HudNewGame"));
        Do("press Resume");
        Assert.False(Shown("NewGame"));
        Assert.True(Shown("HudNewGame"));
    }

    [Fact]
    public void InGameSettingsOpenAndClose()
    {
        Do("press NewGame", "press IngameSettings");
        Assert.True(Shown("BackToGame"));
        Do("press BackToGame");
        Assert.False(Shown("BackToGame"));
    }

    [Fact]
    public void HelpPagesWrapAtBothEnds()
    {
        Do("press Help");
        Assert.True(Shown("HelpPage1") && !Shown("HelpPage2"));
        // From page 1, Previous wraps to page 3, and two Next presses then go to page 1 and then
        // page 2.
        Do("press PreviousPage");
        Assert.True(Shown("HelpPage3") && !Shown("HelpPage1"));
        Do("press NextPage", "press NextPage");
        Assert.True(Shown("HelpPage2") && !Shown("HelpPage1") && !Shown("HelpPage3"));
    }

    [Fact]
    public void PlaylistPlaysEachTrackInTurnAndWraps()
    {
        var tracks = game.scene.tracks;
        Assert.True(tracks[0].isPlaying);
        // The first track gives way within 4.1 s. At 12.1 s, playback has wrapped back to track 0
        // instead of staying on track 2.
        Do("wait 4.1");
        Assert.True(tracks[1].isPlaying && !tracks[0].isPlaying);
        Do("wait 8");
        Assert.True(tracks[0].isPlaying && !tracks[2].isPlaying);
    }

    [Fact]
    public void PauseHoldsTheTrackPlayResumesAndNextSkips()
    {
        var tracks = game.scene.tracks;
        // Pausing after 1 s holds the position: after 5 paused seconds and 2 more played ones,
        // track 0 is still playing, only 3 s in.
        Do("press Settings", "wait 1", "press Pause", "wait 5");
        Assert.DoesNotContain(tracks, t => t.isPlaying);
        Do("press Play", "wait 2");
        Assert.True(tracks[0].isPlaying);
        Do("press NextTrack");
        Assert.True(tracks[1].isPlaying && !tracks[0].isPlaying);
    }

    [Fact]
    public void VolumeSetsEveryTrackAndMuteHoldsItAtZeroUntilUnmuted()
    {
        var tracks = game.scene.tracks;
        Do("press Settings", "slide Volume 0.4");
        Assert.All(tracks, t => Assert.Equal(0.4f, t.volume));
        // Mute keeps every track at 0 even when the slider moves, and unmuting applies the latest
        // slider value, 0.7.
        Do("press Mute", "slide Volume 0.7");
        Assert.All(tracks, t => Assert.Equal(0f, t.volume));
        Do("press Mute");
        Assert.All(tracks, t => Assert.Equal(0.7f, t.volume));
    }

    Dropdown Resolutions => game.scene.controls["Resolution"].GetComponent<Dropdown>();

    [Fact]
    public void ChosenResolutionResizesTheScreenAndIsKept()
    {
        Assert.Equal(5, Resolutions.options.Count);
        Assert.Equal("1920 x 1080", Resolutions.captionText);
        Do("press Settings", "pick Resolution 1");
        Assert.Equal((1024, 768), (Screen.width, Screen.height));
        Do("quit");
        // The screen is changed before the restart, so the 1024 x 768 that follows must come from
        // the saved index.
        Screen.SetResolution(640, 480, true);
        game = new Game();
        Assert.Equal("1024 x 768", Resolutions.captionText);
        Assert.Equal((1024, 768), (Screen.width, Screen.height));
    }

    [Fact]
    public void SavedResolutionOutOfRangeFallsBackToTheMonitorsElseTheFirst()
    {
        // Index 9 is past the five options, so the game takes the option that matches the monitor,
        // 1920 x 1080 at index 4. A 2560 x 1440 monitor matches no option, so index 0, 800 x 600,
        // is used.
        PlayerPrefs.SetInt("resolutionIndex", 9);
        PlayerPrefs.Save();
        game = new Game();
        Assert.Equal(4, Resolutions.value);
        Screen.currentResolution = new Resolution { width = 2560, height = 1440 };
        game = new Game();
        // The monitor is put back right after the start, so later tests see the default; the game
        // has already read the 2560 x 1440 value.
        Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
        Assert.Equal(0, Resolutions.value);
        Assert.Equal((800, 600), (Screen.width, Screen.height));
    }

    [Fact]
    public void BrightnessSliderTakesTheRangeAndSetsTheLight()
    {
        var slider = game.scene.controls["Brightness"].GetComponent<Slider>();
        Assert.Equal((0.5f, 3f, 1f), (slider.minValue, slider.maxValue, slider.value));
        Do("press Settings", "slide Brightness 2.5");
        Assert.Equal(2.5f, game.scene.sun.intensity);
        // The slider clamps 9 to its maximum of 3, and the light follows the clamped value.
        Do("slide Brightness 9");
        Assert.Equal(3f, game.scene.sun.intensity);
    }

    [Fact]
    public void CandleFlickersWithinItsStrength()
    {
        var seen = new List<float>();
        for (int i = 0; i < 50; i++)
        {
            Do("wait 0.1");
            seen.Add(game.scene.candle.intensity);
        }
        Assert.All(seen, v => Assert.InRange(v, 1.4f, 2.6f));
        // Each sample must stay in range, and the spread check fails a light that does not change.
        Assert.True(seen.Max() - seen.Min() > 0.1f);
    }

    [Fact]
    public void BoardTiltsLeftRightAndBack()
    {
        Do("press NewGame", "press TiltLeft", "wait 3");
        // Euler angles come back between 0 and 360, so a turn of -20 degrees reads 340. Waiting 3
        // s is taken as enough time for each tilt to finish.
        Assert.Equal(340f, game.scene.board.localEulerAngles.y, 1);
        Do("press TiltRight", "wait 3");
        Assert.Equal(25f, game.scene.board.localEulerAngles.y, 1);
        Do("press ResetTilt", "wait 3");
        Assert.Equal(0f, game.scene.board.localEulerAngles.y, 1);
    }

    [Fact]
    public void LanguageSwitchesTheLocaleAndTheScoreLabel()
    {
        Do("press Settings", "press English", "press SettingsBack", "press Score");
        Assert.Equal("en", LocalizationSettings.SelectedLocale.code);
        Assert.Equal("Wins: 0, losses: 0", spiel.scoreAnzeige.text);
        Do("press ScoreBack", "press Settings", "press German");
        Assert.Equal("Siege: 0, Niederlagen: 0", spiel.scoreAnzeige.text);
        Object.FindObjectOfType<LanguageSwitcher>().SetLanguage("fr");
        // A code with no configured locale leaves no locale selected.
        Assert.Null(LocalizationSettings.SelectedLocale);
    }

    [Fact]
    public void SocialPageButtonOpensTheConfiguredAddress()
    {
        Do("press Credits", "press Instagram");
        // Console output goes to Player's log, where the host notes the address it would open.
        Assert.Contains("would open https://example.org/social-page", log.ToString());
    }

    [Fact]
    public void DropdownSampleWritesBothChoicesOrTheError()
    {
        Do("press Credits", "press SampleButton");
        Assert.Equal("Error: Please make a selection", Text("SampleText"));
        Do("pick SamplePlaceholderDropdown 2", "pick SampleDropdown 1", "press SampleButton");
        // The text lists SampleDropdown's value before the placeholder dropdown's value.
        Assert.Equal("Selected values:\n1 - 2", Text("SampleText"));
    }
}
