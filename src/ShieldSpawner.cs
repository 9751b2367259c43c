/*
 * Periodically places shield pickups at random map positions away from the player, never more than
 * maxShieldsOnField at once. currentShields is raised on spawn and lowered through each pickup's
 * onDespawn callback, whether the shield is collected or times out after 30 seconds.
 */
using UnityEngine;
using System.Collections;

public class ShieldSpawner : MonoBehaviour
{
    public GameObject shieldPrefab;
    public Transform player;

    public float safeRadius = 5f;
    public float spawnInterval = 20f;
    public int maxShieldsOnField = 2;
    private float timer;
    private int currentShields = 0;

    void Update()
    {
        if (player == null)
            return;

        timer += Time.deltaTime;

        if (timer >= spawnInterval)
        {
            // The timer resets before the roll, so a failed roll or a full field waits another
            // whole interval.
            timer = 0f;

            // 30% chance
            if (UnityEngine.Random.value <= 0.3f)
            {
                if (currentShields < maxShieldsOnField)
                    SpawnShield();
            }
        }
    }

    void SpawnShield()
    {
        Vector2 spawnPos = GetSpawnPosition();

        GameObject shield = Instantiate(shieldPrefab, spawnPos, Quaternion.identity);
        shield.GetComponent<ShieldPickup>().onDespawn = () =>
        {
            currentShields--;
        };

        currentShields++;

        StartCoroutine(AutoDespawn(shield));
    }
    
    IEnumerator AutoDespawn(GameObject obj)
    {
        yield return new WaitForSeconds(30f);
        // A collected shield has already been destroyed, so exiting here avoids decrementing the
        // count twice.
        if (obj == null)
            yield break;
        obj.GetComponent<ShieldPickup>().onDespawn?.Invoke();
        Destroy(obj);
    }

    Vector2 GetSpawnPosition()
    {
        Vector2 pos;
        int safety = 0;

        do
        {
            pos = new Vector2(
                UnityEngine.Random.Range(-75f, 75f),
                UnityEngine.Random.Range(-46f, 46f)
            );

            safety++;
        }
        while (Vector2.Distance(pos, player.position) < safeRadius && safety < 30);

        return pos;
    }
}
