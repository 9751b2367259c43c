/*
 * Shows one sliding panel that serves as both the pause menu and the game-over screen, driven by
 * PlayerController events. HandlePauseToggled either lays the panel out as a pause menu or slides
 * it away, while HandleDeathComplete sets isGameOver. Once isGameOver is set, pause toggles are
 * ignored and the Resume and Restart buttons take new actions. The panel moves by animating its
 * right offset between 650 and 0 using unscaled time, which advances regardless of Time.timeScale,
 * while a looping coroutine blinks the info label.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;
using System.Collections;

public class PauseMenu : MonoBehaviour
{
    public PlayerController player;

    public UIDocument pauseDocument;

    public DifficultyApplicator difficultyApplicator;

    // Root visual element
    VisualElement root;
    VisualElement background;

    // Buttons
    Button resumeButton;
    Button restartButton;
    Button settingsButton;
    Button quitButton;
    Button difficultyButton;

    // Text elements
    Label infoLabel;
    Label scoreLabel;
    Label highScoreLabel;

    // Behavior settings
    public float slideDuration = 1.5f;

    // State
    bool isVisible = false;
    bool isGameOver = false;

    /// <summary>
    /// Kept so that a new slide or blink stops the old one instead of two coroutines writing the
    /// same style.
    /// </summary>
    Coroutine blinkRoutine;
    Coroutine slideRoutine;

    void Awake()
    {
        root = pauseDocument.rootVisualElement.Q<VisualElement>("root");
        background = pauseDocument.rootVisualElement.Q<VisualElement>("Background");

        resumeButton = background.Q<Button>("ResumeButton");
        restartButton = background.Q<Button>("RestartButton");
        settingsButton = background.Q<Button>("SettingsButton");
        quitButton = background.Q<Button>("QuitButton");
        infoLabel = background.Q<Label>("Info");
        scoreLabel = background.Q<Label>("ScoreLabel");
        highScoreLabel = background.Q<Label>("HighScoreLabel");

        difficultyButton = background.Q<Button>("DifficultyButton");

        // Assign button callbacks
        resumeButton.clicked += OnResumeClicked;
        restartButton.clicked += OnRestartClicked;
        settingsButton.clicked += OnSettingsClicked;
        quitButton.clicked += OnQuitClicked;

        difficultyButton.clicked += OnDifficultyClicked;

        // Start hidden
        root.style.display = DisplayStyle.None;
        // A right offset of 650 is the slide's start point, and DisplayStyle.None keeps the panel
        // out of the layout until it is shown.
        root.style.right = 650;
    }

    void OnEnable()
    {
        player.OnPauseToggled += HandlePauseToggled;
        player.OnDeathComplete += HandleDeathComplete;
        player.OnScoreChanged += HandleScoreChanged;
    }

    void OnDisable()
    {
        player.OnPauseToggled -= HandlePauseToggled;
        player.OnDeathComplete -= HandleDeathComplete;
        player.OnScoreChanged -= HandleScoreChanged;
    }

    void HandlePauseToggled(bool paused)
    {
        if (isGameOver) return; // prevent opening after gameover transitions

        if (paused)
        {
            // The menu itself calls PauseGame or ResumeGame in response to the toggle event.
            player.PauseGame();
            EnterPauseState();
        }
        else
        {
            player.ResumeGame();
            SetVisible(false);
        }
    }

    void HandleDeathComplete(int finalScore)
    {
        isGameOver = true;
        // Resumed here because the game-over Restart and Quit paths load scenes without calling
        // ResumeGame themselves.
        player.ResumeGame();
        EnterGameOverState(finalScore);
    }
    
    void HandleScoreChanged(int score)
    {
        // Only update the pause-menu score while pause menu is visible
        if (isVisible && !isGameOver)
        {
            scoreLabel.text = "Score: " + score.ToString();
        }
    }
    
    void EnterPauseState()
    {
        isVisible = true;
        isGameOver = false;
        UpdateDifficultyButtonText();

        SetVisible(true);
        StartBlinking();

        // Score hidden, High Score shown
        scoreLabel.style.display = DisplayStyle.None;
        // The high score sits lower (top 100) in the pause layout than in the game-over layout
        // (top 80).
        highScoreLabel.style.top = 100;
        // Reads the saved HighScore key, falling back to 0 if nothing has been saved.
        highScoreLabel.text = "High Score: " + PlayerPrefs.GetInt("HighScore", 0).ToString();

        // Pause menu buttons
        resumeButton.text = "Resume";
        restartButton.text = "Restart";
        quitButton.style.display = DisplayStyle.Flex;
    }
    
    void EnterGameOverState(int finalScore)
    {
        isVisible = true;

        SetVisible(true);
        infoLabel.text = "Game Over";
        StartBlinking();

        // Show finalScore
        scoreLabel.style.display = DisplayStyle.Flex;
        scoreLabel.text = "Score: " + finalScore.ToString();

        highScoreLabel.style.top = 80;
        highScoreLabel.text = "High Score: " + PlayerPrefs.GetInt("HighScore", 0).ToString();

        // Game-over buttons
        resumeButton.text = "Restart";
        // In the game-over layout, Resume reloads the scene and Restart goes to MainMenu, matching
        // the isGameOver branches in their click handlers.
        restartButton.text = "Quit to Main Menu";
        quitButton.style.display = DisplayStyle.None;
    }

    void OnResumeClicked()
    {
        if (isGameOver)
        {
            // Same as Restart
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            return;
        }

        player.ResumeGame();
        SetVisible(false);
    }

    void OnRestartClicked()
    {
        if (isGameOver)
        {
            // Quit to Main Menu
            SceneManager.LoadScene("MainMenu");
            return;
        }

        player.ResumeGame();

        // Restart level
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void OnSettingsClicked()
    {
        player.ResumeGame();
        SceneManager.LoadScene("Settings");
    }

    void OnDifficultyClicked()
    {
        // Cycles 0, 1, 2 and back to 0, starting from the stored value, which defaults to 1
        // (Normal). A stored 2 becomes 3 and wraps to 0.
        int current = PlayerPrefs.GetInt("Difficulty", 1);

        current++;
        if (current > 2) current = 0;

        difficultyApplicator.ApplyDifficulty(current);
        UpdateDifficultyButtonText();
    }

    void OnQuitClicked()
    {
        player.ResumeGame();
        SceneManager.LoadScene("MainMenu");
    }
    
    
    void UpdateDifficultyButtonText()
    {
        int diff = PlayerPrefs.GetInt("Difficulty", 1);

        // Values outside 0 to 2 leave the button text unchanged.
        switch (diff)
        {
            case 0:
                difficultyButton.text = "Difficulty: Easy";
                break;
            case 1:
                difficultyButton.text = "Difficulty: Normal";
                break;
            case 2:
                difficultyButton.text = "Difficulty: Hard";
                break;
        }
    }

    void SetVisible(bool visible)
    {
        // Slide starts from fixed endpoints, so interrupting a slide snaps the panel to the new
        // start value.
        if (slideRoutine != null)
            StopCoroutine(slideRoutine);

        if (visible)
        {
            root.style.display = DisplayStyle.Flex;
            // Display is set to Flex before sliding so the panel is laid out while it moves in.
            slideRoutine = StartCoroutine(Slide(650, 0));
        }
        else
        {
            slideRoutine = StartCoroutine(SlideOutAndHide());
        }
    }

    IEnumerator Slide(float start, float end)
    {
        float t = 0f;
        while (t < 1f)
        {
            // t grows by unscaled seconds divided by slideDuration; with 1.5 s at 60 fps that is
            // about 0.011 per frame, or roughly 90 frames, and SmoothStep eases both ends.
            t += Time.unscaledDeltaTime / slideDuration;
            float v = Mathf.Lerp(start, end, Mathf.SmoothStep(0, 1, t));
            root.style.right = v;
            yield return null;
        }

        // The final frame can overshoot t, so the exact end value is written afterwards.
        root.style.right = end;
    }

    IEnumerator SlideOutAndHide()
    {
        // Yielding the nested routine runs the slide to completion before the panel is hidden.
        yield return Slide(0, 650);
        root.style.display = DisplayStyle.None;
    }
    
    //Non-duplicated blinking:
    void StartBlinking()
    {
        if (blinkRoutine != null)
            StopCoroutine(blinkRoutine);

        blinkRoutine = StartCoroutine(BlinkLoop());
    }

    IEnumerator BlinkLoop()
    {
        // Loops until stopped, with one full blink per second in real time, so it keeps blinking
        // whatever the time scale.
        while (true)
        {
            infoLabel.style.opacity = 1f;
            yield return new WaitForSecondsRealtime(0.5f);
            infoLabel.style.opacity = 0f;
            yield return new WaitForSecondsRealtime(0.5f);
        }
    }
}
