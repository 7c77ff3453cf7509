/*
 * Power-up that multiplies projectile speed by amount + 1 after the base player lookup.
 */
using UnityEngine;

public class SpeedPowerup : Powerup
{
    public float amount;
    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        playerInteraction.AddProjectileProperties(amount, -1, -1, -1, -1);
    }
}
