/*
 * Tracks game-wide progress and end states. Each frame it recomputes the static enemy health
 * multiplier from bosses defeated, opens the game-over panel once player health reaches zero, and
 * opens the win panel once, at score 1000. Both panels pause the game through Time.timeScale,
 * which Start and ContinueGame set back to 1. Instance is assigned in Awake, so other scripts
 * reach gateCleared and bossDefeated through it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static float healthMultiplier = 1.1f;
    private PlayerInteraction playerInteraction;
    private PlayerMovement playerMovement;
    public int gateCleared;
    public static GameManager Instance;
    public int bossDefeated;
    public Text gameOverScoreText;

    public GameObject gameOverPanel;
    public GameObject gameWinPanel;

    private bool hasWon = false;
    void Awake()
    {
        Instance = this;
        playerInteraction = FindObjectOfType<PlayerInteraction>();
    }
    void Start()
    {
        Time.timeScale = 1;
    }

    // Update is called once per frame
    void Update()
    {
        // Replaces the 1.1 start value from the first frame on; for example, with two bosses
        // defeated it is 1.11 + 2 × 0.0016 = 1.1132.
        healthMultiplier = 1.11f + bossDefeated * 0.0016f;
        if(playerInteraction.health <= 0)
        {
            GameOver();
        }

        if(playerInteraction.score >= 1000 && !hasWon)
        {
            hasWon = true;
            Time.timeScale = 0;
            gameWinPanel.SetActive(true);
        }
    }
    // UI Panel functions
    public void Restart()
    {
        Debug.Log("Highest:" + playerInteraction.score);
        // Static fields outlive a scene load, so they are reset by hand here before the scene at
        // build index 0 reloads.
        healthMultiplier = 1.1f;
        FlySwordParentControl.damage = 3;
        FlySwordParentControl.cooldown = 7;
        FlySwordParentControl.detectDistance = 7;
        FlySwordParentControl.index = 0;
        FlySwordParentControl.swordLevel = 0;
        FlySwordParentControl.moveSpeed = 4f;
        PlayerInteraction.bowClass = -1;
        PlayerInteraction.bowLevel = -1;
        SceneManager.LoadScene(0);
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    public void ContinueGame()
    {
        Time.timeScale = 1;
    }
    public void GameOver()
    {
        gameOverScoreText.text = FindObjectOfType<PlayerInteraction>().score.ToString("0") + "分";
        Time.timeScale = 0;
        gameOverPanel.SetActive(true);
    }
}
