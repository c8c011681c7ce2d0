/*
 * Fills the dropdown with a fixed list of five resolutions and selects the saved index, or else
 * the entry matching the monitor's current resolution, or else the first. It applies that choice
 * at start, then saves and reapplies whenever the dropdown changes. The listener is added last in
 * Start, so setup itself never triggers it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ResolutionSettings : MonoBehaviour
{
    public Dropdown resolutionDropdown;
    /// <summary>
    /// Dropdown option indexes map one to one onto this list, and the saved index refers to it, so
    /// reordering entries changes what stored indexes mean.
    /// </summary>
    private List<Resolution> resolutions = new List<Resolution>
{
    new Resolution { width = 800, height = 600 },
    new Resolution { width = 1024, height = 768 },
    new Resolution { width = 1280, height = 720 },
    new Resolution { width = 1600, height = 900 },
    new Resolution { width = 1920, height = 1080 },
};

    void Start()
    {
        resolutionDropdown.ClearOptions();
        List<string> options = new List<string>();

        // Stays 0 (800 x 600) when no entry matches; for example, a 2560 x 1440 monitor selects
        // the first option.
        int currentResolutionIndex = 0;
        for (int i = 0; i < resolutions.Count; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            if (resolutions[i].width == Screen.currentResolution.width &&
                resolutions[i].height == Screen.currentResolution.height)
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);

        // Lade gespeicherte Auflösung (falls vorhanden)
        int savedIndex = PlayerPrefs.GetInt("resolutionIndex", currentResolutionIndex);
        if (savedIndex < 0 || savedIndex >= resolutions.Count)
        {
            savedIndex = currentResolutionIndex; // Fallback, wenn falscher Wert gespeichert wurde
        }

        // Set before the listener is registered, so no event call happens here; the explicit call
        // below applies it once.
        resolutionDropdown.value = savedIndex;
        resolutionDropdown.RefreshShownValue();

        // Beim Start auch gleich anwenden
        SetResolution(savedIndex);

        // Listener registrieren
        resolutionDropdown.onValueChanged.AddListener(SetResolution);
    }

    public void SetResolution(int index)
    {
        // Index speichern
        PlayerPrefs.SetInt("resolutionIndex", index);

        // The index must lie within the list; Start range-checks the stored value before calling.
        Resolution resolution = resolutions[index];
        // Only the size changes; the current fullscreen state is kept.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }
}
