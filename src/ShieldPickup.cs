/*
 * Gives a touching player a shield with a random value from 15 to 30, then fires onDespawn and
 * destroys itself.
 */
using UnityEngine;
using System;

public class ShieldPickup : MonoBehaviour
{
    public Action onDespawn;
    private void OnTriggerEnter2D(Collider2D other)
    {
        PlayerController player = other.GetComponent<PlayerController>();
        if (player == null)
            return;
        
        player.ActivateShield(UnityEngine.Random.Range(15f, 30f));
        onDespawn?.Invoke();
        Destroy(gameObject);
    }
}
