/*
 * Stores one of three difficulty presets in PlayerPrefs so the obstacle and rotation tuning can be
 * read back elsewhere. The chosen index is saved alongside the presets and written to disk
 * immediately.
 */
using UnityEngine;

public class DifficultyApplicator : MonoBehaviour
{
    public void ApplyDifficulty(int diff)
    {
        switch (diff)
        {
            case 0: // EASY
                PlayerPrefs.SetFloat("ObstacleCount", 20f);
                PlayerPrefs.SetFloat("ObstacleSpeed", 5f);
                PlayerPrefs.SetFloat("SpawnRate", 0.6f);
                PlayerPrefs.SetFloat("RotationSpeed", 0.1f);
                break;

            case 1: // MEDIUM
                PlayerPrefs.SetFloat("ObstacleCount", 35f);
                PlayerPrefs.SetFloat("ObstacleSpeed", 10f);
                PlayerPrefs.SetFloat("SpawnRate", 1f);
                PlayerPrefs.SetFloat("RotationSpeed", 0.3f);
                break;

            case 2: // HARD
                PlayerPrefs.SetFloat("ObstacleCount", 50f);
                PlayerPrefs.SetFloat("ObstacleSpeed", 15f);
                PlayerPrefs.SetFloat("SpawnRate", 1.7f);
                PlayerPrefs.SetFloat("RotationSpeed", 0.8f);
                break;
        }

        // This runs for every input. A value outside 0–2 leaves the four tuning keys unchanged but
        // still overwrites Difficulty.
        PlayerPrefs.SetInt("Difficulty", diff);
        // Forces the write now instead of leaving it to application quit.
        PlayerPrefs.Save();
    }
}
