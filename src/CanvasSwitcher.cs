/*
 * Shows one entry of canvases at a time and steps forward or backward through them with
 * wraparound. The HUD canvas is hidden at start.
 */
using UnityEngine;

public class CanvasSwitcher : MonoBehaviour
{
    public GameObject[] canvases;
    private int currentIndex = 0;

    public GameObject hudCanvas;

    void Start()
    {
        hudCanvas.SetActive(false);
        // Alle Canvases deaktivieren/aktivieren entsprechend Startindex
        for (int i = 0; i < canvases.Length; i++)
        {
            // Only the entry at currentIndex, which is 0 at start, stays active.
            canvases[i].SetActive(i == currentIndex);
        }
    }

    public void NextCanvas()
    {
        if (canvases.Length == 0)
            return;

        // With a single canvas this turns it off and straight back on.
        canvases[currentIndex].SetActive(false);

        // With three canvases, index 2 moves on to 3 and wraps to 0.
        currentIndex++;
        if (currentIndex >= canvases.Length)
            currentIndex = 0; // Von vorne anfangen

        canvases[currentIndex].SetActive(true);
    }

    // Optional: vorherige anzeigen
    public void PreviousCanvas()
    {
        if (canvases.Length == 0)
            return;

        canvases[currentIndex].SetActive(false);

        // Stepping back from index 0 wraps to the last entry.
        currentIndex--;
        if (currentIndex < 0)
            currentIndex = canvases.Length - 1; // Ans Ende springen

        canvases[currentIndex].SetActive(true);
    }
}
