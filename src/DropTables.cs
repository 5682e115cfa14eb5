using UnityEngine;

/// <summary>
/// Named tables of weighted item prefabs, e.g. "SHOP_DEFAULT" for the shop stands.
/// </summary>
public class DropTables : MonoBehaviour
{
    [System.Serializable]
    public struct Table
    {
        public string name;
        public ItemWeighted[] items;
    }

    public Table[] tables;

    /// <summary>
    /// Draws one item of the named table, each with a chance of its weight over the table's total
    /// weight. Returns null for an unknown table or one whose weights are all 0.
    /// </summary>
    public ItemWeighted GetWeightedDropFrom(string tableName)
    {
        foreach (Table table in tables)
        {
            if (table.name != tableName)
            {
                continue;
            }

            int total = 0;
            foreach (ItemWeighted item in table.items)
            {
                total += item.weight;
            }

            int r = Random.Range(0, total);
            foreach (ItemWeighted item in table.items)
            {
                if (r < item.weight)
                {
                    return item;
                }
                r -= item.weight;
            }
        }

        return null;
    }
}
