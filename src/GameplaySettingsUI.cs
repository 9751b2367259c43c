/*
 * Lets the player tune four gameplay values on sliders, showing each as text rounded to a
 * per-slider number of decimals. Start loads saved values, draws the labels once, then attaches
 * listeners that redraw every label on any change. SaveValues writes all four back to PlayerPrefs
 * and briefly changes the save button's caption.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class GameplaySettingsUI : MonoBehaviour
{
    [Header("Sliders")]
    public Slider obstacleCountSlider;
    public Slider obstacleSpeedSlider;
    public Slider spawnRateSlider;
    public Slider rotationSpeedSlider;

    [Header("Value Texts")]
    public TMP_Text obstacleCountValue;
    public TMP_Text obstacleSpeedValue;
    public TMP_Text spawnRateValue;
    public TMP_Text rotationSpeedValue;
    public TMP_Text saveButtonText;

    [Header("Rounding")]
    public int obstacleCountDecimals = 0;
    public int obstacleSpeedDecimals = 1;
    public int spawnRateDecimals = 1;
    public int rotationSpeedDecimals = 1;

    void Start()
    {
        // Loading happens before any listener exists, so the explicit UpdateAllValues call is what
        // draws the loaded values.
        LoadValues();
        UpdateAllValues();

        obstacleCountSlider.onValueChanged.AddListener(_ => UpdateAllValues());
        obstacleSpeedSlider.onValueChanged.AddListener(_ => UpdateAllValues());
        spawnRateSlider.onValueChanged.AddListener(_ => UpdateAllValues());
        rotationSpeedSlider.onValueChanged.AddListener(_ => UpdateAllValues());
    }

    private void UpdateAllValues()
    {
        // The decimal count builds a fixed-point format string. With 1 it is "F1", showing 12.66
        // as 12.7; with 0 it is "F0", showing it as 13.
        obstacleCountValue.text = obstacleCountSlider.value.ToString("F" + obstacleCountDecimals);
        obstacleSpeedValue.text = obstacleSpeedSlider.value.ToString("F" + obstacleSpeedDecimals);
        spawnRateValue.text = spawnRateSlider.value.ToString("F" + spawnRateDecimals);
        rotationSpeedValue.text = rotationSpeedSlider.value.ToString("F" + rotationSpeedDecimals);
    }

    private void LoadValues()
    {
        // Each slider's current scene value is the fallback, so a key that was never saved leaves
        // that slider as it is.
        obstacleCountSlider.value = PlayerPrefs.GetFloat("ObstacleCount", obstacleCountSlider.value);
        obstacleSpeedSlider.value = PlayerPrefs.GetFloat("ObstacleSpeed", obstacleSpeedSlider.value);
        spawnRateSlider.value = PlayerPrefs.GetFloat("SpawnRate", spawnRateSlider.value);
        rotationSpeedSlider.value = PlayerPrefs.GetFloat("RotationSpeed", rotationSpeedSlider.value);
    }

    public void SaveValues()
    {
        PlayerPrefs.SetFloat("ObstacleCount", obstacleCountSlider.value);
        PlayerPrefs.SetFloat("ObstacleSpeed", obstacleSpeedSlider.value);
        PlayerPrefs.SetFloat("SpawnRate", spawnRateSlider.value);
        PlayerPrefs.SetFloat("RotationSpeed", rotationSpeedSlider.value);
        PlayerPrefs.Save();

        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the caption stays "Saved"
        // until time resumes.
        StartCoroutine(SaveFeedback());
    }

    private IEnumerator SaveFeedback()
    {
        saveButtonText.text = "Saved";
        yield return new WaitForSeconds(2f);
        saveButtonText.text = "Save";
    }
}
