/*
 * Drives the in-game heads-up display from events that a PlayerController raises: score, health
 * bar, damage cooldown, protection and shield timers, a pickup popup, the death animation and the
 * pause/play icon. Awake looks up named elements in the UIDocument and hides the optional ones,
 * then OnEnable subscribes the handlers and OnDisable removes them. Health events only set
 * targetBarWidth, and Update eases currentBarWidth toward it each frame unless blockHealthLerp is
 * set. Pickup popups share one circle element, so at most one popup coroutine runs, tracked in
 * healthPopupRoutine.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System.Collections;

public class HUD : MonoBehaviour
{
    public PlayerController player;
    public UIDocument hudDocument;

    // UI Elements
    Label scoreLabel;
    VisualElement healthBarMask;
    Label healthLabel;

    VisualElement cooldownCircle;
    Label cooldownHeader;
    Label cooldownLabel;

    VisualElement protectionIcon;
    Label protectionLabel;

    Label shieldLabel;
    VisualElement shieldIcon;

    VisualElement plusHealthCircle;
    Label plusHealthLabel;

    /// <summary>
    /// Bar widths are percentages kept between 8 (empty) and 88 (full), and both start at full.
    /// </summary>
    float targetBarWidth = 88f;
    float currentBarWidth = 88f;

    bool isGameOver = false;
    /// <summary>
    /// While true, Update leaves the bar width alone so the death routine can pin it.
    /// </summary>
    bool blockHealthLerp = false;

    /// <summary>
    /// Holds the running popup so a new pickup can stop it first.
    /// </summary>
    Coroutine healthPopupRoutine;
    Button pauseButton;
    VisualElement pauseIcon;
    VisualElement playIcon;

    void Awake()
    {
        var root = hudDocument.rootVisualElement;

        // Find elements
        scoreLabel = root.Q<Label>("ScoreLabel");
        healthBarMask = root.Q<VisualElement>("HealthBarMask");
        healthLabel = root.Q<Label>("HealthLabel");
        cooldownCircle = root.Q<VisualElement>("CooldownCircle");
        cooldownHeader = root.Q<Label>("CooldownHeader");
        cooldownLabel = root.Q<Label>("CooldownLabel");

        protectionIcon = root.Q<VisualElement>("ProtectionIcon");
        protectionLabel = root.Q<Label>("ProtectionLabel");

        shieldIcon = root.Q<VisualElement>("ShieldIcon");
        shieldLabel = root.Q<Label>("ShieldLabel");


        // Plus-health animation
        plusHealthCircle = root.Q<VisualElement>("PlusHealthCircle");
        plusHealthLabel = root.Q<Label>("PlusHealthLabel");

        // The popup circle stays hidden until HealthPopup shows it.
        plusHealthCircle.style.display = DisplayStyle.None;

        // Start hidden
        cooldownCircle.style.display = DisplayStyle.None;
        protectionIcon.style.display = DisplayStyle.None;
        shieldIcon.style.display = DisplayStyle.None;
        shieldLabel.style.display = DisplayStyle.None;

        pauseButton = root.Q<Button>("PauseButton");
        pauseIcon = root.Q<VisualElement>("PauseIcon");
        playIcon = root.Q<VisualElement>("PlayIcon");

        pauseButton.style.display = DisplayStyle.None;

        // Start state: pause icon shown, play icon hidden
        pauseIcon.style.display = DisplayStyle.Flex;
        playIcon.style.display = DisplayStyle.None;

        if (pauseButton != null)
        {
            // Clicking only asks the player to toggle; the icons swap later, when the player
            // raises OnPauseToggled.
            pauseButton.clicked += () => player.TogglePause();
        }
    }

    void OnEnable()
    {
        // Every subscription here is removed in OnDisable, so a disabled HUD gets no callbacks;
        // player must be assigned before the component is enabled.
        player.OnScoreChanged += HandleScoreChanged;
        player.OnHealthChanged += HandleHealthChanged;
        player.OnDamageCooldown += HandleDamageCooldown;
        player.OnProtectionUpdated += HandleProtectionUpdated;
        player.OnHealthPickup += HandleHealthPickup;
        player.OnDeathStarted += HandleDeathStarted;
        player.OnDeathComplete += HandleDeathComplete;
        player.OnShieldActiveChanged += HandleShieldActive;
        player.OnShieldTimerUpdated += HandleShieldTimer;
        player.OnPauseToggled += HandlePauseIconSwap;
    }

    void OnDisable()
    {
        player.OnScoreChanged -= HandleScoreChanged;
        player.OnHealthChanged -= HandleHealthChanged;
        player.OnDamageCooldown -= HandleDamageCooldown;
        player.OnProtectionUpdated -= HandleProtectionUpdated;
        player.OnHealthPickup -= HandleHealthPickup;
        player.OnDeathStarted -= HandleDeathStarted;
        player.OnDeathComplete -= HandleDeathComplete;
        player.OnShieldActiveChanged -= HandleShieldActive;
        player.OnShieldTimerUpdated -= HandleShieldTimer;
        player.OnPauseToggled -= HandlePauseIconSwap;
    }

    void Update()
    {
        if (!blockHealthLerp)
        {
            // Lerp by deltaTime * 5 closes a fixed fraction of the remaining gap each frame, so
            // the bar eases out. At 60 fps about 8% closes per frame: going from 88 toward 48, the
            // first frame lands near 84.7.
            currentBarWidth = Mathf.Lerp(currentBarWidth, targetBarWidth, Time.deltaTime * 5f);
            healthBarMask.style.width = Length.Percent(currentBarWidth);
        }
    }

    void HandleScoreChanged(int score)
    {
        scoreLabel.text = $"Score: {score}";
    }

    void HandleHealthChanged(float current, float max)
    {
        // Clamp01 keeps overheal or negative health inside the bar range. For example, 30 of 60
        // gives 0.5, so the target is 8 + 40 = 48%.
        float normalized = Mathf.Clamp01(current / max);
        targetBarWidth = 8f + (normalized * 80f);

        // The target width is set before this check, so at zero health the bar still falls to 8
        // while the label switches to text.
        if (current <= 0f)
        {
            isGameOver = true;
            healthLabel.text = "Game Over";
            return;
        }

        // CeilToInt rounds up, so 0.2 health remaining shows as 1 rather than 0.
        healthLabel.text = $"{Mathf.CeilToInt(current)}/{Mathf.CeilToInt(max)}";
    }


    void HandleShieldActive(bool active)
    {
        shieldIcon.style.display = active ? DisplayStyle.Flex : DisplayStyle.None;
        shieldLabel.style.display = active ? DisplayStyle.Flex : DisplayStyle.None;
    }

    void HandleShieldTimer(float timeLeft)
    {
        shieldLabel.text = Mathf.CeilToInt(timeLeft).ToString();
    }

    void HandleDamageCooldown(float timeLeft, float total)
    {
        // Remainders of 0.01 or less count as finished, so a tiny leftover never shows as a
        // lingering 1.
        if (timeLeft > 0.01f)
        {
            cooldownCircle.style.display = DisplayStyle.Flex;
            cooldownHeader.style.display = DisplayStyle.Flex;
            cooldownLabel.text = Mathf.CeilToInt(timeLeft).ToString();
        }
        else
        {
            cooldownCircle.style.display = DisplayStyle.None;
        }
    }


    void HandleProtectionUpdated(float timeLeft, bool active)
    {
        if (!active)
        {
            protectionIcon.style.display = DisplayStyle.None;
            protectionLabel.text = "";
        }
        else
        {
            protectionIcon.style.display = DisplayStyle.Flex;
            protectionLabel.text = Mathf.CeilToInt(timeLeft).ToString();
        }
    }

    void HandleHealthPickup(Vector3 worldPos, float amount)
    {
        // Only one popup may drive the shared circle, so any running popup is stopped and the new
        // run resets position and opacity.
        if (healthPopupRoutine != null)
            StopCoroutine(healthPopupRoutine);

        healthPopupRoutine = StartCoroutine(HealthPopup(worldPos, amount));
    }

    void HandleDeathStarted()
    {
        // Each call starts a new, untracked coroutine.
        StartCoroutine(DeathAnimationRoutine());
    }

    void HandleDeathComplete(int finalScore)
    {
        scoreLabel.style.display = DisplayStyle.None;
    }

    void HandlePauseIconSwap(bool paused)
    {
        if (paused)
        {
            pauseIcon.style.display = DisplayStyle.None;
            playIcon.style.display = DisplayStyle.Flex;
        }
        else
        {
            pauseIcon.style.display = DisplayStyle.Flex;
            playIcon.style.display = DisplayStyle.None;
        }
    }

    IEnumerator DeathAnimationRoutine()
    {
        isGameOver = true;
        blockHealthLerp = true;    // <—— stop Update() from lerping the bar

        // Target and current are both snapped to 8 and the width is written directly, so the bar
        // shows empty at once instead of easing down.
        targetBarWidth = 8f;
        currentBarWidth = 8f;      // <—— instantly lock to low-health width
        healthBarMask.style.width = Length.Percent(8f);

        yield return new WaitForSeconds(0.5f);

        blockHealthLerp = false;   // <—— re-enable lerping
        // Once lerping is re-enabled, Update eases the bar from 8 up toward 88 during the
        // following 0.4 s wait.
        targetBarWidth = 88f;      // flash

        yield return new WaitForSeconds(0.4f);

        // Flashing animation: 6 flashes
        for (int i = 0; i < 6; i++)
        {
            // Six cycles of 0.15 s hidden plus 0.15 s shown take 1.8 s in scaled time.
            healthBarMask.style.display = DisplayStyle.None;   // hide
            yield return new WaitForSeconds(0.15f);
            healthBarMask.style.display = DisplayStyle.Flex;   // show
            yield return new WaitForSeconds(0.15f);
        }
    }

    IEnumerator HealthPopup(Vector3 worldPos, float amount)
    {
        // Prepare UI
        plusHealthCircle.style.display = DisplayStyle.Flex;
        // The amount uses default float formatting, so 25 shows as "+25".
        plusHealthLabel.text = $"+{amount}";

        // --- Convert 3D position to 2D screen UI ---

        Vector2 screenPos = Camera.main.WorldToScreenPoint(worldPos);

        float startX = screenPos.x;
        // Screen coordinates start at the bottom-left, so y is flipped to measure from the top.
        float startY = Screen.height - screenPos.y; // UI positions are top-left
        // The panel can be scaled from the screen, and the target below is in panel coordinates.
        Vector2 start = RuntimePanelUtils.ScreenToPanel(plusHealthCircle.panel, new Vector2(startX, startY));
        startX = start.x;
        startY = start.y;

        // Target = heart in HealthBarMask
        Rect maskBounds = healthBarMask.worldBound;
        // The target is the centre of the mask's worldBound, which is in panel coordinates.
        float targetX = maskBounds.xMin + (maskBounds.width / 2f);
        float targetY = maskBounds.yMin + (maskBounds.height / 2f);

        // Position circle
        plusHealthCircle.style.left = startX;
        plusHealthCircle.style.top = startY;
        plusHealthCircle.style.opacity = 0f;

        // --- FADE + SMALL SCALE POP ---
        float t = 0f;
        // Each phase adds deltaTime times a rate to t. A rate of 4 takes about 0.25 s and a rate
        // of 2 about 0.5 s, so the pop, settle, flight and fade last about 1.25 s in total.
        while (t < 1f)
        {
            t += Time.deltaTime * 4f;
            plusHealthCircle.style.opacity = t;
            float s = Mathf.Lerp(0.8f, 1.2f, t);
            plusHealthCircle.style.scale = new Scale(new Vector2(s, s));
            yield return null;
        }

        // Settle scale back down slightly
        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime * 4f;
            float s = Mathf.Lerp(1.2f, 1f, t);
            plusHealthCircle.style.scale = new Scale(new Vector2(s, s));
            yield return null;
        }

        // --- FLY TOWARD THE MASK HEALTH ICON ---
        t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime * 2f; // flight speed

            // Linear interpolation from the fixed start to the fixed target gives a straight
            // flight at constant speed.
            float x = Mathf.Lerp(startX, targetX, t);
            float y = Mathf.Lerp(startY, targetY, t);

            plusHealthCircle.style.left = x;
            plusHealthCircle.style.top = y;
            yield return null;
        }

        // --- DISAPPEAR ---
        t = 1f;

        // Opacity counts down from 1; the last frame may set a slightly negative value before the
        // circle is hidden.
        while (t > 0f)
        {
            t -= Time.deltaTime * 4f;
            plusHealthCircle.style.opacity = t;
            yield return null;
        }

        plusHealthCircle.style.display = DisplayStyle.None;
        // Clearing the field marks that no popup is running.
        healthPopupRoutine = null;
    }
}
