/*
 * In Start, if Util.IsValid accepts spawnProbability, places a weighted pick from potionList here
 * under the same parent. A null pick spawns nothing.
 */
using UnityEngine;

public class PotionSpawn : MonoBehaviour
{
    [Header("Spawn Settings")]
    public ItemBase[] potionList;
    [Range(0,1)]
    public float spawnProbability;
    
    public void Start()
    {
        if (!Util.IsValid(spawnProbability)) {
            return;
        }

        ItemBase itemToSpawn = Util.GetWeightedItemFromList(potionList);
        if (itemToSpawn == null) {
            return;
        }

        GameObject rp = Instantiate(itemToSpawn.gameObject, transform.position, Quaternion.identity);
        rp.transform.SetParent(transform.parent);
    }
}
