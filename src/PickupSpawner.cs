/*
 * On Start, picks a random drop table name and spawns a weighted drop from it at the offset
 * position. It adds RotateWhenIdle and parents the drop here, keeping its world position.
 */
using UnityEngine;

public class PickupSpawner : MonoBehaviour
{
    public string[] dropTables;
    public Vector3 spawnOffset;

	void Start ()
    {
        // The integer Random.Range excludes its maximum, so each index in the array can be picked.
        string tableName = dropTables[Random.Range(0, dropTables.Length)];
        GameObject g = Instantiate(GameHandler.instance.dropTables.GetWeightedDropFrom(tableName).gameObject, transform.position + spawnOffset, Quaternion.identity);
        g.AddComponent<RotateWhenIdle>();
        g.transform.SetParent(transform, true);
    }
}
