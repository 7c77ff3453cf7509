/*
 * Runs one upgrade gate. Initialize picks one of ten upgrade types and rolls a normal or rare
 * amount, and UpdateUI writes the matching label and colour. Update watches the player and calls
 * Activate the first time the player passes the gate's z position on the same side of x = 0.
 * Activate applies the upgrade to PlayerMovement, PlayerInteraction, the static sword settings or
 * SwordsManager, counts the gate in GameManager.gateCleared and hides the gate. Calling Initialize
 * again reuses the gate and shows it once more.
 */
using UnityEngine;
using UnityEngine.UI;

public class GateControl : MonoBehaviour
{
    private enum GateType { horizontalSpeed, projectileDamage, projectileSpeed, projectileDuration, projectileFrequency, health, swordCooldown, swordDamage, swordCount, swordDetectDistance}
    private GateType type;

    public float amount;

    public Text gateText;

    private PlayerInteraction playerInteraction;
    private PlayerMovement playerMovement;

    private bool isActivated = false;

    /// <summary>
    /// A rare amount comes up when Random.Range(0, rarityChance) returns 0, so the usual odds are 1
    /// in 15.
    /// </summary>
    private int rarityChance = 15;

    private bool canChoose = true;

    private int healthToAdd = 10;

    /// <summary>
    /// A firstGate gate uses a 1-in-100 rare roll and triples the amount on its first Initialize
    /// only; initialBonusChosen stops that from happening again for this gate.
    /// </summary>
    private bool initialBonusChosen = false;
    public bool firstGate = false;

    void Awake()
    {
        playerInteraction = FindObjectOfType<PlayerInteraction>();
        playerMovement = FindObjectOfType<PlayerMovement>();
    }
    // Start is called before the first frame update
    void Start()
    {
        Initialize();
    }

    // Update is called once per frame
    void Update()
    {
        if(!isActivated)
        {
            // The product of the two x values is positive only when gate and player are on the
            // same side of x = 0; canChoose stops the gate from firing after the player has
            // already passed it on the other side.
            if(playerInteraction.transform.position.z > transform.position.z && transform.position.x * playerInteraction.transform.position.x > 0 && canChoose)
            {
                Activate();
                canChoose = false;
            }
            // Passing on the opposite side closes the gate for this pass until Initialize sets
            // canChoose again; an x of exactly 0 gives a product of 0 and matches neither test.
            if(playerInteraction.transform.position.z > transform.position.z && transform.position.x * playerInteraction.transform.position.x < 0)
            {
                canChoose = false;
            }
        }
    }
    public void Initialize()
    {
        canChoose = true;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(true);

        // The int overload of Random.Range excludes its upper bound, so 0 to 9 covers all ten
        // GateType values with equal chance.
        type = (GateType)Random.Range(0, 10);
        isActivated = false;

        // The power is truncated to int before the multiply, so health rewards move in steps of 6.
        // With a multiplier of 1.11 and 10 gates cleared, 1.11^10 ≈ 2.84 becomes 2, giving 12.
        healthToAdd = (int)Mathf.Pow(GameManager.healthMultiplier, GameManager.Instance.gateCleared) * 6;

        // Only the first Initialize of a firstGate gate takes this branch, because
        // initialBonusChosen is set further down.
        if(firstGate && !initialBonusChosen)
        {
            rarityChance = 100;
        }
        else
        {
            rarityChance = 15;
        }

        switch (type)
        {
            case GateType.horizontalSpeed:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            case GateType.projectileDamage:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            case GateType.projectileSpeed:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            case GateType.projectileDuration:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            case GateType.projectileFrequency:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            case GateType.health:
                if (Random.Range(0, rarityChance) == 0)
                {
                    // A rare health gate doubles the reward; for example, 12 becomes 24.
                    amount = healthToAdd * 2;
                }
                else
                {
                    amount = healthToAdd;
                }
                break;
            case GateType.swordCooldown:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            // The amount here is a sword count, not a fraction. Activate generates that many
            // swords.
            case GateType.swordCount:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 2;
                }
                else
                {
                    amount = 1;
                }
                break;
            case GateType.swordDamage:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
            case GateType.swordDetectDistance:
                if (Random.Range(0, rarityChance) == 0)
                {
                    amount = 0.2f;
                }
                else
                {
                    amount = 0.1f;
                }
                break;
        }

        // Tripling is applied after the roll. The first gate therefore gives about 0.3 or 0.6 for
        // percentage types, 3 or 6 swords, or three times the health amount.
        if(firstGate && !initialBonusChosen)
        {
            initialBonusChosen = true;
            amount *= 3;
        }

