/*
 * Base for the play tests: its constructor clears leftover engine state so each test starts the
 * same way, and its static helpers read objects, texts, UI Toolkit elements and mixer levels by
 * name.
 */
using System;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays scenes as example/Host builds them, from an empty engine and empty PlayerPrefs.
public abstract class PlayTest
{
    protected PlayTest()
    {
        // Destroys every GameObject left behind by an earlier test.
        foreach (GameObject left in Object.FindObjectsOfType<GameObject>())
            Object.Destroy(left);
        Time.timeScale = 1f;
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        // A fixed seed makes values from UnityEngine.Random repeat from run to run.
        UnityEngine.Random.InitState(7);
        // Invariant culture keeps number text such as "10.0" using a dot.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.leaderboardUrl = "http://127.0.0.1:9/api/leaderboard"; // nothing listens there
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Falls back to a TMP_InputField's text when the object has no TMP_Text.
    /// </summary>
    protected static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>()?.text ?? Find<TMP_InputField>(name).text;

    protected static T Ui<T>(string document, string name) where T : VisualElement => Find<UIDocument>(document).rootVisualElement.Q<T>(name);

    protected static bool Shown(string document, string name) => Ui<VisualElement>(document, name).style.display == DisplayStyle.Flex;

    /// <summary>
    /// Returns NaN when GetFloat returns false for the parameter.
    /// </summary>
    protected static float Volume(string parameter) => Host.mixer.GetFloat(parameter, out float value) ? value : float.NaN;
}
