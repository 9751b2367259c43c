/*
 * Keeps a slider and a number field per volume channel in sync. Moving a slider rewrites its
 * field, and ending an edit in a field moves its slider. Both paths apply the value to the mixer
 * and save it to PlayerPrefs. Start loads saved values before HookEvents attaches listeners, so
 * those first assignments don't reach the handlers. Keys, defaults and the dB mapping match
 * AudioApplier.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using TMPro;

public class AudioSettings : MonoBehaviour
{
    [Header("Mixer")]
    public AudioMixer audioMixer;

    [Header("Sliders (0–100)")]
    public Slider masterSlider;
    public Slider musicSlider;
    public Slider sfxSlider;

    [Header("Number Fields (0–100)")]
    public TMP_InputField masterInput;
    public TMP_InputField musicInput;
    public TMP_InputField sfxInput;

    private const string MASTER_KEY = "Audio_Master";
    private const string MUSIC_KEY = "Audio_Music";
    private const string SFX_KEY = "Audio_SFX";

    void Start()
    {
        LoadSettings();
        HookEvents();
    }

    private void HookEvents()
    {
        masterSlider.onValueChanged.AddListener(OnMasterSliderChanged);
        musicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
        sfxSlider.onValueChanged.AddListener(OnSFXSliderChanged);

        masterInput.onEndEdit.AddListener(OnMasterInputChanged);
        musicInput.onEndEdit.AddListener(OnMusicInputChanged);
        sfxInput.onEndEdit.AddListener(OnSFXInputChanged);
    }

    // === SLIDER → INPUT + MIXER ===
    public void OnMasterSliderChanged(float value)
    {
        // The slider can hold fractional values. Rounding (for example 42.6 to 43) keeps the field
        // text, the mixer level and the saved int identical.
        int rounded = Mathf.RoundToInt(value);
        masterInput.text = rounded.ToString();
        SetMixerVolume("MasterVolume", rounded);
        PlayerPrefs.SetInt(MASTER_KEY, rounded);
    }

    public void OnMusicSliderChanged(float value)
    {
        int rounded = Mathf.RoundToInt(value);
        musicInput.text = rounded.ToString();
        SetMixerVolume("MusicVolume", rounded);
        PlayerPrefs.SetInt(MUSIC_KEY, rounded);
    }

    public void OnSFXSliderChanged(float value)
    {
        int rounded = Mathf.RoundToInt(value);
        sfxInput.text = rounded.ToString();
        SetMixerVolume("SFXVolume", rounded);
        PlayerPrefs.SetInt(SFX_KEY, rounded);
    }

    // === INPUT → SLIDER + MIXER ===
    public void OnMasterInputChanged(string text)
    {
        int value = ParsePercent(text, masterSlider.value);
        // When the value actually changes, setting it fires OnMasterSliderChanged through its
        // listener. That handler rewrites the field with the clamped number and repeats the mixer
        // update and save. The music and SFX handlers behave the same way.
        masterSlider.value = value;
        SetMixerVolume("MasterVolume", value);
        PlayerPrefs.SetInt(MASTER_KEY, value);
    }

    public void OnMusicInputChanged(string text)
    {
        int value = ParsePercent(text, musicSlider.value);
        musicSlider.value = value;
        SetMixerVolume("MusicVolume", value);
        PlayerPrefs.SetInt(MUSIC_KEY, value);
    }

    public void OnSFXInputChanged(string text)
    {
        int value = ParsePercent(text, sfxSlider.value);
        sfxSlider.value = value;
        SetMixerVolume("SFXVolume", value);
        PlayerPrefs.SetInt(SFX_KEY, value);
    }

    // === HELPERS ===
    private int ParsePercent(string text, float current)
    {
        // Text that parses is clamped to 0–100, so 150 becomes 100. Empty or non-numeric text
        // falls back to the slider's current value, leaving the volume unchanged.
        if (int.TryParse(text, out int value))
            return Mathf.Clamp(value, 0, 100);

        return Mathf.RoundToInt(current);
    }

    private void SetMixerVolume(string parameterName, int percent)
    {
        // Zero or below is set to -80 dB as silence, because the logarithm below would be negative
        // infinity at zero.
        if (percent <= 0)
        {
            audioMixer.SetFloat(parameterName, -80f);
            return;
        }

        float dB = Mathf.Log10(percent / 100f) * 20f;
        audioMixer.SetFloat(parameterName, dB);
    }

    /// <summary>
    /// The defaults 100, 70 and 80 apply when nothing has been saved yet.
    /// </summary>
    private void LoadSettings()
    {
        int masterVol = PlayerPrefs.GetInt(MASTER_KEY, 100);
        int musicVol = PlayerPrefs.GetInt(MUSIC_KEY, 70);
        int sfxVol = PlayerPrefs.GetInt(SFX_KEY, 80);

        // Sliders
        masterSlider.value = masterVol;
        musicSlider.value = musicVol;
        sfxSlider.value = sfxVol;

        // Inputs (0–100)
        masterInput.text = masterVol.ToString();
        musicInput.text = musicVol.ToString();
        sfxInput.text = sfxVol.ToString();

        // Apply to mixer
        SetMixerVolume("MasterVolume", masterVol);
        SetMixerVolume("MusicVolume", musicVol);
        SetMixerVolume("SFXVolume", sfxVol);
    }
}
