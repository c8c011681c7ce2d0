/*
 * Holds a tile's pairing ID, shared by both tiles of a pair, and a renderer that Reset fills in
 * when the component is added in the editor.
 */
using UnityEngine;

public class TileInfo : MonoBehaviour
{
    [Header("Eindeutige Tile-ID (muss bei Paaren identisch sein)")]
    public string tileID;

    [Header("Optional: Renderer fürs spätere Highlighting")]
    public Renderer tileRenderer;

    private void Reset()
    {
        // Optional: Automatisch Renderer holen, wenn im Prefab
        tileRenderer = GetComponentInChildren<Renderer>();
    }
}
