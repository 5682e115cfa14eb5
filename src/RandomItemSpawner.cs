using UnityEngine;

public class RandomItemSpawner : MonoBehaviour {

    [System.Serializable]
    public struct DropEntry {
        public GameObject item;
        [Range(0.0f, 1.0f)] public float probability;  // A value between 0 and 1 with 1 = 100%.
    
        public bool         IsValid()
        {
            return (Random.Range(0.0f, 1.0f) < probability);
        }
    }

    [System.Serializable]
    public struct DropPosition {
        public Vector3  offset;
        [Range(0.0f, 1.0f)] public float spawnProbability;
    }

    public DropPosition[]   dropPositions;
    public DropEntry[]      dropEntries;

    void    Start()
    {
        SpawnLoot();
    }

    /// <summary>
    /// Each position spawns with its own probability, then gets one entry whose probability test
    /// passes.
    /// </summary>
    private void    SpawnLoot()
    {
        foreach (var dropPosIterator in dropPositions)
        {
            // Comparing with > means a spawnProbability of 1 always spawns and 0 almost never
            // does.
            if (Random.Range(0.0f, 1.0f) > dropPosIterator.spawnProbability) continue;
            GameObject dropThing = null;
            // Nothing to pick when no entry has both an item and a probability above 0.
            if (!System.Array.Exists(dropEntries, e => e.item != null && e.probability > 0)) continue;

            // Pick random entries until one is valid
            while (dropThing == null)
            {
                // Ends, since the check above leaves an entry with an item that can pass; one that
                // passes with no item just draws again.
                var randomIterator = dropEntries[Random.Range(0, dropEntries.Length)];

                if (randomIterator.IsValid())
                {
                    dropThing = randomIterator.item;
                }
            }

            Instantiate(dropThing, transform.position + dropPosIterator.offset, Quaternion.identity);
        }
    }
}
