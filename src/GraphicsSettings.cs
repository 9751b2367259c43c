/*
 * Stores graphics choices without touching the screen. Dropdown, toggle and slider callbacks write
 * PlayerPrefs keys that GraphicsApplier reads when it applies settings. Start fills the resolution
 * dropdown from the display's supported list and selects the saved size, then restores the other
 * controls from their saved values.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class GraphicsSettings : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown windowModeDropdown;
    public TMP_Dropdown framerateDropdown;
    public Toggle vsyncToggle;
    public Slider screenShakeSlider;

    /// <summary>
    /// Kept from LoadResolutions so a dropdown index maps back to the same entry, because the
    /// options are built in this array's order.
    /// </summary>
    private Resolution[] resolutions;

    void Start()
    {
        LoadResolutions();
        LoadSettings();
    }

    private void LoadResolutions()
    {
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();
        foreach (var res in resolutions)
        {
            options.Add(res.width + "x" + res.height);
        }

        resolutionDropdown.AddOptions(options);

        int savedWidth = PlayerPrefs.GetInt("ResolutionWidth", Screen.currentResolution.width);
        int savedHeight = PlayerPrefs.GetInt("ResolutionHeight", Screen.currentResolution.height);

        // If the display doesn't list the saved size, index 0 (the first resolution) stays
        // selected.
        int index = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == savedWidth && resolutions[i].height == savedHeight)
            {
                index = i;
                break;
            }
        }

        resolutionDropdown.value = index;
    }

    // === EVENT LISTENERS ===

    public void OnResolutionChanged(int index)
    {
        // Because options follow array order, dropdown index i is resolutions[i].
        Resolution res = resolutions[index];
        PlayerPrefs.SetInt("ResolutionWidth", res.width);
        PlayerPrefs.SetInt("ResolutionHeight", res.height);
    }

    public void OnWindowModeChanged(int index)
    {
        PlayerPrefs.SetInt("WindowMode", index);
    }

    public void OnVSyncChanged(bool value)
    {
        PlayerPrefs.SetInt("VSync", value ? 1 : 0);
    }

    public void OnFramerateChanged(int index)
    {
        // Indices 0–5 map to 30, 60, 120, 144, 240 and -1, and anything else stores 144.
        // FramerateIndexFromValue is the inverse, so both must change together when the options
        // change.
        int fps = 144;

        switch (index)
        {
            case 0: fps = 30; break;
            case 1: fps = 60; break;
            case 2: fps = 120; break;
            case 3: fps = 144; break;
            case 4: fps = 240; break;
            case 5: fps = -1; break; // Unlimited
        }

        PlayerPrefs.SetInt("Framerate", fps);
    }

    public void OnScreenShakeChanged(float value)
    {
        PlayerPrefs.SetFloat("ScreenShake", value);
    }

    private void LoadSettings()
    {
        // Window mode is stored as the raw dropdown index. The option order must therefore match
        // GraphicsApplier's cases: 0 windowed, 1 borderless, 2 exclusive.
        windowModeDropdown.value = PlayerPrefs.GetInt("WindowMode", 1);
        vsyncToggle.isOn = PlayerPrefs.GetInt("VSync", 1) == 1;

        int fps = PlayerPrefs.GetInt("Framerate", 144);
        framerateDropdown.value = FramerateIndexFromValue(fps);

        screenShakeSlider.value = PlayerPrefs.GetFloat("ScreenShake", 1f);
    }

    private int FramerateIndexFromValue(int fps)
    {
        switch (fps)
        {
            case 30: return 0;
            case 60: return 1;
            case 120: return 2;
            case 144: return 3;
            case 240: return 4;
            case -1: return 5;
        }

        // Any stored rate not in the list shows as the 144 option.
        return 3; // default = 144
    }
}
