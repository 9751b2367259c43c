/*
 * Checks the Settings scene: the audio sliders and their text fields, the gameplay sliders and
 * saving, the difficulty presets, the graphics options and the tab bar. Where loading is under
 * test, prefs are set before the scene loads. Tests act through Host.Run commands or SettingsMenu
 * methods. They then compare texts, slider values, PlayerPrefs, mixer levels and which objects are
 * active.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : PlayTest
{
    [Fact]
    public void VolumeSlidersAndFieldsKeepInStepAndSetTheMixer()
    {
        Host.Load("Settings");
        Host.Run("click AudioTab");
        // With no saved prefs the fields show the defaults 100, 70 and 80.
        Assert.Equal(("100", "70", "80"), (Text("MasterInput"), Text("MusicInput"), Text("SFXInput")));

        Host.Run("set Master 50");
        Assert.Equal(("50", 50), (Text("MasterInput"), PlayerPrefs.GetInt("Audio_Master")));
        // Slider values are percentages: 50 becomes 0.5 and then 20·log10(0.5), about -6.02 dB.
        Assert.Equal(20f * MathF.Log10(0.5f), Volume("MasterVolume"), 4);

        Host.Run("set MusicInput abc"); // not a number: the volume stays
        Assert.Equal((70f, 70), (Find<Slider>("Music").value, PlayerPrefs.GetInt("Audio_Music")));
        Assert.Equal(20f * MathF.Log10(0.7f), Volume("MusicVolume"), 4);

        Host.Run("set SFXInput -5"); // out of range: clamped, and silence is -80 dB
        Assert.Equal((0f, 0, -80f), (Find<Slider>("SFX").value, PlayerPrefs.GetInt("Audio_SFX"), Volume("SFXVolume")));
    }

    [Fact]
    public void GameplaySlidersLoadRoundAndSave()
    {
        // SpawnRate 1.26 shows as "1.3" with one decimal but is saved back unchanged as 1.26.
        // ObstacleSpeed has no pref and shows its default 10.0.
        PlayerPrefs.SetFloat("ObstacleCount", 33f);
        PlayerPrefs.SetFloat("SpawnRate", 1.26f);
        Host.Load("Settings");
        Assert.Equal(("33", "10.0", "1.3"), (Text("ObstacleCountValue"), Text("ObstacleSpeedValue"), Text("SpawnRateValue")));
        Assert.Equal(33f, PlayerPrefs.GetFloat("ObstacleCount")); // DifficultyManager.Start keeps it

        Host.Run("set ObstacleCount 45");
        Assert.Equal("45", Text("ObstacleCountValue"));
        Host.Run("click Save");
        Assert.Equal((45f, 1.26f, "Saved"), (PlayerPrefs.GetFloat("ObstacleCount"), PlayerPrefs.GetFloat("SpawnRate"), Text("SaveText")));

        // After the wait the save label goes back from "Saved" to "Save".
        Host.Run("wait 2");
        Assert.Equal("Save", Text("SaveText"));
    }

    [Fact]
    public void DifficultyButtonsStoreTheirPresetMoveTheSlidersAndCheckOne()
    {
        Host.Load("Settings");
        Host.Run("click DifficultyTab");
        Assert.NotNull(GameObject.Find("NormalCheck"));

        // Hard is preset 2 and writes all four of its values to the prefs; Normal's check was
        // showing before any click.
        Host.Run("click Hard");
        Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
        Assert.Equal(new[] { 55f, 15f, 1.7f, 0.8f }, new[] { "ObstacleCount", "ObstacleSpeed", "SpawnRate", "RotationSpeed" }.Select(k => PlayerPrefs.GetFloat(k)));
        Assert.Equal(55f, Find<Slider>("PresetObstacleCount").value);
        // GameObject.Find skips inactive objects, so only the chosen preset's check mark is found.
        Assert.Equal(new[] { "HardCheck" }, new[] { "EasyCheck", "NormalCheck", "HardCheck" }.Where(c => GameObject.Find(c) != null));
    }

    [Fact]
    public void GraphicsListsTheDisplayAndStoresEachChoice()
    {
        PlayerPrefs.SetInt("ResolutionWidth", 1600);
        PlayerPrefs.SetInt("ResolutionHeight", 900);
        PlayerPrefs.SetInt("Framerate", 75);
        Host.Load("Settings");
        // The tab is opened by calling the method because no active GraphicsTab button exists in
        // this scene, as the tabs test checks.
        Find<SettingsMenu>("SettingsMenu").OnGraphicsTab();

        TMP_Dropdown resolution = Find<TMP_Dropdown>("Resolution");
        // The saved 1600x900 matches entry 1 of the listed resolutions.
        Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, resolution.options.Select(o => o.text));
        Assert.Equal(1, resolution.value);
        Assert.Equal(3, Find<TMP_Dropdown>("Framerate").value); // 75 has no entry: 144's is chosen

        // Framerate entry 5 stores -1, and VSync false stores 0.
        foreach (string command in new[] { "set Resolution 0", "set WindowMode 0", "set VSync false", "set Framerate 5", "set ScreenShake 0.5" })
            Host.Run(command);
        Assert.Equal(new[] { 1280, 720, 0, 0, -1 }, new[] { "ResolutionWidth", "ResolutionHeight", "WindowMode", "VSync", "Framerate" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("ScreenShake"));
    }

    [Fact]
    public void TabsShowOnePanelColourTheSelectedTabAndMoveTheBar()
    {
        Host.Load("Settings");
        SettingsMenu menu = Find<SettingsMenu>("SettingsMenu");
        Assert.Null(GameObject.Find("GraphicsTab"));
        AssertSelected(menu, "GameplayPanel", "GameplayTab");

        Host.Run("click AudioTab");
        AssertSelected(menu, "AudioPanel", "AudioTab");
        // The tab that loses selection goes back to the normal colour.
        Assert.Equal(menu.normalColor, Find<Image>("GameplayTab").color);

        Button difficultyTab = Find<Button>("DifficultyTab");
        menu.OnHoverEnter(difficultyTab);
        Assert.Equal(menu.hoverColor, difficultyTab.GetComponent<Image>().color);
        menu.OnHoverExit(difficultyTab);
        Assert.Equal(menu.normalColor, difficultyTab.GetComponent<Image>().color);
        // Hovering the selected tab keeps its selected colour instead of the hover colour.
        menu.OnHoverEnter(Find<Button>("AudioTab"));
        Assert.Equal(menu.selectedColor, Find<Image>("AudioTab").color);

        Host.Run("click Back");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Asserts that only the given panel is active, that its tab has the selected colour and that
    /// the selection bar sits at the tab's height.
    /// </summary>
    static void AssertSelected(SettingsMenu menu, string panel, string tab)
    {
        string[] panels = { "GameplayPanel", "DifficultyPanel", "GraphicsPanel", "AudioPanel" };
        Assert.Equal(new[] { panel }, panels.Where(p => GameObject.Find(p) != null));
        Assert.Equal(menu.selectedColor, Find<Image>(tab).color);
        Assert.Equal(Find<Transform>(tab).position.y, menu.selectionBar.position.y);
    }
}
