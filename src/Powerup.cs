/*
 * Base power-up asset; ActivatePowerup finds the player, so overrides call it first.
 */
using UnityEngine;

[CreateAssetMenu]
public class Powerup : ScriptableObject
{
    public PlayerInteraction playerInteraction;

    public virtual void ActivatePowerup()
    {
        playerInteraction = FindObjectOfType<PlayerInteraction>();
    }
}
