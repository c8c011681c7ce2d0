/*
 * Handles mouse picking and pair matching for a Mahjongspiel board, and supplies the free-tile
 * test the board also uses. A left click raycasts into the scene and moves up to the hit object's
 * parent. Only free, unmatched tiles are passed to SelectTile, and a right click undoes the newest
 * pick. Two picks with equal object names are removed after matchDelay. Two picks that differ are
 * unhighlighted after the same delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MahjongController : MonoBehaviour
{

    /// <summary>
    /// The current picks; secondSelected is only set while firstSelected is set.
    /// </summary>
    private GameObject firstSelected;
    private GameObject secondSelected;
    /// <summary>
    /// Tiles already removed as pairs. Clicks on them are ignored, and IsTileFree skips them.
    /// </summary>
    private List<GameObject> matchedTiles = new List<GameObject>();

    public float matchDelay = 0.5f; // kurze Pause, bevor Steine verschwinden
    public Mahjongspiel board;

    void Update()
    {
        if (board == null)
            return;

        if (Input.GetMouseButtonDown(0)) // Linksklick
        {
            // Clicks over UI elements are dropped so that pressing a button does not also pick a
            // tile.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
                return;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                GameObject hitTile = hit.collider.gameObject;

                // Child-Check: Highlight etc. ist NICHT auswählbar
                if (hitTile.transform.parent != null)
                {
                    // Any hit object that has a parent is replaced by that parent, one level up.
                    hitTile = hitTile.transform.parent.gameObject;
                }

                if (matchedTiles.Contains(hitTile))
                    return;

                // Blockade-Prüfung!
                if (!board.IsTileFree(hitTile))
                    return; // Stein ist blockiert, Auswahl verweigern

                // The board's IsTileFree finds this controller again and calls its IsTileFree
                // below.
                SelectTile(hitTile);
            }
        }

        if (Input.GetMouseButtonDown(1)) // Rechtsklick = Abwählen
        {
            DeselectTile();
        }
    }


    public void SelectTile(GameObject tile)
    {
       
        Debug.Log("SelectTile: " + tile.name);
        // The first click highlights a tile and the second completes a pair. Further clicks are
        // ignored until a coroutine clears both picks.
        if (firstSelected == null)
        {
            Debug.Log("Erste Auswahl");
            firstSelected = tile;
            SetHighlight(firstSelected, true);

            Debug.Log(firstSelected == null);   // sollte false sein
            Debug.Log(firstSelected.transform.Find("Highlight").gameObject.activeSelf); // sollte true sein
        }
        else if (secondSelected == null && tile != firstSelected)
        {
            Debug.Log("Zweite Auswahl");
            secondSelected = tile;
            SetHighlight(secondSelected, true);

            // Instantiated clones are named after their prefab, so two tiles from the same prefab
            // compare equal here.
            if (firstSelected.name == secondSelected.name)
            {
                // Match!
                StartCoroutine(RemoveTiles(firstSelected, secondSelected));
            }
            else
            {
                // Kein Match → Auswahl resetten
                StartCoroutine(ResetSelection());
            }
        }
    }

    void DeselectTile()
    {
        // The newer pick is removed first; a second right click clears the first pick.
        if (secondSelected != null)
        {
            SetHighlight(secondSelected, false);
            secondSelected = null;
        }
        else if (firstSelected != null)
        {
            SetHighlight(firstSelected, false);
            firstSelected = null;
        }
    }

    private IEnumerator RemoveTiles(GameObject a, GameObject b)
    {
        yield return new WaitForSeconds(matchDelay);

        // A right click during the delay undoes the pick, so the pair stays on the board.
        if (firstSelected != a || secondSelected != b)
            yield break;

        matchedTiles.Add(a);
        matchedTiles.Add(b);
        // Removing the tiles before the status check lets IstSpielGeloest see an empty list once
        // the last pair is gone.
        board.spawnedTiles.Remove(a);
        board.spawnedTiles.Remove(b);

        Destroy(a);
        Destroy(b);

        firstSelected = null;
        secondSelected = null;

        // When the board is solved, PruefeSpielstatus already calls SiegAnzeigen(false). The call
        // below then returns early because spielBeendet is set.
        board.PruefeSpielstatus();
        if (board.IstSpielGeloest())
        {
            board.SiegAnzeigen(false);
        }
    }

    private IEnumerator ResetSelection()
    {
        // Clears both picks after the delay without checking whether they changed in the meantime.
        yield return new WaitForSeconds(matchDelay);

        SetHighlight(firstSelected, false);
        SetHighlight(secondSelected, false);

        firstSelected = null;
        secondSelected = null;
    }

    void SetHighlight(GameObject tile, bool active)
    {
        // A right click during the delay may already have cleared the selection.
        if (tile == null)
            return;

        Transform highlight = tile.transform.Find("Highlight");
        if (highlight != null)
            highlight.gameObject.SetActive(active);
    }

    /// <summary>
    /// A tile is free when no tile on a higher layer overlaps its footprint and at least one side
    /// has no touching neighbour on the same layer. blockedLeft and blockedRight start true and
    /// turn false when a neighbour is found on that side. A true value therefore means that side is
    /// open.
    /// </summary>
    public bool IsTileFree(GameObject tile)
    {
        // Without a board, every tile counts as free.
        if (board == null)
            return true;

        Vector3 pos = tile.transform.position;
        float checkDistance = 0.01f;
        float overlapOffset = 0.1f;
        bool blockedAbove = false;
        bool blockedLeft = true;
        bool blockedRight = true;

        Renderer rend = tile.GetComponentInChildren<Renderer>();
        // Half sizes come from the renderer's world bounds, or from the board's tile size when no
        // renderer exists.
        float tileHalfWidth = rend != null ? rend.bounds.size.x * 0.5f : board.tileWidth * 0.5f;
        float tileHalfHeight = rend != null ? rend.bounds.size.y * 0.5f : board.tileHeight * 0.5f;

        foreach (var other in board.spawnedTiles)
        {
            if (other == null || other == tile || matchedTiles.Contains(other))
                continue;

            Vector3 otherPos = other.transform.position;
            float dxAbs = Mathf.Abs(pos.x - otherPos.x);
            float dyAbs = Mathf.Abs(pos.y - otherPos.y);
            // A positive dz means the other tile lies further along z, which is where Mahjongspiel
            // places higher layers.
            float dz = otherPos.z - pos.z;

            Renderer otherRend = other.GetComponentInChildren<Renderer>();
            float otherHalfWidth = otherRend != null ? otherRend.bounds.size.x * 0.5f : board.tileWidth * 0.5f;
            float otherHalfHeight = otherRend != null ? otherRend.bounds.size.y * 0.5f : board.tileHeight * 0.5f;

            // Darüber liegend
            if (dz > checkDistance && dxAbs < tileHalfWidth + otherHalfWidth - overlapOffset && dyAbs < tileHalfHeight + otherHalfHeight - overlapOffset)
            {
                // With 1x1 tiles, a tile more than 0.01 higher covers this one when dx and dy are
                // both under 0.9.
                blockedAbove = true;
            }

            // Links oder rechts auf gleicher Höhe
            if (Mathf.Abs(dz) < checkDistance && dyAbs < tileHalfHeight + otherHalfHeight - overlapOffset
                && dxAbs < tileHalfWidth + otherHalfWidth + overlapOffset)
            {
                // Only a tile that touches this one, up to a gap of overlapOffset, counts as a
                // neighbour.
                if (otherPos.x < pos.x)
                    blockedLeft = false;
                else if (otherPos.x > pos.x)
                    blockedRight = false;
            }
        }

        // With 1x1 tiles, a same-layer tile counts as a side neighbour when dx is under 1.1 and dy
        // is under 0.9.
        return !blockedAbove && (blockedLeft || blockedRight);
    }

}
