/*
 * Runs a tabbed settings screen with four panels and four matching tab buttons indexed 0 to 3.
 * Each tab handler hides every panel, shows its own, then calls SelectTab, which records the
 * index, recolours the buttons and slides the selection bar to that button's height. Hover
 * handlers look up the selected button through the stored index so it keeps its highlight. Start
 * opens Gameplay one frame after load with the graphics button hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [Header("Panels")]
    public GameObject gameplayPanel;
    public GameObject difficultyPanel;
    public GameObject graphicsPanel;
    public GameObject audioPanel;

    /// <summary>
    /// Button order here matches the tab indices used by SelectTab, MoveSelectionBar and
    /// GetCurrentButton.
    /// </summary>
    [Header("Tab Buttons")]
    public Button gameplayButton;
    public Button difficultyButton;
    public Button graphicsButton;
    public Button audioButton;

    [Header("Selection Bar")]
    public RectTransform selectionBar;

    [Header("Tab Colors")]
    public Color normalColor = Color.white;
    public Color selectedColor = Color.cyan;
    public Color hoverColor = Color.gray;

    // Tab index:
    // 0 = Gameplay
    // 1 = Difficulty
    // 2 = Graphics
    // 3 = Audio

    private int currentIndex = -1;

    // =========================================================
    // INITIALIZE ON SCENE LOAD
    // =========================================================
    void Start()
    {
        // A coroutine lets initialisation wait one frame for layout before the bar is placed from
        // a button's height.
        StartCoroutine(InitializeUI());
    }

    // =========================================================
    // INIT UI
    // =========================================================
    IEnumerator InitializeUI()
    {
        // Wait one frame so Unity can finish layout calculations
        yield return null;

        // Hide graphics tab button
        graphicsButton.gameObject.SetActive(false);

        // Open Gameplay by default
        OnGameplayTab();
    }

    // =========================================================
    // HIDE ALL PANELS
    // =========================================================
    void HideAll()
    {
        // Called before showing a panel so whichever panel was open beforehand is switched off.
        gameplayPanel.SetActive(false);
        difficultyPanel.SetActive(false);
        graphicsPanel.SetActive(false);
        audioPanel.SetActive(false);
    }

    // =========================================================
    // SELECT TAB
    // =========================================================
    void SelectTab(int index)
    {
        // Stored first; it stays -1 until a tab opens, and the hover handlers read it to skip the
        // selected button.
        currentIndex = index;

        // Exactly one comparison is true for indices 0 to 3, so that button gets selectedColor and
        // the rest get normalColor, which also clears any hover colour.
        SetButtonColor(gameplayButton, index == 0);
        SetButtonColor(difficultyButton, index == 1);
        SetButtonColor(graphicsButton, index == 2);
        SetButtonColor(audioButton, index == 3);

        MoveSelectionBar(index);
    }

    // =========================================================
    // BUTTON COLOR
    // =========================================================
    void SetButtonColor(Button button, bool selected)
    {
        // A button without an Image is left uncoloured rather than failing.
        Image image = button.GetComponent<Image>();

        if (image != null)
        {
            image.color = selected ? selectedColor : normalColor;
        }
    }

    // =========================================================
    // MOVE SELECTION BAR
    // =========================================================
    void MoveSelectionBar(int index)
    {
        // Stays null for an index outside 0 to 3, leaving the bar where it is.
        RectTransform targetButton = null;

        switch (index)
        {
            case 0:
                targetButton = gameplayButton.GetComponent<RectTransform>();
                break;

            case 1:
                targetButton = difficultyButton.GetComponent<RectTransform>();
                break;

            case 2:
                targetButton = graphicsButton.GetComponent<RectTransform>();
                break;

            case 3:
                targetButton = audioButton.GetComponent<RectTransform>();
                break;
        }

        if (targetButton != null)
        {
            // Only y is copied, so the bar slides vertically: a bar at (40, 300, 0) aligned to a
            // button at y 120 ends at (40, 120, 0).
            Vector3 newPosition = selectionBar.position;
            newPosition.y = targetButton.position.y;
            selectionBar.position = newPosition;
        }
    }

    // =========================================================
    // HOVER
    // =========================================================
    public void OnHoverEnter(Button btn)
    {
        // The selected tab keeps selectedColor while hovered; before any tab is chosen the current
        // button is null, so every button reacts.
        if (btn == GetCurrentButton())
            return;

        btn.GetComponent<Image>().color = hoverColor;
    }

    public void OnHoverExit(Button btn)
    {
        if (btn == GetCurrentButton())
            return;

        // Resets to normalColor, not to whatever colour the button had before.
        btn.GetComponent<Image>().color = normalColor;
    }

    // =========================================================
    // CURRENT BUTTON
    // =========================================================
    Button GetCurrentButton()
    {
        return currentIndex switch
        {
            0 => gameplayButton,
            1 => difficultyButton,
            2 => graphicsButton,
            3 => audioButton,
            _ => null
        };
    }

    // =========================================================
    // USED BY UI EVENT TRIGGERS
    // =========================================================
    public void OnGameplayTab()
    {
        // Every tab handler follows this order: hide all, show its panel, then select its index.
        HideAll();
        gameplayPanel.SetActive(true);
        SelectTab(0);
    }

    public void OnDifficultyTab()
    {
        HideAll();
        difficultyPanel.SetActive(true);
        SelectTab(1);
    }

    public void OnGraphicsTab()
    {
        HideAll();
        graphicsPanel.SetActive(true);
        SelectTab(2);
    }

    public void OnAudioTab()
    {
        HideAll();
        audioPanel.SetActive(true);
        SelectTab(3);
    }

    // =========================================================
    // BACK BUTTON
    // =========================================================
    public void QuitSettings()
    {
        // Loads by name, so a scene called MainMenu has to be in the build's scene list.
        SceneManager.LoadScene("MainMenu");
    }

    public void PauseGame()
    {
        // A scale of 0 stops scaled time while unscaled time still advances.
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
    }
}
