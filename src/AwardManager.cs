using UnityEngine;

/// <summary>
/// On the upgrade panel, whose children are the award cards. Each opening deals a random award to
/// every card.
/// </summary>
public class AwardManager : MonoBehaviour
{
    public Award[] awards;
    private PlayerInteraction playerInteraction;

    void Awake()
    {
        playerInteraction = FindObjectOfType<PlayerInteraction>();
    }

    void OnEnable()
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            FrameDisplay frame = transform.GetChild(i).GetComponent<FrameDisplay>();
            frame.award = awards[Random.Range(0, awards.Length)];
            frame.UpdateInfo();
        }
    }

    public void ChosenAward(Award award)
    {
        if(award.name == "potion")
        {
            // The same heal that FrameDisplay shows on the card.
            playerInteraction.AddHealth((int) Mathf.Pow(GameManager.healthMultiplier, GameManager.Instance.gateCleared)*10);
        }
        else
        {
            // A bow's class is its place in awards, and its level follows its stars.
            PlayerInteraction.bowClass = System.Array.IndexOf(awards, award);
            PlayerInteraction.bowLevel = award.star - 1;
            playerInteraction.UpdateBowMesh();
        }
        gameObject.SetActive(false);
    }
}
