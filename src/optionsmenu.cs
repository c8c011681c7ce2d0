/*
 * Shows and hides a settings canvas during play. The canvas is hidden at Start and its state is
 * tracked in isOpen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class optionsmenu : MonoBehaviour
{
    public GameObject settingsCanvas;
    private bool isOpen = false;

    void Start()
    {
        if (settingsCanvas != null)
        {
            settingsCanvas.SetActive(false);
        }

    }
    public void BackTogame()
    {
        if (settingsCanvas != null)
        {
            settingsCanvas.SetActive(false);
        }
        // The flag is cleared even when no canvas is assigned.
        isOpen = false;
    }

    public void OpenSettingsingame()
    {
        if (settingsCanvas != null)
        {
            settingsCanvas.SetActive(true);
        }
        // Set even when no canvas is assigned.
        isOpen = true;
    }
}
