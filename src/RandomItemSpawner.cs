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

            // Pick random entries until one is valid
            while (dropThing == null)
            {
                // Loops forever if dropEntries is empty or every probability is 0; an entry that
                // passes with no item also keeps looping.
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
