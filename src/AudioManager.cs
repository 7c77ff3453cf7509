/*
 * Holds the game's four sound sources; Awake publishes the latest instance as Instance, and
 * PlayerHurt plays the hurt source.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    public AudioSource upgradeAudio;
    public AudioSource rideSwordAudio;
    public AudioSource chestAudio;
    public AudioSource hurtAudio;

    void Awake()
    {
        Instance = this;
    }

    public void PlayerHurt()
    {
        hurtAudio.Play();
    }
}
