/*
 * Keeps one persistent music player alive across scene loads. The first instance survives, and
 * later copies destroy themselves. Each loaded scene's name picks which looped clip plays through
 * the music mixer group.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public AudioClip menuMusic;
    public AudioClip gameMusic;

    private AudioSource audioSource;
    public AudioMixerGroup musicMixerGroup;

    private static AudioManager instance;

    private void Awake()
    {
        // Any copy that arrives after the first is destroyed before it adds its own source or
        // subscribes, so only one player ever runs.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = musicMixerGroup;
        audioSource.loop = true;

        SceneManager.sceneLoaded += OnSceneLoaded;

        PlayForScene(SceneManager.GetActiveScene().name);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        PlayForScene(scene.name);
    }

    private void PlayForScene(string sceneName)
    {
        if (audioSource == null)
            return;

        AudioClip clip = sceneName switch
        {
            "MainMenu" => menuMusic,
            "Game" => gameMusic,
            _ => null
        };

        // For scenes other than the two named ones, or when the clip is already playing, the
        // current track is left running instead of restarting.
        if (clip == null || audioSource.clip == clip)
            return;

        audioSource.clip = clip;
        audioSource.Play();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