        UpdateUI();
    }
    private void UpdateUI()
    {
        // Fractional amounts are shown as whole percentages truncated toward zero, while health
        // and sword count show the raw amount. The colours group the upgrades: green for movement
        // and health, orange for bow upgrades and blue for sword upgrades.
        switch (type)
        {
            case GateType.horizontalSpeed:
                gateText.text = "横移速度" + "\n" + "+" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = Color.green;
                break;
            case GateType.projectileDamage:
                gateText.text = "弓箭伤害" + "\n" + "+" + ((int)(amount * 100)).ToString()+ "%";
                gateText.color = new Color32(255, 150, 0, 255);
                break;
            case GateType.projectileSpeed:
                gateText.text = "弓箭速度" + "\n" + "+" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = new Color32(255, 150, 0, 255);
                break;
            case GateType.projectileDuration:
                gateText.text = "射击距离" + "\n" + "+" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = new Color32(255, 150, 0, 255);
                break;
            case GateType.projectileFrequency:
                gateText.text = "射击频率" + "\n" + "+" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = new Color32(255, 150, 0, 255);
                break;
            case GateType.health:
                gateText.text = "生命值" + "\n" + "+" + amount.ToString();
                gateText.color = Color.green;
                break;
            case GateType.swordCooldown:
                // This one is shown with a minus sign because Activate passes the negated amount
                // to the cooldown setting.
                gateText.text = "御剑CD" + "\n" + "-" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = new Color32(0, 150, 255, 255);
                break;
            case GateType.swordCount:
                gateText.text = "御剑数量" + "\n" + "+" + ((int)amount).ToString();
                gateText.color = new Color32(0, 150, 255, 255);
                break;
            case GateType.swordDamage:
                gateText.text = "御剑伤害" + "\n" + "+" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = new Color32(0, 150, 255, 255);
                break;
            case GateType.swordDetectDistance:
                gateText.text = "御剑距离" + "\n" + "+" + ((int)(amount * 100)).ToString() + "%";
                gateText.color = new Color32(0, 150, 255, 255);
                break;
        }
    }
    public void Activate()
    {
        // Set first so that Update stops testing this gate until the next Initialize.
        isActivated = true;
        AudioManager.Instance.upgradeAudio.Play();
        // Counting the gate raises the health of enemies initialized later in PlateControl and the
        // health reward of later gates, since both use gateCleared as an exponent.
        GameManager.Instance.gateCleared++;
        switch (type)
        {
            case GateType.horizontalSpeed:
                playerMovement.horizontalSpeed += amount;
                break;
            case GateType.projectileDamage:
                // AddProjectileProperties leaves any argument of -1 unchanged and multiplies the
                // chosen setting by amount + 1, so 0.1 gives a 10% increase.
                playerInteraction.AddProjectileProperties(-1, -1, -1, amount, -1);
                break;
            case GateType.projectileSpeed:
                playerInteraction.AddProjectileProperties(amount, -1, -1, -1, -1);
                break;
            case GateType.projectileDuration:
                playerInteraction.AddProjectileProperties(-1, -1, amount, -1, -1);
                break;
            case GateType.projectileFrequency:
                // Fire rate is raised by speeding up the player animator; AddAnimatorSpeed
                // multiplies its speed by amount + 1.
                playerInteraction.AddAnimatorSpeed(amount);
                break;
            case GateType.health:
                playerInteraction.AddHealth(amount);
                break;
            case GateType.swordCooldown:
                FlySwordParentControl.AddSwordProperties(0, -amount, 0);
                break;
            case GateType.swordCount:
                // Both branches create (int)amount swords; the loop handles the rare count and the
                // tripled first-gate count.
                if(amount == 1)
                {
                    FindObjectOfType<SwordsManager>().GenerateSword();
                }
                else
                {
                    for(int i = 0; i < (int)amount; i++)
                    {
                        FindObjectOfType<SwordsManager>().GenerateSword();
                    }
                }                
                break;
            case GateType.swordDamage:
                FlySwordParentControl.AddSwordProperties(amount, 0, 0);
                break;
            case GateType.swordDetectDistance:
                FlySwordParentControl.AddSwordProperties(0, 0, amount);
                break;
        }
        // The popup reuses the gate label, joined onto one line, in the same colour.
        playerInteraction.UpdateTextPop(gateText.text.Replace("\n", string.Empty), gateText.color);
        // Hiding the first two children leaves the gate invisible until Initialize shows them
        // again.
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);

    }
}
