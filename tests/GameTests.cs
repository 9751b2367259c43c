/*
 * Play tests for the Game scene. Each test loads the scene through Host, drives it with text
 * commands such as touch, wait, key and click, and checks the player's events, PlayerPrefs and the
 * HUD and PauseMenu documents. Find and Ui look up a scene object or a named element, so the names
 * used here must match the scene and its documents. Values stored in PlayerPrefs before Host.Load
 * are what the scene starts from, as the high-score checks show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : PlayTest
{
    [Fact]
    public void PlayerTakesHitsOnlyWhenUnguardedHealsUpToMaxAndDies()
    {
        PlayerPrefs.SetInt("HighScore", 5);
        Host.Load("Game");
        PlayerController player = Find<PlayerController>("Player");
        float health = -1f, cooldown = 0f;
        int finalScore = -1;
        bool dying = false;
        // health stays -1 until OnHealthChanged first fires, which lets the next asserts tell an
        // ignored touch from a hit.
        player.OnHealthChanged += (current, max) => health = current;
        player.OnDamageCooldown += (left, total) => cooldown = left;
        player.OnDeathStarted += () => dying = true;
        player.OnDeathComplete += score => finalScore = score;

        Host.Run("touch Asteroid"); // start protection
        Assert.Equal(-1f, health);
        // After the 3 s start protection a touch costs 20 health, from 100 to 80, and starts the
        // damage cooldown; the time left on it must be between 1 s and damageCooldown.
        Host.Run("wait 3");
        Host.Run("touch Asteroid");
        Assert.Equal(80f, health);
        Assert.InRange(cooldown, 1f, player.damageCooldown);
        Host.Run("touch Asteroid"); // damage cooldown
        Assert.Equal(80f, health);
        // The 1.5 s wait outlasts the cooldown, so the unchanged health after the next touch comes
        // from the 2 s shield alone.
        Host.Run("wait 1.5");
        player.ActivateShield(2f);
        Host.Run("touch Asteroid");
        Assert.Equal(80f, health);
        Host.Run("wait 2");

        // 50 on top of 80 would make 130; the assert shows health is capped at the maximum of 100,
        // and the pack is destroyed on pickup.
        player.healthPickupAmount = 50f;
        Host.Run("touch HealthPack");
        Assert.Equal(100f, health);
        Assert.Null(GameObject.Find("HealthPack"));

        player.obstacleDamage = 1000f;
        Host.Run("touch Asteroid");
        Assert.Equal((0f, true), (health, dying));
        // The high score is already written when death starts, before OnDeathComplete, which
        // arrives about 3 s later with the same score.
        int highScore = PlayerPrefs.GetInt("HighScore");
        Assert.InRange(highScore, 6, 7); // about 6.8 s survived beats the saved 5
        Host.Run("wait 3");
        Assert.Equal(highScore, finalScore);
    }

    [Fact]
    public void HudFollowsScoreHealthTimersPauseAndDeath()
    {
        Host.Load("Game");
        Assert.Equal(("Score: 0", "100/100", "3"), (Ui<Label>("HUD", "ScoreLabel").text, Ui<Label>("HUD", "HealthLabel").text, Ui<Label>("HUD", "ProtectionLabel").text));
        Assert.True(Shown("HUD", "ProtectionIcon"));
        Host.Run("wait 3");
        Assert.False(Shown("HUD", "ProtectionIcon"));
        Assert.Equal("Score: 3", Ui<Label>("HUD", "ScoreLabel").text);

        Host.Run("touch Asteroid");
        Assert.Equal("80/100", Ui<Label>("HUD", "HealthLabel").text);
        Assert.True(Shown("HUD", "CooldownCircle"));
        Host.Run("wait 1.5");
        Assert.False(Shown("HUD", "CooldownCircle"));
        Assert.InRange(Ui<VisualElement>("HUD", "HealthBarMask").style.width.value, 72f, 72.5f);

        Find<PlayerController>("Player").ActivateShield(1f);
        // One 60 Hz frame lets the HUD show the new 1 s shield before the check.
        Time.Frame(1f / 60f);
        Assert.Equal((true, "1"), (Shown("HUD", "ShieldIcon"), Ui<Label>("HUD", "ShieldLabel").text));
        Host.Run("wait 1");
        Assert.False(Shown("HUD", "ShieldIcon"));

        Host.Run("key Escape");
        Assert.Equal((false, true), (Shown("HUD", "PauseIcon"), Shown("HUD", "PlayIcon")));
        Host.Run("key Escape");
        Assert.Equal((true, false), (Shown("HUD", "PauseIcon"), Shown("HUD", "PlayIcon")));

        Find<PlayerController>("Player").obstacleDamage = 1000f;
        Host.Run("touch Asteroid");
        Assert.Equal("Game Over", Ui<Label>("HUD", "HealthLabel").text);
        Host.Run("wait 3");
        Assert.False(Shown("HUD", "ScoreLabel"));
    }

    [Fact]
    public void PauseMenuSlidesInOnEscapeCyclesDifficultyAndShowsGameOver()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        Host.Load("Game");
        Assert.False(Shown("PauseMenu", "root"));

        Host.Run("key Escape");
        // Pausing sets timeScale to 0 at once, while the menu's slide-in, checked by style.right
        // reaching 0, needs the 1.5 s wait.
        Assert.Equal((0f, true), (Time.timeScale, Shown("PauseMenu", "root")));
        Assert.Equal(("Paused", "High Score: 42"), (Ui<Label>("PauseMenu", "Info").text, Ui<Label>("PauseMenu", "HighScoreLabel").text));
        Host.Run("wait 1.5");
        Assert.Equal(0f, Ui<VisualElement>("PauseMenu", "root").style.right.value);

        Assert.Equal("Difficulty: Normal", Ui<Button>("PauseMenu", "DifficultyButton").text);
        Host.Run("click DifficultyButton");
        // Each click steps the difficulty Normal, Hard, Easy and stores its ObstacleCount in
        // PlayerPrefs: 50 for Hard, 20 for Easy.
        Assert.Equal(("Difficulty: Hard", 50f), (Ui<Button>("PauseMenu", "DifficultyButton").text, PlayerPrefs.GetFloat("ObstacleCount")));
        Host.Run("click DifficultyButton");
        Assert.Equal(("Difficulty: Easy", 20f), (Ui<Button>("PauseMenu", "DifficultyButton").text, PlayerPrefs.GetFloat("ObstacleCount")));

        Host.Run("click ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        Host.Run("wait 1.5");
        Assert.False(Shown("PauseMenu", "root"));

        Find<PlayerController>("Player").obstacleDamage = 1000f;
        Host.Run("wait 2");
        // 1.5 s plus 2 s of unpaused play after Resume outlasts the 3 s start protection, so this
        // touch with 1000 damage kills.
        Host.Run("touch Asteroid");
        Host.Run("wait 3");
        Assert.True(Shown("PauseMenu", "root"));
        Assert.Equal(("Game Over", "Score: 3", "Restart"), (Ui<Label>("PauseMenu", "Info").text, Ui<Label>("PauseMenu", "ScoreLabel").text, Ui<Button>("PauseMenu", "ResumeButton").text));
        Assert.False(Shown("PauseMenu", "QuitButton"));
    }

    [Fact]
    public void ShieldsSpawnAwayFromThePlayerAtMostTwoAndTouchingOneShieldsThePlayer()
    {
        Host.Load("Game");
        // A 1 s interval gives 15 chances to spawn, enough to show that the count is held at two.
        Find<ShieldSpawner>("ShieldSpawner").spawnInterval = 1f;
        for (int second = 0; second < 15; second++)
        {
            Host.Run("wait 1");
            Assert.InRange(Object.FindObjectsOfType<ShieldPickup>().Length, 0, 2);
        }
        ShieldPickup[] shields = Object.FindObjectsOfType<ShieldPickup>();
        Assert.Equal(2, shields.Length);
        Assert.All(shields, s => Assert.True(Vector2.Distance(s.transform.position, new Vector2(0f, 0f)) >= 5f));

        bool shielded = false;
        Find<PlayerController>("Player").OnShieldActiveChanged += active => shielded = active;
        // Instantiated shields are named Shield(Clone), so this touch reaches one of the spawned
        // pickups.
        Host.Run("touch Shield(Clone)");
        Assert.True(shielded);
        Assert.Single(Object.FindObjectsOfType<ShieldPickup>());
        Host.Run("wait 10");
        Assert.Equal(2, Object.FindObjectsOfType<ShieldPickup>().Length);
    }
}
