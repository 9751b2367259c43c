/*
 * Checks the main menu, the shared music player, saved volume and graphics prefs, camera shake,
 * the shop, a dropdown sample and JsonHelper. Most tests load a scene through Host, act on it with
 * Host.Run commands or direct method calls, then read the active scene, Time.timeScale,
 * PlayerPrefs, the mixer or object state. The dropdown and JSON tests build their objects directly
 * and need no scene.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : PlayTest
{
    [Fact]
    public void MainMenuShowsTheWindowsButtonsAndEachButtonLoadsItsScene()
    {
        Host.Load("MainMenu");
        // On this build only the Windows leaderboard button is active, and the version label ends
        // in "Win".
        Assert.Null(GameObject.Find("LeaderboardWeb"));
        Assert.NotNull(GameObject.Find("LeaderboardWin"));
        Assert.Equal("v1.0.0 - Win", Text("Version"));

        // The menu is reloaded before each click because every button here leaves the main menu.
        foreach (var (button, scene) in new[] { ("Play", "Game"), ("Settings", "Settings"), ("Shop", "Shop"), ("Credits", "Credits"), ("LeaderboardWin", "Leaderboard") })
        {
            Host.Load("MainMenu");
            Host.Run("click " + button);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }

        Host.Load("MainMenu");
        MainMenu menu = Find<MainMenu>("MainMenu");
        menu.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        menu.ResumeGame();
        Assert.Equal(1f, Time.timeScale);

        // A handler on Application.quitting records whether Quit really quits; it is removed
        // before the assert so it cannot outlive this test.
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Host.Run("click Quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void OneAudioManagerPlaysEachScenesMusicThroughTheMusicGroup()
    {
        Host.Load("MainMenu");
        // Single() fails unless exactly one AudioSource exists, so each check also shows that
        // changing scenes neither adds a second music player nor drops the first.
        AudioSource music = Object.FindObjectsOfType<AudioSource>().Single();
        Assert.Equal(("Menu Theme", "Music", true), (music.clip.name, music.outputAudioMixerGroup.name, music.isPlaying));

        Host.Run("click Play");
        // Assert.Same shows the very same source survived the switch to Game and only its clip
        // changed.
        Assert.Same(music, Object.FindObjectsOfType<AudioSource>().Single());
        Assert.Equal("Game Theme", music.clip.name);

        Host.Load("MainMenu");
        Assert.Same(music, Object.FindObjectsOfType<AudioSource>().Single());
        Assert.Equal("Menu Theme", music.clip.name);
    }

    [Fact]
    public void SavedVolumesAndTheirDefaultsAreSetOnTheMixer()
    {
        // Music is saved at 0 while Master and SFX are left unset. Master's default therefore
        // gives 0 dB and SFX's 0.8 gives 20·log10(0.8), about -1.94 dB. A level of 0 maps to -80
        // dB.
        PlayerPrefs.SetInt("Audio_Music", 0);
        Host.Load("MainMenu");
        Assert.Equal(0f, Volume("MasterVolume"));
        Assert.Equal(-80f, Volume("MusicVolume"));
        Assert.Equal(20f * MathF.Log10(0.8f), Volume("SFXVolume"), 4);
    }

    [Fact]
    public void SavedGraphicsAreAppliedWhenTheGameLoads()
    {
        // Every graphics pref is saved before the Game scene loads, so the asserts show each one
        // applied on load.
        PlayerPrefs.SetInt("WindowMode", 0);
        PlayerPrefs.SetInt("ResolutionWidth", 1280);
        PlayerPrefs.SetInt("ResolutionHeight", 720);
        PlayerPrefs.SetInt("VSync", 0);
        PlayerPrefs.SetInt("Framerate", 60);
        PlayerPrefs.SetFloat("ScreenShake", 0.4f);
        Host.Load("Game");

        Assert.Equal((FullScreenMode.Windowed, 1280, 720), (Screen.fullScreenMode, Screen.width, Screen.height));
        Assert.Equal((0, 60), (QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.Equal(0.4f, Find<ScreenShakeController>("Main Camera").shakeIntensity);
    }

    [Fact]
    public void ShakeMovesTheCameraWithinItsIntensityThenPutsItBack()
    {
        Host.Load("Game");
        ScreenShakeController shake = Find<ScreenShakeController>("Main Camera");
        Vector3 home = shake.transform.localPosition;

        shake.Shake();
        // After one 60 fps frame the camera has moved by a non-zero amount no larger than a tenth
        // of the shake intensity, measured in x and y only because Vector2.Distance drops z.
        Time.Frame(1f / 60f);
        float offset = Vector2.Distance(shake.transform.localPosition, home);
        Assert.InRange(offset, 1e-4f, shake.shakeIntensity * 0.1f);

        // Once the shake has run out, the camera is back exactly at its starting position.
        Host.Run("wait 0.3");
        Assert.Equal(home, shake.transform.localPosition);
    }

    [Fact]
    public void ShopGoesBackToTheMenuAndSetsTheTimeScale()
    {
        Host.Load("Shop");
        ShopMenu shop = Find<ShopMenu>("Shop");
        shop.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        shop.ResumeGame();
        Assert.Equal(1f, Time.timeScale);

        Host.Run("click Back");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAnErrorWithoutAChoice()
    {
        // No scene is loaded here, so the sample's private fields are wired by reflection to
        // freshly created text and dropdown components.
        var sample = new GameObject("Sample").AddComponent<DropdownSample>();
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        var plain = new GameObject("Plain").AddComponent<TMP_Dropdown>();
        var withPlaceholder = new GameObject("WithPlaceholder").AddComponent<TMP_Dropdown>();
        foreach (var (field, value) in new (string, object)[] { ("text", text), ("dropdownWithoutPlaceholder", plain), ("dropdownWithPlaceholder", withPlaceholder) })
            typeof(DropdownSample).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sample, value);

        // A value of -1 on the placeholder dropdown means no choice, which gives the error text.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);

        plain.value = 1;
        withPlaceholder.value = 2;
        sample.OnButtonClick();
        // The plain dropdown's value is listed first, then the placeholder dropdown's.
        Assert.Equal("Selected values:\n1 - 2", text.text);
    }

    [Fact]
    public void JsonHelperParsesATopLevelArrayOfRows()
    {
        // JsonHelper reads a bare top-level JSON array into ScoreEntry rows, and "[]" yields an
        // empty array.
        LeaderboardUI.ScoreEntry[] rows = JsonHelper.FromJson<LeaderboardUI.ScoreEntry>(
            "[{\"place\":1,\"name\":\"ann\",\"score\":90},{\"place\":2,\"name\":\"bo\",\"score\":40}]");
        Assert.Equal(new[] { "1 ann 90", "2 bo 40" }, rows.Select(r => $"{r.place} {r.name} {r.score}"));
        Assert.Empty(JsonHelper.FromJson<LeaderboardUI.ScoreEntry>("[]"));
    }
}
