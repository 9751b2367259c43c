// The engine's part, and no more: builds each scene's objects when SceneManager loads it, as a scene
// file would, runs frames at 60 a second, and turns lines on standard input into input:
//   click NAME | set NAME VALUE | key Escape | touch NAME | wait SECONDS
// After each command it prints the active scene, the music and the texts shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;
using ToolkitButton = UnityEngine.UIElements.Button;

public static class Host
{
    /// <summary>
    /// One sixtieth of a second, about 0.0167. Both the frames after each command and the frame
    /// count for wait use it, so wait 1 runs 60 frames.
    /// </summary>
    const float FrameTime = 1f / 60f;

    // The leaderboard's web API, e.g. http://127.0.0.1:5080/api/leaderboard; unset keeps LeaderboardUI's own.
    public static string leaderboardUrl = Environment.GetEnvironmentVariable("LEADERBOARD_URL");

    // Project assets, shared by the scenes.
    public static readonly AudioMixer mixer = new AudioMixer { name = "Mixer" };
    /// <summary>
    /// These assets are made once in static fields, outside any scene, so every rebuilt scene is
    /// handed the same mixer group and clips.
    /// </summary>
    static readonly AudioMixerGroup musicGroup = new AudioMixerGroup { name = "Music" };
    static readonly AudioClip menuMusic = new AudioClip { name = "Menu Theme" };
    static readonly AudioClip gameMusic = new AudioClip { name = "Game Theme" };

    /// <summary>
    /// Holds the objects created by the scene build now running. Add leaves each one inactive until
    /// Build switches them all on together.
    /// </summary>
    static readonly List<GameObject> loading = new List<GameObject>();

