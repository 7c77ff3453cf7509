using UnityEngine;

/// <summary>
/// On the player: adds flying swords from the "FlySword" pool under the player.
/// </summary>
public class SwordsManager : MonoBehaviour
{
    public void GenerateSword()
    {
        ObjectPooler.Instance.SpawnFromPool("FlySword", transform.position, Quaternion.identity, transform);
        FlySwordParentControl.index++;
    }
}
