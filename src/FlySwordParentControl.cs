using UnityEngine;

/// <summary>
/// A flying sword beside the player. The statics are shared by every sword, and GameManager.Restart
/// puts them back.
/// </summary>
public class FlySwordParentControl : MonoBehaviour
{
    public static float damage = 3;
    public static float cooldown = 7;
    public static float detectDistance = 7;
    public static int index = 0;
    public static int swordLevel = 0;
    public static float moveSpeed = 4f;

    private Vector3 homePosition;
    private float timer;

    void OnEnable()
    {
        // Each sword takes the next place beside the player: left and right, then further back.
        homePosition = new Vector3(index % 2 == 0 ? -0.6f : 0.6f, 1f, -0.5f * (index / 2));
        timer = 0;
    }

    /// <summary>
    /// Multiplies each stat by (1 + amount), as AddProjectileProperties does, so 0 leaves it.
    /// </summary>
    public static void AddSwordProperties(float damage, float cooldown, float detectDistance)
    {
        FlySwordParentControl.damage *= damage + 1;
        FlySwordParentControl.cooldown *= cooldown + 1;
        FlySwordParentControl.detectDistance *= detectDistance + 1;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        Transform target = timer >= cooldown ? FindTarget() : null;
        if(target == null)
        {
            transform.localPosition = homePosition;
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, target.position, moveSpeed * Time.deltaTime);
    }

    private Transform FindTarget()
    {
        Transform nearest = null;
        float nearestDistance = 0;
        foreach(PlateControl plate in FindObjectsOfType<PlateControl>())
        {
            float distance = Vector3.Distance(transform.position, plate.transform.position);
            if(distance <= detectDistance && (nearest == null || distance < nearestDistance))
            {
                nearest = plate.transform;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    public void OnHit()
    {
        transform.localPosition = homePosition;
        timer = 0;
    }
}