    public static void Main()
    {
        bool quit = false;
        // Application.Quit raises quitting, so any call of it during a command ends the loop once
        // that command's state has been printed.
        Application.quitting += () => quit = true;
        // The static constructor has already subscribed Build to sceneLoaded, so this load builds
        // the main menu before the first Show prints it.
        Load("MainMenu");
        Show();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Echoing the command puts each printed state right under the input that produced it.
            Console.WriteLine("> " + line);
            Run(line);
            Show();
        }
        // Closing the game quits it, which also saves PlayerPrefs.
        if (!quit) Application.Quit();
    }

    /// <summary>
    /// Build is subscribed to sceneLoaded here, before Main first runs, so every scene load
    /// rebuilds that scene's objects through this handler, whether it comes from Load or from a
    /// script calling SceneManager.LoadScene.
    /// </summary>
    static Host()
    {
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
    }

    public static void Load(string scene)
    {
        // The load destroys every root object not kept with DontDestroyOnLoad and raises
        // sceneLoaded synchronously, so Build has already run when it returns. The frames that
        // follow then run the new scripts' Start.
        SceneManager.LoadScene(scene);
        Frames();
    }

    // ================= INPUT =================
    public static void Run(string line)
    {
        // The line is split into at most three words, and the last keeps its spaces. For example,
        // "set SubmitName two words" gives verb set, target SubmitName and value "two words"; a
        // missing word becomes null.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.ElementAtOrDefault(0), target = words.ElementAtOrDefault(1), value = words.ElementAtOrDefault(2);
        // Find sees only objects active in the hierarchy, so a control inside a hidden popup or
        // under the prefab holder cannot be targeted.
        GameObject found = target == null ? null : GameObject.Find(target);
        // The cases are tried top to bottom, and the first whose guard holds wins. A uGUI Button
        // of that name is clicked before any UI Toolkit button is looked up, and a verb or target
        // that no guard accepts falls to default.
        switch (verb)
        {
            case "click" when found?.GetComponent<Button>() is Button button:
                button.onClick.Invoke();
                break;
            // Only buttons in the visible part of an active document's tree can match, and the
            // match is on the element's name.
            case "click" when ToolkitButtons().FirstOrDefault(b => b.name == target) is ToolkitButton button:
                button.clicked?.Invoke();
                break;
            case "set" when found?.GetComponent<Slider>() is Slider slider:
                // The invariant culture makes the decimal separator a dot on every machine. A
                // missing or malformed value throws out of Run, and nothing catches it.
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                break;
            case "set" when found?.GetComponent<Toggle>() is Toggle toggle:
                // bool.Parse accepts true or false in any letter case.
                toggle.isOn = bool.Parse(value);
                break;
            case "set" when found?.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown:
                // The number is the option's index, counted from 0 in the order the options were
                // added.
                dropdown.value = int.Parse(value);
                break;
            case "set" when found?.GetComponent<TMP_InputField>() is TMP_InputField field:
                // A missing value empties the field. onEndEdit is then invoked explicitly, so its
                // listeners see a finished edit, as when typing ends.
                field.text = value ?? "";
                field.onEndEdit.Invoke(field.text);
                break;
            case "key":
                // The name must match a KeyCode member. The press is cleared at the end of the
                // next frame, so only the first of the two frames run below sees it in GetKeyDown.
                Input.Press(Enum.Parse<KeyCode>(target));
                break;
            // This needs a Collider2D on the named object and an active Player. Both sides get
            // OnTriggerEnter2D, as an overlap would deliver it: first the player with the touched
            // collider, then the touched object with the player's collider.
            case "touch" when found?.GetComponent<Collider2D>() is Collider2D other && GameObject.Find("Player") is GameObject player:
                player.SendMessage("OnTriggerEnter2D", other);
                found.SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
                break;
            case "wait":
                // Seconds become a whole number of frames: wait 1.5 gives 1.5 / (1/60) = 90
                // frames, while wait 0.005 rounds to 0 and runs none. The two frames after the
                // switch come on top of these.
                for (int i = Mathf.RoundToInt(float.Parse(target, CultureInfo.InvariantCulture) / FrameTime); i > 0; i--)
                    Time.Frame(FrameTime);
                break;
            default:
                // An unmatched command returns before running any frames, so the state printed
                // after it is unchanged.
                Console.WriteLine("nothing to " + line);
                return;
        }
        Frames();
    }

    // The frame that input lands in and the next, by which a loaded scene has set itself up.
    static void Frames()
    {
        // Within a frame, Start runs before Update, and a coroutine started during a frame is not
        // stepped again in that same frame. The second frame therefore lets routines begun in
        // Start or on input get past a first yield return null.
        Time.Frame(FrameTime);
        Time.Frame(FrameTime);
    }

    /// <summary>
    /// Walks the tree in preorder: an element comes before its children, and an element whose
    /// display is None hides its whole subtree.
    /// </summary>
    static IEnumerable<VisualElement> Shown(VisualElement element) =>
        element.style.display == DisplayStyle.None ? Enumerable.Empty<VisualElement>() : element.Children().SelectMany(Shown).Prepend(element);

    /// <summary>
    /// Only documents on active objects are found, so a UI Toolkit view on an inactive object shows
    /// no text and offers no buttons.
    /// </summary>
    static IEnumerable<VisualElement> Toolkit() => Object.FindObjectsOfType<UIDocument>().SelectMany(d => Shown(d.rootVisualElement));

    static IEnumerable<ToolkitButton> ToolkitButtons() => Toolkit().OfType<ToolkitButton>();

    // ================= OUTPUT =================
    static void Show()
    {
        // The first playing source found is reported as the music. If two are playing, which one
        // is printed depends on the object order.
        AudioSource music = Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying);
        // A source with no mixer group prints "on" followed by nothing.
        Console.WriteLine($"[{SceneManager.GetActiveScene().name}] music: {(music == null ? "none" : music.clip.name + " on " + music.outputAudioMixerGroup?.name)}");
        var texts = Object.FindObjectsOfType<TMP_Text>().Select(t => (t.gameObject.name, t.text))
            .Concat(Object.FindObjectsOfType<TMP_InputField>().Select(f => (f.gameObject.name, f.text)))
            .Concat(Toolkit().OfType<TextElement>().Select(t => (t.name, t.text)));
        // Empty texts are skipped and line breaks become spaces, so each text takes exactly one
        // output line.
        foreach (var (name, text) in texts.Where(t => !string.IsNullOrEmpty(t.Item2)))
            Console.WriteLine($"  {name}: {text.Replace("\n", " ")}");
        // Only buttons on active objects are listed, by object name, and the line is left out when
        // there are none.
        Button[] buttons = Object.FindObjectsOfType<Button>();
        if (buttons.Length > 0)
            Console.WriteLine("  buttons: " + string.Join(" ", buttons.Select(b => b.gameObject.name)));
    }

    // ================= SCENES =================
    static void Build(string scene)
    {
        // Emptying the list first means only this scene's objects are woken below.
        loading.Clear();
        // A scene name with no case builds nothing, which leaves an empty scene.
        switch (scene)
        {
            case "MainMenu": BuildMainMenu(); break;
            case "Game": BuildGame(); break;
            case "Settings": BuildSettings(); break;
            case "Leaderboard": BuildLeaderboard(); break;
            case "Shop":
                ShopMenu shop = Add<ShopMenu>("Shop");
                AddButton("Back", shop.QuitShop);
                break;
        }
        // As a scene load does: every object gets its fields first, then wakes.
        foreach (GameObject created in loading) created.SetActive(true);
    }

    static void BuildMainMenu()
    {
        // Every field is filled while the objects are still inactive, so the scripts already see
        // their values when Build wakes them.
        MainMenu menu = Add<MainMenu>("MainMenu");
        menu.versionText = Add<TextMeshProUGUI>("Version");
        AddButton("Play", menu.PlayGame);
        AddButton("Settings", menu.OpenSettings);
        AddButton("Shop", menu.OpenShop);
        AddButton("Credits", menu.OpenCredits);
        // Both leaderboard buttons call the same handler, and the menu is also handed their
        // objects.
        menu.LeaderboardWin = AddButton("LeaderboardWin", menu.OpenLeaderboard).gameObject;
        menu.LeaderboardWeb = AddButton("LeaderboardWeb", menu.OpenLeaderboard).gameObject;
        menu.QuitButton = AddButton("Quit", menu.QuitGame).gameObject;

        // Only this build creates an AudioManager. It is given both clips and the Music group.
        AudioManager audio = Add<AudioManager>("AudioManager");
        audio.menuMusic = menuMusic;
        audio.gameMusic = gameMusic;
        audio.musicMixerGroup = musicGroup;
        Add<AudioApplier>("AudioApplier").audioMixer = mixer;
        Add<GraphicsApplier>("GraphicsApplier");
    }

    static void BuildGame()
    {
        PlayerController player = Add<PlayerController>("Player");
        // The player needs its own Collider2D because touch passes that collider to the touched
        // object.
        player.gameObject.AddComponent<Collider2D>();

        Camera camera = Add<Camera>("Main Camera");
        // The MainCamera tag is what makes Camera.main find this camera. At z = -10 it sits in
        // front of the scene, and screen points are measured from its x and y.
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        // The shake controller sits on the camera's object, and that same component is the one the
        // graphics applier is given.
        Add<GraphicsApplier>("GraphicsApplier").shakeController = camera.gameObject.AddComponent<ScreenShakeController>();
        Add<AudioApplier>("AudioApplier").audioMixer = mixer;

        HUD hud = Add<HUD>("HUD");
        hud.player = player;
        // The HUD and the pause menu each get a UIDocument on their own object, reading the view
        // from the UI folder beside the program.
        hud.hudDocument = AddDocument(hud, "HUD.uxml");
        PauseMenu pause = Add<PauseMenu>("PauseMenu");
        pause.player = player;
        pause.pauseDocument = AddDocument(pause, "PauseMenu.uxml");
        pause.difficultyApplicator = Add<DifficultyApplicator>("DifficultyApplicator");

        // A prefab stays out of the running scene, under an inactive holder.
        Transform prefabs = new GameObject("Prefabs").transform;
        // The holder is not in loading, so it stays inactive. Build switches the shield below on,
        // but it never wakes. Clones copy that active flag and wake when spawned under an active
        // parent or none.
        prefabs.gameObject.SetActive(false);
        GameObject shield = Add<ShieldPickup>("Shield", prefabs).gameObject;
        shield.AddComponent<Collider2D>();
        ShieldSpawner spawner = Add<ShieldSpawner>("ShieldSpawner");
        spawner.player = player.transform;
        spawner.shieldPrefab = shield;

        // These are plain tagged colliders with no script, so touching them runs only the player's
        // tag checks: Obstacle damages and HealthPickup heals.
        Collider2D obstacle = Add<Collider2D>("Asteroid");
        obstacle.gameObject.tag = "Obstacle";
        obstacle.transform.position = new Vector3(8f, 0f, 0f);
        Collider2D pickup = Add<Collider2D>("HealthPack");
        pickup.gameObject.tag = "HealthPickup";
        pickup.transform.position = new Vector3(-8f, 4f, 0f);
    }

    static void BuildSettings()
    {
        SettingsMenu menu = Add<SettingsMenu>("SettingsMenu");
        menu.gameplayPanel = Add<RectTransform>("GameplayPanel").gameObject;
        menu.difficultyPanel = Add<RectTransform>("DifficultyPanel").gameObject;
        menu.graphicsPanel = Add<RectTransform>("GraphicsPanel").gameObject;
        menu.audioPanel = Add<RectTransform>("AudioPanel").gameObject;
        menu.gameplayButton = AddButton("GameplayTab", menu.OnGameplayTab);
        menu.difficultyButton = AddButton("DifficultyTab", menu.OnDifficultyTab);
        menu.graphicsButton = AddButton("GraphicsTab", menu.OnGraphicsTab);
        menu.audioButton = AddButton("AudioTab", menu.OnAudioTab);
        Button[] tabs = { menu.gameplayButton, menu.difficultyButton, menu.graphicsButton, menu.audioButton };
        for (int i = 0; i < tabs.Length; i++)
            tabs[i].transform.position = new Vector3(-300f, 200f - 60f * i, 0f);
        menu.selectionBar = Add<RectTransform>("SelectionBar");
        AddButton("Back", menu.QuitSettings);

        Transform panel = menu.gameplayPanel.transform;
        GameplaySettingsUI gameplay = Add<GameplaySettingsUI>("GameplaySettings", panel);
        (gameplay.obstacleCountSlider, gameplay.obstacleCountValue) = (AddSlider("ObstacleCount", 40f, panel), Add<TextMeshProUGUI>("ObstacleCountValue", panel));
        (gameplay.obstacleSpeedSlider, gameplay.obstacleSpeedValue) = (AddSlider("ObstacleSpeed", 10f, panel), Add<TextMeshProUGUI>("ObstacleSpeedValue", panel));
        (gameplay.spawnRateSlider, gameplay.spawnRateValue) = (AddSlider("SpawnRate", 1f, panel), Add<TextMeshProUGUI>("SpawnRateValue", panel));
        (gameplay.rotationSpeedSlider, gameplay.rotationSpeedValue) = (AddSlider("RotationSpeed", 0.3f, panel), Add<TextMeshProUGUI>("RotationSpeedValue", panel));
        // The Save button's label is a text child created after the button, and its text starts as
        // Save.
        gameplay.saveButtonText = Add<TextMeshProUGUI>("SaveText", AddButton("Save", gameplay.SaveValues, panel).transform);
        gameplay.saveButtonText.text = "Save";

        panel = menu.difficultyPanel.transform;
        DifficultyManager difficulty = Add<DifficultyManager>("DifficultyManager", panel);
        difficulty.obstacleCountSlider = AddSlider("PresetObstacleCount", 0f, panel);
        difficulty.obstacleSpeedSlider = AddSlider("PresetObstacleSpeed", 0f, panel);
        difficulty.spawnRateSlider = AddSlider("PresetSpawnRate", 0f, panel);
        difficulty.rotationSpeedSlider = AddSlider("PresetRotationSpeed", 0f, panel);
        // AddCheckmark puts a text child under each preset button; for Easy it is EasyCheck,
        // reading "✓ Easy".
        difficulty.easyCheckmark = AddCheckmark(AddButton("Easy", difficulty.ApplyEasy, panel));
        difficulty.normalCheckmark = AddCheckmark(AddButton("Normal", difficulty.ApplyNormal, panel));
        difficulty.hardCheckmark = AddCheckmark(AddButton("Hard", difficulty.ApplyHard, panel));

        panel = menu.graphicsPanel.transform;
        GraphicsSettings graphics = Add<GraphicsSettings>("GraphicsSettings", panel);
        // Resolution gets no options from this build, unlike the other two dropdowns.
        graphics.resolutionDropdown = AddDropdown("Resolution", graphics.OnResolutionChanged, panel);
        graphics.windowModeDropdown = AddDropdown("WindowMode", graphics.OnWindowModeChanged, panel, "Windowed", "Borderless", "Fullscreen");
        // Framerate indices run from 0 to 5, so set Framerate 2 picks 120 and set Framerate 5
        // picks Unlimited.
        graphics.framerateDropdown = AddDropdown("Framerate", graphics.OnFramerateChanged, panel, "30", "60", "120", "144", "240", "Unlimited");
        // The toggle and slider listeners are wired here, while the dropdowns get theirs inside
        // AddDropdown.
        graphics.vsyncToggle = Add<Toggle>("VSync", panel);
        graphics.vsyncToggle.onValueChanged.AddListener(graphics.OnVSyncChanged);
        graphics.screenShakeSlider = AddSlider("ScreenShake", 1f, panel);
        graphics.screenShakeSlider.onValueChanged.AddListener(graphics.OnScreenShakeChanged);

        panel = menu.audioPanel.transform;
        AudioSettings audio = Add<AudioSettings>("AudioSettings", panel);
        audio.audioMixer = mixer;
        (audio.masterSlider, audio.masterInput) = (AddSlider("Master", 0f, panel), Add<TMP_InputField>("MasterInput", panel));
        (audio.musicSlider, audio.musicInput) = (AddSlider("Music", 0f, panel), Add<TMP_InputField>("MusicInput", panel));
        (audio.sfxSlider, audio.sfxInput) = (AddSlider("SFX", 0f, panel), Add<TMP_InputField>("SFXInput", panel));
    }

    static void BuildLeaderboard()
    {
        LeaderboardUI board = Add<LeaderboardUI>("Leaderboard");
        // When LEADERBOARD_URL is set, both API addresses are built from it by appending /scores
        // and /myscore. Otherwise the script's own values stay.
        if (leaderboardUrl != null)
            (board.apiScores, board.apiMyScore) = (leaderboardUrl + "/scores", leaderboardUrl + "/myscore");

        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        // The row prefab lies under an inactive holder, with three text children named PlaceText,
        // NameText and ScoreText.
        board.rowPrefab = Add<RectTransform>("Row", prefabs).gameObject;
        foreach (string column in new[] { "PlaceText", "NameText", "ScoreText" })
            Add<TextMeshProUGUI>(column, board.rowPrefab.transform);
        board.contentParent = Add<RectTransform>("Content");

        // The popups are made directly rather than through Add, so they are not in loading and
        // stay inactive after Build. Their children are switched on but wake only when a popup is
        // activated, and until then Find cannot reach their buttons.
        board.submitPopup = new GameObject("SubmitPopup", typeof(RectTransform));
        board.submitPopup.SetActive(false);
        Transform popup = board.submitPopup.transform;
        board.submitNameInput = Add<TMP_InputField>("SubmitName", popup);
        board.submitPasswordInput = Add<TMP_InputField>("SubmitPassword", popup);
        board.submitFeedbackText = Add<TextMeshProUGUI>("SubmitFeedback", popup);
        AddButton("Submit", board.SubmitScore, popup);
        AddButton("CloseSubmit", board.CloseSubmitPopup, popup);

        board.myScorePopup = new GameObject("MyScorePopup", typeof(RectTransform));
        board.myScorePopup.SetActive(false);
        popup = board.myScorePopup.transform;
        board.myScoreNameInput = Add<TMP_InputField>("MyScoreName", popup);
        board.myScorePasswordInput = Add<TMP_InputField>("MyScorePassword", popup);
        board.myScoreFeedbackText = Add<TextMeshProUGUI>("MyScoreFeedback", popup);
        AddButton("GetMyScore", board.GetMyScore, popup);
        AddButton("CloseMyScore", board.CloseMyScorePopup, popup);

        AddButton("OpenSubmit", board.OpenSubmitPopup);
        AddButton("OpenMyScore", board.OpenMyScorePopup);
        AddButton("Refresh", board.LoadLeaderboard);
        AddButton("Back", board.BackToMenu);
    }

    // ================= SCENE OBJECTS =================
    // A scene object that wakes when the scene has been built.
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        // Every object gets a RectTransform and starts inactive, so Awake and OnEnable wait until
        // Build switches it on.
        var created = new GameObject(name, typeof(RectTransform));
        created.SetActive(false);
        // Parenting moves the object from the roots to the parent's children; with a null parent
        // it stays a root.
        created.transform.parent = parent;
        loading.Add(created);
        // Asking for a RectTransform returns the object's existing transform instead of adding a
        // second one.
        return typeof(T) == typeof(RectTransform) ? (T)(Component)created.transform : created.AddComponent<T>();
    }

    static Button AddButton(string name, UnityAction onClick, Transform parent = null)
    {
        Button button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static GameObject AddCheckmark(Button button)
    {
        TextMeshProUGUI mark = Add<TextMeshProUGUI>(button.gameObject.name + "Check", button.transform);
        mark.text = "✓ " + button.gameObject.name;
        return mark.gameObject;
    }

    static Slider AddSlider(string name, float value, Transform parent)
    {
        Slider slider = Add<Slider>(name, parent);
        // The value is set while the slider is inactive, before any script that uses it wakes.
        slider.value = value;
        return slider;
    }

    static TMP_Dropdown AddDropdown(string name, UnityAction<int> onChanged, Transform parent, params string[] options)
    {
        TMP_Dropdown dropdown = Add<TMP_Dropdown>(name, parent);
        // Options keep their given order, so dropdown value i names options[i].
        dropdown.AddOptions(options.ToList());
        dropdown.onValueChanged.AddListener(onChanged);
        return dropdown;
    }

    static UIDocument AddDocument(Component owner, string view)
    {
        UIDocument document = owner.gameObject.AddComponent<UIDocument>();
        // The path is resolved against the program's base folder, so HUD.uxml is read from
        // UI/HUD.uxml there.
        document.visualTreeAsset = VisualTreeAsset.Load(Path.Combine(AppContext.BaseDirectory, "UI", view));
        return document;
    }
}
