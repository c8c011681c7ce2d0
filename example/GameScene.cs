/*
 * The scene that the scripts expect, as a scene file would hold it: the objects, their settings
 * and the links between them. Tiles are blank placeholders and the music clips are silent.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

/// <summary>
/// Built entirely in the constructor, which keeps the references Game reads (camera, lights,
/// tracks, canvases, controls) and wires every button to the script method it calls.
/// </summary>
public class GameScene
{
    public Camera camera;
    public Mahjongspiel spiel;
    public MahjongController controller;
    public Transform board;
    public Light sun, candle;
    public AudioSource[] tracks;
    public AudioSource applause;
    /// <summary>
    /// Root objects of the screens, in creation order, which is the order look prints them in.
    /// </summary>
    public List<GameObject> canvases = new List<GameObject>();
    /// <summary>
    /// Each control's object by name, the key Game's commands use; a repeated name replaces the
    /// earlier entry.
    /// </summary>
    public Dictionary<string, GameObject> controls = new Dictionary<string, GameObject>();

    public GameScene()
    {
        camera = Make("Main Camera").AddComponent<Camera>();
        // The stub camera casts rays along -z from its own position, so at z 10 it looks down on
        // the board.
        camera.transform.position = new Vector3(0f, 0f, 10f);
        Make("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        sun = Make("Directional Light").AddComponent<Light>();
        candle = Make("Candle").AddComponent<Light>();
        candle.intensity = 2f;
        candle.gameObject.AddComponent<CandleFlickerSimple>();

        var tilt = Make("Board").AddComponent<BoardTiltController>();
        board = tilt.transform;
        // Half of the z scale, 0.1, is the board's top face that Game.Look counts layers from.
        board.localScale = new Vector3(9f, 9f, 0.2f);
        var scripts = Make("Scripts");
        spiel = scripts.AddComponent<Mahjongspiel>();
        spiel.boardTransform = board;
        spiel.tileRoot = Make("Tiles").transform;
        var prefabs = Make("Prefabs");
        // The templates sit under an inactive root, so the stub's Live skips them: no raycast hits
        // them and no script on them runs. Instantiate copies a tile's own active flag, not its
        // parent's, so clones under Tiles are live.
        prefabs.SetActive(false);
        spiel.tilePrefabs = Prefabs("Hell", prefabs.transform);
        spiel.dunkleTilePrefabs = Prefabs("Dunkel", prefabs.transform);
        spiel.layers = new List<LayerLayout> { new LayerLayout { rows = 8, cols = 8 }, new LayerLayout { rows = 5, cols = 5 } };
        controller = scripts.AddComponent<MahjongController>();
        controller.board = spiel;
        applause = Track("Applause", 2f);
        spiel.applausSource = applause;

        var menu = scripts.AddComponent<Menu>();
        var options = scripts.AddComponent<optionsmenu>();
        var music = scripts.AddComponent<MusicManager>();
        var language = scripts.AddComponent<LanguageSwitcher>();
        LocalizationSettings.AvailableLocales.Locales.Add(new Locale { code = "de" });
        LocalizationSettings.AvailableLocales.Locales.Add(new Locale { code = "en" });
        // German is selected at start, matching the German texts given to the labels below.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("de");

        var m = Canvas("MenuCanvas");
        menu.menuCanvas = m;
        menu.mahjongspiel = spiel;
        // No listener is added here; Menu receives the button as its newGameButton field.
        menu.newGameButton = Button("NewGame", m, null);
        menu.newGameText = Text("NewGameText", m, "Neues Spiel");
        Button("Resume", m, menu.CloseMenu);
        Button("Settings", m, menu.OpenSettings);
        Button("Credits", m, menu.OpenCredits);
        Button("Score", m, menu.OpenScore);
        Button("Help", m, menu.OpenHelp);
        Button("Quit", m, spiel.Spielbeenden);

        var hud = Canvas("HudCanvas");
        menu.hudCanvas = hud;
        spiel.newGameButton = Button("HudNewGame", hud, spiel.NewGameButtonClicked);
        Button("Shuffle", hud, spiel.ShuffleRemaining);
        Button("ShuffleUntilPlayable", hud, () => spiel.ShuffleUntilPlayable());
        Button("TiltLeft", hud, tilt.TiltLeft);
        Button("TiltRight", hud, tilt.TiltRight);
        Button("ResetTilt", hud, tilt.ResetTilt);
        Button("OpenMenu", hud, menu.OpenMenu);
        Button("IngameSettings", hud, options.OpenSettingsingame);
        spiel.siegText = Text("siegText", hud, "Gewonnen!");
        spiel.sieginfo = Text("sieginfo", hud, "Keine freien Paare mehr");
        spiel.losttext = Text("losttext", hud, "Verloren");
        // Hidden at start; look lists only active children, so it leaves them out while they stay
        // hidden.
        foreach (var label in new[] { spiel.siegText, spiel.sieginfo, spiel.losttext }) label.gameObject.SetActive(false);

        var ingame = Canvas("IngameSettingsCanvas");
        options.settingsCanvas = ingame;
        Button("LightTiles", ingame, spiel.WaehleHelleSteine);
        Button("DarkTiles", ingame, spiel.WaehleDunkleSteine);
        Button("BackToGame", ingame, options.BackTogame);

        var settings = Canvas("SettingsCanvas");
        menu.settingsCanvas = settings;
        // Three silent four-second tracks: at 0.02 s a step, each reaches its end after 200 steps,
        // and the stub AudioSource then stops and rewinds it.
        tracks = new[] { Track("Track1", 4f), Track("Track2", 4f), Track("Track3", 4f) };
        music.tracks = tracks;
        // Registered by name like the buttons, so slide Volume and slide Brightness find their
        // sliders.
        music.volumeSlider = Control<Slider>("Volume", settings);
        Button("Play", settings, music.Play);
        Button("Pause", settings, music.Pause);
        Button("NextTrack", settings, music.Next);
        Button("Mute", settings, music.MuteToggle);
        var brightness = scripts.AddComponent<LightIntensityController>();
        brightness.intensitySlider = Control<Slider>("Brightness", settings);
        brightness.directionalLight = sun;
        scripts.AddComponent<ResolutionSettings>().resolutionDropdown = Control<Dropdown>("Resolution", settings);
        Button("German", settings, () => language.SetLanguage("de"));
        Button("English", settings, () => language.SetLanguage("en"));
        Button("SettingsBack", settings, menu.BackToMainMenu);

        var credits = Canvas("CreditsCanvas");
        menu.creditCanvas = credits;
        var instagram = scripts.AddComponent<OpenInstagram>();
        // Set writes the private field by reflection; a name the class doesn't declare makes
        // GetField return null and the call throw.
        Set(instagram, "instagramUrl", "https://example.org/social-page");
        Button("Instagram", credits, instagram.OpenInstagramChannel);
        var sample = scripts.AddComponent<DropdownSample>();
        Set(sample, "text", Text("SampleText", credits, ""));
        // One dropdown starts at index 0, the other at -1, matching the two field names.
        Set(sample, "dropdownWithoutPlaceholder", SampleDropdown("SampleDropdown", credits, 0));
        Set(sample, "dropdownWithPlaceholder", SampleDropdown("SamplePlaceholderDropdown", credits, -1));
        Button("SampleButton", credits, sample.OnButtonClick);
        Button("CreditsBack", credits, menu.BackToMainMenu);

        var score = Canvas("ScoreCanvas");
        menu.scoreCanvas = score;
        spiel.scoreAnzeige = Text("ScoreLabel", score, "");
        var localized = spiel.scoreAnzeige.gameObject.AddComponent<LocalizeStringEvent>();
        // Keyed by the locale codes registered above, one pattern per language.
        localized.StringReference.entries["de"] = "Siege: {wins}, Niederlagen: {losses}";
        localized.StringReference.entries["en"] = "Wins: {wins}, losses: {losses}";
        // Each string the event reports is copied into the score label.
        localized.OnUpdateString.AddListener(text => spiel.scoreAnzeige.text = text);
        Button("ResetScores", score, spiel.ResetScores);
        Button("CreateTestFile", score, spiel.CreateSaveFileManually);
        Button("ScoreBack", score, menu.BackToMainMenu);

        var help = Canvas("HelpCanvas");
        menu.HelpCanvas = help;
        var pages = scripts.AddComponent<CanvasSwitcher>();
        pages.hudCanvas = hud;
        // The help pages are text objects; CanvasSwitcher receives their GameObjects in order,
        // page 1 first.
        pages.canvases = new[] { Text("HelpPage1", help, "Zwei freie gleiche Steine anklicken.").gameObject,
            Text("HelpPage2", help, "Rechtsklick nimmt die Auswahl zurück.").gameObject,
            Text("HelpPage3", help, "Ein leeres Brett gewinnt.").gameObject };
        Button("NextPage", help, pages.NextCanvas);
        Button("PreviousPage", help, pages.PreviousCanvas);
        Button("HelpBack", help, menu.BackToMainMenu);
        // Only MenuCanvas and HudCanvas stay active at start; the other five screens begin hidden.
        foreach (var canvas in new[] { ingame, settings, credits, score, help }) canvas.SetActive(false);
    }

    static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // A null parent makes a root object.
        go.transform.parent = parent;
        return go;
    }

    // Blank placeholder tiles: the box collider on a child, as the controller climbs one level from
    // the hit collider to the tile, and an inactive child "Highlight".
    static List<GameObject> Prefabs(string set, Transform parent)
    {
        var list = new List<GameObject>();
        // Eight prefabs per set, named after the set plus 1 to 8, e.g. Hell1 to Hell8.
        for (int i = 1; i <= 8; i++)
        {
            var tile = Make(set + i, parent);
            // The stub Collider's bounds are this size centred on the Body's position, ignoring
            // scale, and are what a click ray is tested against.
            Make("Body", tile.transform).AddComponent<BoxCollider>().size = new Vector3(0.95f, 0.95f, 0.4f);
            Make("Highlight", tile.transform).SetActive(false);
            list.Add(tile);
        }
        return list;
    }

    static AudioSource Track(string name, float seconds)
    {
        var source = Make(name).AddComponent<AudioSource>();
        // Only the length matters to the stub AudioSource, which counts time up to it.
        source.clip = new AudioClip { name = "Silence", length = seconds };
        return source;
    }

    GameObject Canvas(string name)
    {
        var canvas = Make(name);
        // A plain GameObject stands for the canvas; registering it here is what lets look show it.
        canvases.Add(canvas);
        return canvas;
    }

    T Control<T>(string name, GameObject parent) where T : Component, new()
    {
        var go = Make(name, parent.transform);
        // Registered before the component is added, under the name the commands use.
        controls[name] = go;
        return go.AddComponent<T>();
    }

    Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var button = Control<Button>(name, parent);
        // A null action adds no listener, leaving the button inert unless a script wires it.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    TextMeshProUGUI Text(string name, GameObject parent, string text)
    {
        var label = Control<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    TMP_Dropdown SampleDropdown(string name, GameObject parent, int value)
    {
        var dropdown = Control<TMP_Dropdown>(name, parent);
        dropdown.AddOptions(new List<string> { "Option A", "Option B", "Option C" });
        // Set after AddOptions, so the index refers to these three entries.
        dropdown.value = value;
        return dropdown;
    }

    // A private serialized field, as the scene file sets it.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
