using UnityEngine;

public class SpeedPowerup : Powerup
{
    /// <summary>
    /// Calls the base so that playerInteraction is set before use.
    /// </summary>
    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
    }
}
