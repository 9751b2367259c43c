/*
 * Reads the three saved volume percentages from PlayerPrefs at startup and pushes them into the
 * mixer as decibels, with the same keys, defaults and conversion that AudioSettings uses.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioApplier : MonoBehaviour
{
    public AudioMixer audioMixer;

    private const string MASTER_KEY = "Audio_Master";
    private const string MUSIC_KEY = "Audio_Music";
    private const string SFX_KEY = "Audio_SFX";

    void Start()
    {
        ApplyAudioSettings();
    }

    private void ApplyAudioSettings()
    {
        int masterVol = PlayerPrefs.GetInt(MASTER_KEY, 100);
        int musicVol = PlayerPrefs.GetInt(MUSIC_KEY, 70);
        int sfxVol = PlayerPrefs.GetInt(SFX_KEY, 80);

        SetMixerVolume("MasterVolume", masterVol);
        SetMixerVolume("MusicVolume", musicVol);
        SetMixerVolume("SFXVolume", sfxVol);
    }

    private void SetMixerVolume(string parameterName, int percent)
    {
        if (percent <= 0)
        {
            audioMixer.SetFloat(parameterName, -80f);
            return;
        }

        // The curve is logarithmic: 100 gives 0 dB and 50 gives about -6 dB. Zero is handled above
        // because Log10(0) is negative infinity.
        float dB = Mathf.Log10(percent / 100f) * 20f;
        audioMixer.SetFloat(parameterName, dB);
    }
}
