/*
 * Switches between the main menu, its sub-canvases and the in-game HUD by toggling GameObjects.
 * Clicking the bound button starts a new game through Mahjongspiel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Menu : MonoBehaviour
{
    public Mahjongspiel mahjongspiel;
    public Button newGameButton;
    public TMP_Text newGameText;


    public GameObject menuCanvas;
    public GameObject settingsCanvas;
    public GameObject creditCanvas;
    public GameObject scoreCanvas;
    public GameObject HelpCanvas;

    public GameObject hudCanvas;


    void Awake()
    {
        // Clears the button label before any Start runs.
        if (newGameText != null)
            newGameText.text = "";
    }

    void Start()
    {
        if (hudCanvas != null)
            hudCanvas.SetActive(false);
        
        if (menuCanvas != null)
            menuCanvas.SetActive(true);
        

        if (newGameButton != null)
        {
            // Added in code in addition to any events set in the inspector.
            newGameButton.onClick.AddListener(OnNewGameClicked);
        }
    }

    void OnNewGameClicked()
    {
        if (mahjongspiel != null)
        {
            // Calls neuespielstarten directly, without the one-frame delay of
            // NewGameButtonClicked.
            mahjongspiel.neuespielstarten();
        }

            hudCanvas.SetActive(true);
            menuCanvas.SetActive(false);
    }

    /// <summary>
    /// Works from any sub-canvas: all of them are hidden and the HUD is closed too.
    /// </summary>
    public void BackToMainMenu()
    {
        settingsCanvas?.SetActive(false);
        creditCanvas?.SetActive(false);
        scoreCanvas?.SetActive(false);
        HelpCanvas?.SetActive(false);
        menuCanvas?.SetActive(true);


        hudCanvas?.SetActive(false);
    }

    /// <summary>
    /// Each Open method hides the main menu and shows one sub-canvas, which BackToMainMenu later
    /// hides again.
    /// </summary>
    public void OpenCredits()
    {
        menuCanvas?.SetActive(false);
        creditCanvas?.SetActive(true);
    }

    public void OpenScore()
    {
        menuCanvas?.SetActive(false);
        scoreCanvas?.SetActive(true);
    }
    public void OpenHelp()
    {
        menuCanvas?.SetActive(false);
        HelpCanvas?.SetActive(true);
    }
    
    public void OpenSettings()
    {
        menuCanvas?.SetActive(false);
        settingsCanvas?.SetActive(true);
    }

    /// <summary>
    /// Toggles only the HUD and the main menu and leaves sub-canvases as they are.
    /// </summary>
    public void OpenMenu()
    {
        Debug.Log("OpenMenu wurde ausgeführt");
        hudCanvas.SetActive(false);
        menuCanvas.SetActive(true);
        
    }

    public void CloseMenu()
    {
        Debug.Log("CloseMenu wurde ausgeführt");
        hudCanvas.SetActive(true);
        menuCanvas.SetActive(false);
       
    }
}
