using UnityEngine;

/// <summary>
/// An arrow from the "Projectile" pool. It flies along its own forward and deactivates itself when
/// its duration is up.
/// </summary>
public class ProjectileControl : MonoBehaviour, IPooledObject
{
    // Plates read the damage of the latest volley when an arrow hits them.
    public static float attackDamage;
    private float duration;
    private float speed;
    private float timer;

    public void OnObjectSpawn()
    {
        timer = 0;
    }

    public void Initialize(int index, float duration, float speed, float damage)
    {
        this.duration = duration;
        this.speed = speed;
        attackDamage = damage;
        // Shows the arrow mesh that matches the bow, as UpdateBowMesh does for bows.
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(transform.forward * Time.deltaTime * speed, Space.World);
        timer += Time.deltaTime;
        if(timer >= duration)
        {
            gameObject.SetActive(false);
        }
    }
}
