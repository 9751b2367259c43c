/*
 * Drives the difficulty screen. Each of the three presets writes four gameplay values plus its
 * difficulty index to PlayerPrefs, saves, shows the values on sliders and ticks one checkmark. On
 * Start, saved gameplay values take priority and are shown unchanged, with the stored index's
 * checkmark. Only when no values exist is the stored preset applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyManager : MonoBehaviour
{
    [Header("Sliders")]
    public Slider obstacleCountSlider;
    public Slider obstacleSpeedSlider;
    public Slider spawnRateSlider;
    public Slider rotationSpeedSlider;

    [Header("Checkmarks")]
    public GameObject easyCheckmark;
    public GameObject normalCheckmark;
    public GameObject hardCheckmark;

    void Start()
    {
        int difficulty = PlayerPrefs.GetInt("Difficulty", 1); // default = Normal (1)

        // Saved gameplay values are shown as they are; the preset is only stored when none are saved.
        if (PlayerPrefs.HasKey("ObstacleCount"))
        {
            UpdateSliders(PlayerPrefs.GetFloat("ObstacleCount"), PlayerPrefs.GetFloat("ObstacleSpeed"), PlayerPrefs.GetFloat("SpawnRate"), PlayerPrefs.GetFloat("RotationSpeed"));
            // If the stored index is outside 0–2, all three checkmarks end up hidden.
            UpdateCheckmarks(difficulty == 0, difficulty == 1, difficulty == 2);
            return;
        }

        // With no saved values and an index outside 0–2, no case matches. Nothing is written, and
        // the sliders keep their scene values.
        switch (difficulty)
        {
            case 0: ApplyEasy(); break;
            case 1: ApplyNormal(); break;
            case 2: ApplyHard(); break;
        }
    }

    // ================= EASY =================
    public void ApplyEasy()
    {
        PlayerPrefs.SetFloat("ObstacleCount", 25);
        PlayerPrefs.SetFloat("ObstacleSpeed", 5);
        PlayerPrefs.SetFloat("SpawnRate", 0.6f);
        PlayerPrefs.SetFloat("RotationSpeed", 0.1f);
        PlayerPrefs.SetInt("Difficulty", 0);
        // Save writes the values out immediately rather than waiting for the application to quit.
        PlayerPrefs.Save();

        UpdateSliders(25, 5, 0.6f, 0.1f);
        UpdateCheckmarks(true, false, false);
    }

    // ================= NORMAL =================
    public void ApplyNormal()
    {
        PlayerPrefs.SetFloat("ObstacleCount", 40);
        PlayerPrefs.SetFloat("ObstacleSpeed", 10);
        PlayerPrefs.SetFloat("SpawnRate", 1f);
        PlayerPrefs.SetFloat("RotationSpeed", 0.3f);
        PlayerPrefs.SetInt("Difficulty", 1);
        PlayerPrefs.Save();

        UpdateSliders(40, 10, 1f, 0.3f);
        UpdateCheckmarks(false, true, false);
    }

    // ================= HARD =================
    public void ApplyHard()
    {
        PlayerPrefs.SetFloat("ObstacleCount", 55);
        PlayerPrefs.SetFloat("ObstacleSpeed", 15);
        PlayerPrefs.SetFloat("SpawnRate", 1.7f);
        PlayerPrefs.SetFloat("RotationSpeed", 0.8f);
        PlayerPrefs.SetInt("Difficulty", 2);
        PlayerPrefs.Save();

        UpdateSliders(55, 15, 1.7f, 0.8f);
        UpdateCheckmarks(false, false, true);
    }

    // ================= UI HELPERS =================
    private void UpdateSliders(float count, float speed, float spawn, float rotation)
    {
        // Assigning value clamps to each slider's own min and max. A preset outside a slider's
        // range therefore shows at the nearest end, while the saved float keeps the preset value.
        obstacleCountSlider.value = count;
        obstacleSpeedSlider.value = speed;
        spawnRateSlider.value = spawn;
        rotationSpeedSlider.value = rotation;
    }

    private void UpdateCheckmarks(bool easy, bool normal, bool hard)
    {
        easyCheckmark.SetActive(easy);
        normalCheckmark.SetActive(normal);
        hardCheckmark.SetActive(hard);
    }
}
