/*
 * Applies the stored graphics preferences on Start, or whenever ApplySettings is called: window
 * mode, resolution, vsync, frame-rate cap and screen-shake strength, each with a default when
 * nothing is saved.
 */
using UnityEngine;

public class GraphicsApplier : MonoBehaviour
{
    [Header("Screen Shake Controller")]
    public ScreenShakeController shakeController;

    void Start()
    {
        ApplySettings();
    }

    public void ApplySettings()
    {
        // === WINDOW MODE ===
        int windowIndex = PlayerPrefs.GetInt("WindowMode", 1);

        // An index outside 0–2 leaves the current window mode unchanged.
        switch (windowIndex)
        {
            case 0:
                Screen.fullScreenMode = FullScreenMode.Windowed;
                break;
            case 1:
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
            case 2:
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                break;
        }

        // === RESOLUTION ===
        int width = PlayerPrefs.GetInt("ResolutionWidth", Screen.currentResolution.width);
        int height = PlayerPrefs.GetInt("ResolutionHeight", Screen.currentResolution.height);
        // Passes the mode just set, so resolution and window mode are applied together. Without
        // saved sizes, the display's current resolution is used.
        Screen.SetResolution(width, height, Screen.fullScreenMode);

        // === VSYNC ===
        int vsync = PlayerPrefs.GetInt("VSync", 1);
        QualitySettings.vSyncCount = vsync == 1 ? 1 : 0;

        // === FRAMERATE ===
        int fps = PlayerPrefs.GetInt("Framerate", 144);
        // GraphicsSettings stores -1 for its Unlimited option, which is Unity's value for the
        // platform default rate.
        Application.targetFrameRate = fps;

        // === SCREEN SHAKE ===
        float shake = PlayerPrefs.GetFloat("ScreenShake", 1f);

        if (shakeController != null)
            shakeController.shakeIntensity = shake;
    }
}
