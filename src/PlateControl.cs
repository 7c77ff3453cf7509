/*
 * Drives one enemy plate, either a regular enemy or the boss. Initialize sets its health from the
 * gate count and, for regular enemies, a random size tier and lane. Hits from projectiles and
 * flying swords lower its health and play a short scale pulse with a hit sound, while touching the
 * player trades health both ways. Update shows the health and calls Defeated once it falls to 0.9
 * or below; Defeated leaves a chest and deactivates the plate until Initialize runs again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlateControl : MonoBehaviour
{
    public TMP_Text healthText;
    private float health = 10;
    private float maxHealth = 10;
    private Vector3 originalScale;
    public float zoomAmount = 0.1f;
    public float zoomSpeed = 0.2f;
    private AudioSource audioSource;
    public AudioClip hitSound;

    private float minPitch = 0.9f;
    private float maxPitch = 1.1f;
    public GameObject chestPrefab;
    private PlayerInteraction playerInteraction;
    private PlayerMovement playerMovement;
    private Transform enemyMesh;
    public bool isBoss = false;
    public bool isTest = false;
    private float damageTaken;
    private float timer = 0;
    private Animator enemyBigAnim;
    
    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        playerInteraction = FindObjectOfType<PlayerInteraction>();
        playerMovement = FindObjectOfType<PlayerMovement>();
        originalScale = transform.localScale;
        // Child 2 holds the meshes. Its children 0 and 1 are the two tier meshes, and the animator
        // is read from child 1.
        enemyMesh = transform.GetChild(2);
        enemyBigAnim = enemyMesh.GetChild(1).GetComponent<Animator>();
        Initialize();
        
        // The test health is set after Initialize so that Initialize does not overwrite it.
        if(isTest)
        {
            health = 1530;
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();

        // The attack animation runs only once more than one boss has been defeated, while the
        // player is still before the boss and less than 40 units away on z. Play is called on
        // every frame the condition holds.
        if(isBoss && gameObject.activeInHierarchy && playerInteraction.transform.position.z < transform.position.z && GameManager.Instance.bossDefeated > 1 && Mathf.Abs(playerInteraction.transform.position.z - transform.position.z) < 40)
        {
            enemyBigAnim.Play("Melee Attack");
        }

        if(health <= 0.9f)
        {
            Defeated();
        }
    }
    private void Defeated()
    {
        if(isBoss == false)
        {
            Instantiate(chestPrefab, transform.position + Vector3.up * 0.8f + Vector3.forward * 0.6f, Quaternion.identity);
            AudioManager.Instance.chestAudio.Play();
            gameObject.SetActive(false);
            
        }
        else
        {
            // bossDefeated raises GameManager's health multiplier and, on the boss's next
            // Initialize, its animator speed.
            GameManager.Instance.bossDefeated++;
            // The boss chest type is 1 when the player is not riding a sword and 2 when they are.
            if(playerMovement.GetRidingSword() == false)
            {
                GameObject obj = Instantiate(chestPrefab, transform.position + Vector3.up * 1.2f + Vector3.forward * 1f, Quaternion.identity);
                obj.transform.localScale *= 1.3f;
                obj.GetComponent<ChestControl>().chestType = 1;
                AudioManager.Instance.chestAudio.Play();
                gameObject.SetActive(false);
                
            }
            else
            {
                GameObject obj =  Instantiate(chestPrefab, transform.position + Vector3.up * 1.2f + Vector3.forward * 1f, Quaternion.identity);
                obj.transform.localScale *= 1.3f;
                obj.GetComponent<ChestControl>().chestType = 2;
                AudioManager.Instance.chestAudio.Play();
                gameObject.SetActive(false);
                
            }
            
        }
    }
    public void Initialize()
    {
        gameObject.SetActive(true);
        if(isBoss == false)
        {
            // The tier sets both toughness and mesh: values above 1 select mesh child 1, and all
            // others select child 0. For example, tier 1.2 with no gates cleared gives 1 × 10 ×
            // 1.2 = 12 health.
            float tier = Random.Range(0.6f, 1.5f);
            int tierIndex = tier > 1 ? 1 : 0;

            for(int i = 0; i < 2; i++)
            {
                if(i == tierIndex)
                {
                    enemyMesh.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    enemyMesh.GetChild(i).gameObject.SetActive(false);
                }
            }

            health = Mathf.Pow(GameManager.healthMultiplier, GameManager.Instance.gateCleared) * maxHealth * tier;
            if(Random.Range(0, 2) == 0)
            {
                // Regular plates move to one of two lanes at x = ±1.1 and a random local z from 2
                // to 16; the boss keeps its position.
                transform.localPosition = new Vector3(1.1f, 0, Random.Range(2f, 16f));
            }
            else
            {
                transform.localPosition = new Vector3(-1.1f, 0, Random.Range(2f, 16f));
            }
        }
        else
        {
            // Boss animation speed grows with each boss defeated, for example to 0.8 after two.
            // The boss's health is twice that of a tier-1.0 regular plate.
            enemyBigAnim.speed = 0.6f + GameManager.Instance.bossDefeated * 0.1f;
            enemyBigAnim.Play("Stand Idle");
            health = Mathf.Pow(GameManager.healthMultiplier, GameManager.Instance.gateCleared) * 20;
        }
        
    }
    private void UpdateUI()
    {
        healthText.text = ((int)health).ToString();
    }

    private void OnTriggerEnter(Collider other) 
    {
        if(other.CompareTag("Projectile"))
        {
            // Damage comes from the static attack value, and the projectile is handed back to the
            // pool by deactivating it.
            damageTaken += ProjectileControl.attackDamage;
            health -= ProjectileControl.attackDamage;
            OnHit();
            other.gameObject.SetActive(false);
        }

        if(other.CompareTag("FlySword"))
        {
            damageTaken += FlySwordParentControl.damage;
            health -= FlySwordParentControl.damage;
            OnHit();
            other.GetComponent<FlySwordParentControl>().OnHit();
        }

        if(other.CompareTag("Player"))
        {
            // If the plate has more health than the player, the player drops to 0 and GameManager
            // ends the game on its next Update. Otherwise the player loses the truncated plate
            // health and the plate is defeated; for example, 12.7 against 20 leaves the player
            // with 8.
            if(health > playerInteraction.health)
            {
                playerInteraction.health = 0;
            }
            else
            {
                playerInteraction.health -= (int)health;
                Defeated();
            }            
            AudioManager.Instance.PlayerHurt();
        }
    }
    public void OnHit()
    {
        StartCoroutine(Zoom());
    }
    /// <summary>
    /// Scales the plate up by zoomAmount over zoomSpeed seconds, then back down over the same time;
    /// each hit starts its own coroutine.
    /// </summary>
    IEnumerator Zoom()
    {
        PlayHitSound();
        float elapsedTime = 0;

        while(elapsedTime < zoomSpeed)
        {
            transform.localScale = Vector3.Lerp(originalScale, originalScale + Vector3.one * zoomAmount, elapsedTime / zoomSpeed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        elapsedTime = 0;

        while(elapsedTime < zoomSpeed)
        {
            transform.localScale = Vector3.Lerp(originalScale + Vector3.one * zoomAmount, originalScale, elapsedTime / zoomSpeed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    public void PlayHitSound()
    {
        audioSource.pitch = Random.Range(minPitch, maxPitch);
        audioSource.PlayOneShot(hitSound);
    }
}
