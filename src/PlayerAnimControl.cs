using UnityEngine;

public class PlayerAnimControl : MonoBehaviour
{
    private PlayerInteraction playerInteraction;
    public AudioSource shootAudio;
    public AudioClip shootAudioClip;
    void Awake()
    {
        playerInteraction = FindObjectOfType<PlayerInteraction>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Fires one volley, then plays the shot sound with its pitch varied between 0.9 and 1.1.
    /// </summary>
    public void Shoot()
    {
        playerInteraction.ShootProjectile();
        shootAudio.pitch = Random.Range(0.9f, 1.1f);
        shootAudio.PlayOneShot(shootAudioClip);
    }
}
