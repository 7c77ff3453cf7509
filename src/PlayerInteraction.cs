/*
 * Holds the player's health, score and bow stats, and fires arrows. Update refreshes the UI,
 * deriving the score from distance travelled, and renews the boss at score milestones.
 * ShootProjectile spawns pooled arrows with the current index, range, speed and damage. Gates and
 * power-ups change these values through AddProjectileProperties, AddAnimatorSpeed and AddHealth.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class PlayerInteraction : MonoBehaviour
{
    public static int bowClass = -1;
    public static int bowLevel = -1;
    public GameObject projectilePrefab;
    private Transform shootPos;
    public int health = 1;
    public TMP_Text healthText;
    private float projectileSpeed = 6;
    private float projectileDuration = 2;
    private float projectileDamage = 2;
    private int projectileIndex;

    public Text popText;

    private Animator animator;

    private float animationSpeed = 1;

    public Transform bowParent;

    private ObjectPooler objectPooler;
    
    public int projectileCount = 7;

    public Text scoreText;

    public GameObject upgradePanel;

    public PlateControl bossControl;

    public int score = 0;
    private int bossScore = -1;
    void Awake()
    {
        objectPooler = FindObjectOfType<ObjectPooler>();
        animator = transform.GetChild(0).GetComponent<Animator>();
    }

    // Start is called before the first frame update
    void Start()
    {
        shootPos = transform.GetChild(2);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
        // The boss renews once at score 0 and once at each later multiple of 120, though the score
        // stays there for several frames.
        if(score % 120 == 0 && score != bossScore)
        {
            bossScore = score;
            bossControl.Initialize();
        }
    }
    public void EnableUpgradePanel()
    {
        upgradePanel.SetActive(true);
    }
    private void UpdateUI()
    {
        healthText.text = health.ToString();

        // Score is the z position minus 12, truncated, so it is negative before z = 12.
        score = (int)(transform.position.z - 12);
        scoreText.text = "分数:"+ score;
    }

    public void ShootProjectile()
    {
        GameObject projectile = objectPooler.SpawnFromPool("Projectile", shootPos.position, Quaternion.identity);
        projectile.GetComponent<ProjectileControl>().Initialize(projectileIndex, projectileDuration, projectileSpeed, projectileDamage);

        // The first arrow flies straight ahead. Each extra arrow is aimed at a point 60 units
        // ahead, offset sideways in alternating steps: for i = 0 to 5 the offsets are +1, −1, +2,
        // −2, +3, −3.
        int projectileCountToSpawn = projectileCount - 1;
        for(int i = 0; i < projectileCountToSpawn; i++)
        {                                                                             
            projectile  = objectPooler.SpawnFromPool("Projectile", shootPos.position, Quaternion.identity);
            projectile.GetComponent<ProjectileControl>().Initialize(projectileIndex, projectileDuration, projectileSpeed, projectileDamage);

            projectile.transform.LookAt(projectile.transform.position + Vector3.forward * 60 + (i%2 == 0? 1 : -1) * (i%2 == 0? i+2 : i+1)/2 * Vector3.right);
        }
        
                
    }
    public void UpdateTextPop(string txt, Color color)
    {
        popText.gameObject.SetActive(true);
        popText.text = txt;
        popText.color = color;
    }
    public void UpdateBowMesh()
    {
        // Class 0 level 0 selects child 1, and class 1 level 2 selects child 7. With both at -1
        // the index is -4, which matches no child, so every bow child is hidden. The same index
        // also becomes the projectile index.
        int toSelect = 1 + bowClass*4+bowLevel;

        projectileIndex = toSelect;
        for(int i = 0; i < bowParent.childCount; i++)
        {
            if(i == toSelect)
            {
                bowParent.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                bowParent.GetChild(i).gameObject.SetActive(false);
            }
        }

    }
    public void AddProjectileProperties(float speed, int index, float duration, float damage, float count)
    {
        // A value of -1 leaves that setting unchanged. Other values multiply the setting by amount
        // + 1, so repeated gates compound: two 10% damage gates turn 2 into 2 × 1.1 × 1.1 = 2.42.
        if(speed != -1)
        {
            projectileSpeed *= speed + 1;
        }
        if(index != -1)
        {
            projectileIndex = index;
        }
        if(duration != -1)
        {
            projectileDuration *= duration + 1;
        }
        if(damage != -1)
        {
            projectileDamage *= damage + 1;
        }
    }
    public void AddAnimatorSpeed(float amount)
    {
        animationSpeed *= amount + 1;
        animator.speed = animationSpeed;
    }
    public void AddHealth(float amount)
    {
        // The amount is truncated toward zero before it is added.
        health += (int)amount;
    }
}
