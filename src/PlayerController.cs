/*
 * Tracks the player's health, score, timed protections and pause state, and reports every change
 * through C# events. Start raises the first health, score and protection values, so a listener
 * that subscribes later misses them. Update advances the score and the three countdowns in scaled
 * time, and trigger contacts with Obstacle or HealthPickup objects change health. At zero health
 * the Die coroutine saves a higher HighScore and raises OnDeathComplete after
 * deathAnimationDuration. Pausing sets Time.timeScale to 0, which freezes all of this counting.
 */
using UnityEngine;
using System;
using System.Collections;

public class PlayerController : MonoBehaviour
{
    [Header("Health")]
    public float maxHealth = 100f;
    public float obstacleDamage = 20f;
    public float damageCooldown = 1.5f;
    public float healthPickupAmount = 20f;

    [Header("Protection")]
    public float startProtection = 3f;

    [Header("Death")]
    // Matches the length of the HUD's death animation.
    public float deathAnimationDuration = 3f;

    // ================= EVENTS =================
    public event Action<int> OnScoreChanged;
    public event Action<float, float> OnHealthChanged;
    public event Action<float, float> OnDamageCooldown;
    public event Action<float, bool> OnProtectionUpdated;
    public event Action<Vector3, float> OnHealthPickup;
    public event Action OnDeathStarted;
    public event Action<int> OnDeathComplete;
    public event Action<bool> OnShieldActiveChanged;
    public event Action<float> OnShieldTimerUpdated;
    public event Action<bool> OnPauseToggled;

    // State
    float health;
    float survivedTime;
    int score;
    float protectionLeft;
    float cooldownLeft;
    float shieldLeft;
    bool isPaused;
    bool isDead;

    void Start()
    {
        health = maxHealth;
        score = 0;
        protectionLeft = startProtection;

        OnHealthChanged?.Invoke(health, maxHealth);
        OnScoreChanged?.Invoke(score);
        OnProtectionUpdated?.Invoke(protectionLeft, protectionLeft > 0f);
    }

    void Update()
    {
        if (isDead)
            return;

        // Update still runs while timeScale is 0, so Escape can also resume the game.
        if (Input.GetKeyDown(KeyCode.Escape))
            TogglePause();

        // The score counts whole seconds survived in scaled time, so a pause stops it.
        survivedTime += Time.deltaTime;
        // The cast truncates, so at 2.99 s the score stays 2. The event fires once, on the frame
        // survivedTime passes 3.
        if ((int)survivedTime != score)
        {
            score = (int)survivedTime;
            OnScoreChanged?.Invoke(score);
        }

        protectionLeft = CountDown(protectionLeft, left => OnProtectionUpdated?.Invoke(left, left > 0f));
        cooldownLeft = CountDown(cooldownLeft, left => OnDamageCooldown?.Invoke(left, damageCooldown));

        if (shieldLeft > 0f)
        {
            shieldLeft = CountDown(shieldLeft, left => OnShieldTimerUpdated?.Invoke(left));
            // Because this check sits inside the running branch, OnShieldActiveChanged(false)
            // fires only on the frame the shield reaches 0.
            if (shieldLeft <= 0f)
                OnShieldActiveChanged?.Invoke(false);
        }
    }

    // Raises the timer's event each frame it runs, the last time with 0.
    float CountDown(float timeLeft, Action<float> raise)
    {
        if (timeLeft <= 0f)
            return 0f;

        // With 0.01 s left and a frame of 0.0167 s, the time clamps to 0 and the event is raised
        // with 0. After that, the early return keeps it silent.
        timeLeft = Mathf.Max(0f, timeLeft - Time.deltaTime);
        raise(timeLeft);
        return timeLeft;
    }

    // ================= COLLISIONS =================
    void OnTriggerEnter2D(Collider2D other)
    {
        if (isDead)
            return;

        if (other.CompareTag("Obstacle"))
        {
            // While any of the three timers runs, a hit does nothing at all: no damage, no shake
            // and no new cooldown.
            if (protectionLeft > 0f || cooldownLeft > 0f || shieldLeft > 0f)
                return;

            health = Mathf.Max(0f, health - obstacleDamage);
            ScreenShakeController.Instance?.Shake();

            // The killing hit raises no OnHealthChanged and sets no cooldown here; Die reports
            // health 0 instead.
            if (health <= 0f)
            {
                StartCoroutine(Die());
                return;
            }

            OnHealthChanged?.Invoke(health, maxHealth);
            cooldownLeft = damageCooldown;
            OnDamageCooldown?.Invoke(cooldownLeft, damageCooldown);
        }
        else if (other.CompareTag("HealthPickup"))
        {
            // Healing stops at maxHealth, so 90 + 20 gives 100. Even at full health, the pickup is
            // still consumed and both events are raised.
            health = Mathf.Min(maxHealth, health + healthPickupAmount);
            OnHealthChanged?.Invoke(health, maxHealth);
            OnHealthPickup?.Invoke(other.transform.position, healthPickupAmount);
            Destroy(other.gameObject);
        }
    }

    // ================= SHIELD =================
    public void ActivateShield(float duration)
    {
        shieldLeft = duration;
        OnShieldActiveChanged?.Invoke(true);
        OnShieldTimerUpdated?.Invoke(shieldLeft);
    }

    // ================= DEATH =================
    IEnumerator Die()
    {
        // Setting isDead first stops Update, which freezes the score and timers and stops Escape
        // from pausing. It also makes further trigger contacts ignored.
        isDead = true;
        OnHealthChanged?.Invoke(0f, maxHealth);
        OnDeathStarted?.Invoke();

        // Only a strictly higher score replaces the stored best, and it is written out at once.
        if (score > PlayerPrefs.GetInt("HighScore", 0))
        {
            PlayerPrefs.SetInt("HighScore", score);
            PlayerPrefs.Save();
        }

        // Waits for the HUD's death animation.
        yield return new WaitForSeconds(deathAnimationDuration);
        // The wait above counts scaled time, so while the game is paused with timeScale 0 this
        // event is held back.
        OnDeathComplete?.Invoke(score);
    }

    // ================= PAUSE =================
    public void PauseGame()
    {
        // timeScale is forced to 0 even when already paused, but the event fires only on an actual
        // change. ResumeGame mirrors this.
        Time.timeScale = 0f;
        if (isPaused) return;

        isPaused = true;
        OnPauseToggled?.Invoke(true);
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        if (!isPaused) return;

        isPaused = false;
        OnPauseToggled?.Invoke(false);
    }

    public void TogglePause()
    {
        if (isPaused) ResumeGame();
        else PauseGame();
    }
}
