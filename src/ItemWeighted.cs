using UnityEngine;

/// <summary>
/// Sits on an item prefab listed in DropTables; the item is drawn in proportion to its weight.
/// </summary>
public class ItemWeighted : MonoBehaviour
{
    public int weight = 1;
}
