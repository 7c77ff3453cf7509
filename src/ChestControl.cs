using UnityEngine;

/// <summary>
/// A chest dropped by a defeated plate. Type 0 opens the upgrade panel, type 1 makes the player ride
/// the sword and type 2 adds one sword.
/// </summary>
public class ChestControl : MonoBehaviour
{
    public int chestType;

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            if(chestType == 0)
            {
                other.GetComponent<PlayerInteraction>().EnableUpgradePanel();
            }
            else if(chestType == 1)
            {
                other.GetComponent<PlayerMovement>().RideSword();
            }
            else
            {
                other.GetComponent<SwordsManager>().GenerateSword();
            }
            // The chest opens once.
            gameObject.SetActive(false);
        }
    }
}
