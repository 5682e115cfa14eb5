/*
 * Spawns loot when the LivingBase on this object raises DeathEvent. Each entry is rolled on its
 * own and spawns a fixed or random count of its object at one shared offset, and spawned coins get
 * a small explosion impulse.
 */
using UnityEngine;

[System.Obsolete("Mal schauen wie man das abändert")]
public class DropTable : MonoBehaviour
{
    public Vector3 dropOffset;


    [System.Serializable]
    public struct DropEntry
    {
        [Header("General")] public GameObject objToDrop;
        [Range(0, 1)] public float probability;
        public int amount;
        [Header("Random Amount")] public bool hasRandomAmount;
        public int minAmount;
        public int maxAmount;
        [Header("Spawn Options")] public Vector3 randSpawnOffsetBetweenObjs;
    }

    public DropEntry[] dropEntries;

    /// <summary>
    /// Subscribing only while enabled means a disabled table drops nothing. This object must have a
    /// LivingBase.
    /// </summary>
    void OnEnable()
    {
        GetComponent<LivingBase>().DeathEvent += DropTable_DeathEvent;
    }

    void OnDisable()
    {
        GetComponent<LivingBase>().DeathEvent -= DropTable_DeathEvent;
    }

    private void DropTable_DeathEvent()
    {
        foreach (var e in dropEntries)
        {
            // Random.value lies in [0,1], so probability 1 always passes and 0 passes only on a
            // roll of exactly 0.
            if (e.probability >= Random.value)
            {
                int amountToSpawn = e.amount;
                if (e.hasRandomAmount)
                    amountToSpawn = Random.Range(e.minAmount, e.maxAmount + 1);

                // The offset is rolled once per entry, so every copy from this entry spawns at the
                // same point.
                Vector3 randSpawnOffset = new Vector3(Random.Range(-e.randSpawnOffsetBetweenObjs.x, e.randSpawnOffsetBetweenObjs.x), Random.Range(-e.randSpawnOffsetBetweenObjs.y, e.randSpawnOffsetBetweenObjs.y),Random.Range(-e.randSpawnOffsetBetweenObjs.z,e.randSpawnOffsetBetweenObjs.z));
                for (int i = 0; i < amountToSpawn; i++)
                {
                    var v = Instantiate(e.objToDrop, transform.position + dropOffset + randSpawnOffset,
                        Quaternion.identity);
                    
                    if (v.GetComponent<Coin>() != null)
                    {
                        v.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(1f,3f),transform.position,1f,0f,ForceMode.Impulse);
                    }
                }
            }
        }
    }
}
