using UnityEngine;

/// <summary>
/// An award card's content. The asset named "potion" heals; every other award is a bow.
/// </summary>
[CreateAssetMenu]
public class Award : ScriptableObject
{
    public Sprite icon;
    public string description;
    public int star;
}
