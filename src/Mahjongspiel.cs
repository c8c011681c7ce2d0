/*
 * Builds and runs the solitaire board. It lays out a grid for each LayerLayout, fills it with
 * randomly drawn prefab pairs, reshuffles, decides win or loss, and keeps a win/loss tally in a
 * JSON file. A new-game click sets a flag that Update turns into a coroutine. After one frame that
 * coroutine calls neuespielstarten, which destroys old tiles, rebuilds through LoesbaresBrett and
 * hands this board to the MahjongController. Free-tile tests are delegated to that controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;


public class Mahjongspiel : MonoBehaviour
{
    /// <summary>
    /// The light and dark prefab sets. aktiveTilePrefabs points at one of them and is the list
    /// pairs are drawn from.
    /// </summary>
    public List<GameObject> tilePrefabs;
    public List<GameObject> dunkleTilePrefabs;
    private List<GameObject> aktiveTilePrefabs;
    public Transform boardTransform;
    /// <summary>
    /// Parent of every spawned tile; the shuffle methods read target positions from its children.
    /// </summary>
    public Transform tileRoot;

    // Steingröße (in Metern)
    public float tileWidth = 1f;
    public float tileHeight = 1f;

    // Layerabstände
    public float baseZOffset = 0.3f;
    public float layerHeight = 0.5f;

    // Medals

    public TMPro.TextMeshProUGUI siegText;
    public TMPro.TextMeshProUGUI sieginfo;
    public TMPro.TextMeshProUGUI losttext;
    public AudioSource applausSource;

    /// <summary>
    /// The tallies mirror the save file. spielBeendet keeps one game from being counted twice.
    /// </summary>
    private int wins = 0;
    private int losses = 0;
    private bool spielBeendet = false;

    public TMPro.TextMeshProUGUI scoreAnzeige;
    private string templateText;

    public UnityEngine.UI.Button newGameButton;
    /// <summary>
    /// Set by the button and consumed in Update, so the game starts outside the click callback.
    /// </summary>
    private bool startGameTriggered;

    /// <summary>
    /// One entry per layer, ordered from bottom to top.
    /// </summary>
    public List<LayerLayout> layers = new List<LayerLayout>();

    // Hier werden alle gespawnten Steine gespeichert
    public List<GameObject> spawnedTiles = new List<GameObject>();


    public void NewGameButtonClicked()
    {
        startGameTriggered = true;
    }

    private void Update()
    {
        if (startGameTriggered)
        {
            startGameTriggered = false;
            StartCoroutine(StartNewGameNextFrame());
        }
    }

    /// <summary>
    /// Drops the UI selection so the clicked button is no longer selected, then waits a frame
    /// before rebuilding.
    /// </summary>
    private IEnumerator StartNewGameNextFrame()
    {
        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(null);

        yield return null;
        neuespielstarten();
    }

    /// <summary>
    /// The saved value 0 selects the light prefabs, and any other value selects the dark ones.
    /// </summary>
    private void Start()
    {
        // Steinfarben aus PlayerPrefs (0 = hell, 1 = dunkel)
        if (PlayerPrefs.GetInt("steinfarbe", 0) == 0)
        {
            aktiveTilePrefabs = tilePrefabs;
        }
        else
        {
            aktiveTilePrefabs = dunkleTilePrefabs;
        }
        LoadScoresFromFile();

        // Template-Text einmalig merken
        templateText = scoreAnzeige.text;
        UpdateScoreAnzeige();

    }
    // Spielziel
    public void SiegAnzeigen(bool autoEnde = false)
    {
        // Only the first call per game counts; neuespielstarten clears the flag again.
        if (spielBeendet) return;
        spielBeendet = true;

        // KEINE Aktionen an Timer hier!

        // SiegText, InfoText und LostText immer ausblenden
        if (siegText != null) siegText.gameObject.SetActive(false);
        if (sieginfo != null) sieginfo.gameObject.SetActive(false);
        if (losttext != null) losttext.gameObject.SetActive(false);

        // Score und Anzeige
        if (!autoEnde)
        {
            // A win shows siegText. A loss (autoEnde true) shows sieginfo and losttext instead.
            // Either result is saved right away.
            wins++;
            SaveScoresToFile();
            if (siegText != null) siegText.gameObject.SetActive(true);
        }
        else
        {
            losses++;
            SaveScoresToFile();
            if (sieginfo != null) sieginfo.gameObject.SetActive(true);
            if (losttext != null) losttext.gameObject.SetActive(true);
        }
        UpdateScoreAnzeige();

        if (applausSource != null)
            applausSource.Play();
    }

    /// <summary>
    /// The choice applies to the next board built; tiles already on the board keep their prefab.
    /// </summary>
    public void WaehleHelleSteine()
    {
        aktiveTilePrefabs = tilePrefabs;
        PlayerPrefs.SetInt("steinfarbe", 0);
        PlayerPrefs.Save();
    }

    public void WaehleDunkleSteine()
    {
        aktiveTilePrefabs = dunkleTilePrefabs;
        PlayerPrefs.SetInt("steinfarbe", 1);
        PlayerPrefs.Save();
    }

    public void neuespielstarten()
    {
        spielBeendet = false;
        if (siegText != null)
            siegText.gameObject.SetActive(false);
        if (sieginfo != null)
            sieginfo.gameObject.SetActive(false);
        if (losttext != null)
            losttext.gameObject.SetActive(false);
        // Vorher Steine löschen
        if (tileRoot != null)
        {
            foreach (Transform child in tileRoot)
            {
                // Destroy takes effect at the end of the frame. The old tiles remain as children
                // while LoesbaresBrett runs, but they are no longer in spawnedTiles.
                Destroy(child.gameObject);
            }
        }

        spawnedTiles.Clear();
        LoesbaresBrett();
        //Controller weddr Board zuweisen

        MahjongController controller = FindObjectOfType<MahjongController>();
        // Until this assignment the controller may have no board, and its IsTileFree then reports
        // every tile free during LoesbaresBrett.
        if (controller != null)
        {
            controller.board = this;
        }
    }

    public void Spielbeenden()
    {
        Application.Quit();
    }


    // Board gleich voll auffüllen.
    public void LoesbaresBrett()
    {
        // With no light prefabs the board stays empty.
        if (tilePrefabs.Count == 0) return;

        // Two 8x8 layers give 128 tiles and 64 pairs. With an odd total, one position stays empty.
        int totalTiles = 0;
        foreach (var layer in layers)
            totalTiles += layer.rows * layer.cols;

        // Up to 50 layouts are tried; the last one stays even if IstLoesbar rejects it.
        int maxLayoutVersuche = 50;
        int versuch = 0;

        while (versuch < maxLayoutVersuche)
        {
            versuch++;

            var positions = positiongenerieren();

            spawnedTiles.Clear();
            // Each attempt destroys the previous attempt's tiles. Only spawnedTiles is consulted
            // by the free test, so the deferred destruction does not affect it.
            foreach (Transform child in tileRoot)
                Destroy(child.gameObject);

            var paare = paaregenerieren(totalTiles);
            // The positions are shuffled, so consecutive pairs land on random grid cells.
            mischpositionen(positions);

            int index = 0;
            foreach (var paar in paare)
            {
                // Guards against more pairs than positions.
                if (index + 1 >= positions.Count)
                    break;

                Vector3 pos1 = positions[index];
                Vector3 pos2 = positions[index + 1];

                GameObject go1 = Instantiate(paar.Item1, pos1, Quaternion.identity, tileRoot);
                GameObject go2 = Instantiate(paar.Item2, pos2, Quaternion.identity, tileRoot);

                // tileID takes the prefab name only when the prefab has no TileInfo, so both tiles
                // of a pair share an id.
                if (go1.GetComponent<TileInfo>() == null)
                    go1.AddComponent<TileInfo>().tileID = paar.Item1.name;
                if (go2.GetComponent<TileInfo>() == null)
                    go2.AddComponent<TileInfo>().tileID = paar.Item2.name;

                spawnedTiles.Add(go1);
                spawnedTiles.Add(go2);

                index += 2;
            }

            if (IstLoesbar()) break;
        }
    }

    /// <summary>
    /// Counts free tiles per tileID and accepts the layout as soon as any id has two free tiles,
    /// meaning at least one move is available at the start.
    /// </summary>
    private bool IstLoesbar()
    {
        var freieSteinePaare = new Dictionary<string, int>();

        foreach (var tile in spawnedTiles)
        {
            if (IsTileFree(tile))
            {
                var info = tile.GetComponent<TileInfo>();
                if (info != null)
                {
                    if (!freieSteinePaare.ContainsKey(info.tileID))
                        freieSteinePaare[info.tileID] = 0;
                    freieSteinePaare[info.tileID]++;
                }
            }
        }

        foreach (var count in freieSteinePaare.Values)
        {
            if (count >= 2)
                return true;
        }

        return false;
    }
    /// <summary>
    /// Prefabs are drawn with replacement, so one kind can fill several pairs.
    /// </summary>
    private List<(GameObject, GameObject)> paaregenerieren(int totalTiles)
    {
        int paare = totalTiles / 2;
        var paarListe = new List<(GameObject, GameObject)>();

        for (int i = 0; i < paare; i++)
        {
            var prefab = aktiveTilePrefabs[Random.Range(0, aktiveTilePrefabs.Count)];
            paarListe.Add((prefab, prefab));
        }

        return paarListe;
    }
    /// <summary>
    /// Positions are centred on boardTransform. With 8 columns of width 1, extentX is 7 and x runs
    /// from -3.5 to 3.5. A board z-scale of 0.2 puts layer 0 at 0.1 + 0.3 = 0.4 and layer 1 at 0.9.
    /// The offsets are added in world space, so the board's rotation is ignored.
    /// </summary>
    private List<Vector3> positiongenerieren()
    {
        var result = new List<Vector3>();
        Vector3 basePos = boardTransform.position;

        float zStart = (boardTransform.localScale.z * 0.5f) + baseZOffset;

        for (int z = 0; z < layers.Count; z++)
        {
            var rows = layers[z].rows;
            var cols = layers[z].cols;

            float extentX = (cols - 1) * tileWidth;
            float extentY = (rows - 1) * tileHeight;
            float currentZ = zStart + (z * layerHeight);

            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < cols; x++)
                {
                    Vector3 localOffset = new Vector3(
                        x * tileWidth - extentX * 0.5f,
                        y * tileHeight - extentY * 0.5f,
                        currentZ
                    );
                    result.Add(basePos + localOffset);
                }
            }
        }

        return result;
    }
    /// <summary>
    /// A Fisher–Yates shuffle. The integer Random.Range excludes its maximum, so i + 1 lets j equal
    /// i.
    /// </summary>
    private void mischpositionen(List<Vector3> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }



    /// <summary>
    /// The existing positions, taken from tileRoot's children in hierarchy order, are dealt to the
    /// shuffled tiles. Tiles swap places, but the set of occupied cells stays the same.
    /// </summary>
    public void ShuffleRemaining()
    {

        if (spawnedTiles.Count == 0) return;

        List<Vector3> positions = new List<Vector3>();
        foreach (Transform pos in tileRoot)
        {
            positions.Add(pos.position);
        }

        Shuffle(spawnedTiles);

        for (int i = 0; i < spawnedTiles.Count && i < positions.Count; i++)
        {
            spawnedTiles[i].transform.position = positions[i];
        }
    }

    /// <summary>
    /// Reshuffles up to maxAttempts times until CheckForFreePair finds a move.
    /// </summary>
    public void ShuffleUntilPlayable(int maxAttempts = 10)
    {
        if (spawnedTiles.Count == 0) return;

        List<Vector3> positions = new List<Vector3>();
        foreach (Transform pos in tileRoot)
        {
            positions.Add(pos.position);
        }

        int attempts = 0;

        while (attempts < maxAttempts)
        {
            attempts++;

            // Zufällig mischen
            Shuffle(spawnedTiles);

            // Steine neu anordnen
            for (int i = 0; i < spawnedTiles.Count && i < positions.Count; i++)
            {
                spawnedTiles[i].transform.position = positions[i];
            }

            // Prüfen ob gültiges Paar vorhanden
            if (CheckForFreePair())
            {
                // Gültige Konstellation gefunden → fertig
                return;
            }
        }
        // Wenn maxAttempts erreicht sind, wird das letzte Ergebnis akzeptiert
    }

    /// <summary>
    /// The same shuffle as mischpositionen, applied to the tile list.
    /// </summary>
    private void Shuffle(List<GameObject> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            GameObject temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// Each IsTileFree call scans every tile, so this search grows roughly with the cube of the
    /// tile count.
    /// </summary>
    public bool CheckForFreePair()
    {
        for (int i = 0; i < spawnedTiles.Count; i++)
        {
            GameObject tileA = spawnedTiles[i];
            TileInfo infoA = tileA.GetComponent<TileInfo>();
            if (infoA == null) continue;

            if (!IsTileFree(tileA)) continue;

            for (int j = i + 1; j < spawnedTiles.Count; j++)
            {
                GameObject tileB = spawnedTiles[j];
                TileInfo infoB = tileB.GetComponent<TileInfo>();
                if (infoB == null) continue;

                if (!IsTileFree(tileB)) continue;

                if (infoA.tileID == infoB.tileID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsTileFree(GameObject tile)
    {
        // Looks up the controller on every call. Without a controller every tile counts as
        // blocked.
        MahjongController controller = FindObjectOfType<MahjongController>();
        return controller != null && controller.IsTileFree(tile);
    }

    public void PruefeSpielstatus()
    {
        if (spielBeendet)
            return;

        // Checking for a solved board first makes clearing the last pair a win rather than a loss.
        if (IstSpielGeloest())
        {
            SiegAnzeigen(false);
        }
        else if (!CheckForFreePair())
        {
            SiegAnzeigen(true);
        }
    }

    public bool IstSpielGeloest()
    {
        // Solved means an empty list; MahjongController removes matched tiles from it.
        return spawnedTiles.Count == 0;
    }

    private void UpdateScoreAnzeige()
    {
        if (scoreAnzeige != null)
        {
            var lse = scoreAnzeige.GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
            if (lse != null)
            {
                // The anonymous object lets the localized string refer to wins and losses by name.
                // Without a LocalizeStringEvent, nothing is shown.
                lse.StringReference.Arguments = new object[] { new { wins, losses } };
                lse.RefreshString();
            }
        }
    }

    public void ResetScores()
    {
        wins = 0;
        losses = 0;
        SaveScoresToFile();
        UpdateScoreAnzeige();
    }

    private string GetSaveFilePath()
    {
        // The path starts at the parent of the Documents folder and continues into a fixed
        // subfolder of Saved Games. GetFullPath resolves the "..".
        string savePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),"..","Saved Games","symetix","mahjongsolitair" );

        savePath = Path.GetFullPath(savePath);

        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
            Debug.Log("Ordner erstellt: " + savePath);
        }

        return Path.Combine(savePath, "scores.json");
        

    }


    [System.Serializable]
    public class ScoreData
    {
        public int wins;
        public int losses;
        /// <summary>
        /// Written as local-time text and not read back when loading.
        /// </summary>
        public string lastUpdated;
    }

    public void SaveScoresToFile()
    {
        try
        {
            string filePath = GetSaveFilePath();


            ScoreData data = new ScoreData
            {
                wins = this.wins,
                losses = this.losses,
                lastUpdated = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };

            string json = JsonUtility.ToJson(data, true);
            File.WriteAllText(filePath, json);

            Debug.Log("Spielstand gespeichert: " + filePath);
        }
        catch (System.Exception e)
        {
            // On failure, only a log entry is written; the counts in memory stay as they are.
            Debug.LogError("Fehler beim Speichern: " + e.Message);
        }
    }

    public void LoadScoresFromFile()
    {
        try
        {
            string filePath = GetSaveFilePath();

            // A missing file resets both counts to zero and writes a fresh file.
            if (!File.Exists(filePath))
            {
                Debug.Log("Kein Spielstand gefunden, erstelle neue Datei mit Standardwerten.");
                wins = 0;
                losses = 0;
                SaveScoresToFile(); // erstelle neue Datei mit Defaultwerten
                UpdateScoreAnzeige();
                return;
            }

            string json = File.ReadAllText(filePath);
            // Malformed JSON throws and reaches the catch block, which also zeroes the counts and
            // overwrites the file.
            ScoreData data = JsonUtility.FromJson<ScoreData>(json);

            wins = data.wins;
            losses = data.losses;

            Debug.Log($"Spielstand geladen: Siege={wins}, Niederlagen={losses}");
            UpdateScoreAnzeige();
        }
        catch (System.Exception e)
        {
            Debug.LogError("Fehler beim Laden: " + e.Message);
            wins = 0;
            losses = 0;

            SaveScoresToFile();
            UpdateScoreAnzeige();
        }
    }

    //Nur zum testen - erstellt eine Datei
    public void CreateSaveFileManually()
    {
        // Overwrites the saved tally with 5 wins and 3 losses.
        wins = 5;     // Beispielwerte für den Test
        losses = 3;

        SaveScoresToFile();

        Debug.Log($"Test-Datei erstellt mit: Siege={wins}, Niederlagen={losses}");
        UpdateScoreAnzeige();
    }
}

[System.Serializable]
public class LayerLayout
{
    /// <summary>
    /// The default of 8 by 8 gives 64 tiles per layer.
    /// </summary>
    public int rows = 8;
    public int cols = 8;
}
