/*
 * Main menu buttons: each handler loads a scene by name, quits, or sets the global time scale.
 * Start shows the local leaderboard and quit buttons, hides the web leaderboard button, and
 * appends " - Win" to the version label.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MainMenu : MonoBehaviour
{
    // ================= UI BUTTONS =================
    [Header("UI Buttons")]
    public GameObject LeaderboardWeb;
    public GameObject LeaderboardWin;
    public GameObject QuitButton;
    
    
    // ================= VERSION DISPLAY =================
    public TMP_Text versionText;
    [Header("Version Display")]
    public string version = "v1.0.0";

    // ================= START =================
    void Start()
    {
        LeaderboardWeb.SetActive(false);
        LeaderboardWin.SetActive(true);
        QuitButton.SetActive(true);
        if (versionText != null)
            versionText.text = version + " - Win";
    }

    // ================= PLAY GAME =================
    public void PlayGame()
    {
        // Scene names must match scenes in the build settings, or LoadScene fails at runtime.
        SceneManager.LoadScene("Game");
    }

    // ================= QUIT GAME =================
    public void QuitGame()
    {
        // Application.Quit does nothing in the editor, so there the log line is the only visible
        // effect.
        Application.Quit();
        Debug.Log("Game Quit!");
    }

    public void OpenSettings()
    {
        SceneManager.LoadScene("Settings");
    }

    public void OpenShop()
    {
        SceneManager.LoadScene("Shop");
    }
    
    public void OpenCredits()
    {
       SceneManager.LoadScene("Credits");
   }
    
    public void OpenLeaderboard()
    {
        SceneManager.LoadScene("Leaderboard");
    }
    
    public void PauseGame()
    {
        Time.timeScale = 0f;   // stops time
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;   // resumes time
    }
}
