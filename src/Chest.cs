/*
 * Chest that opens on its first hit, spawning the fixed itemToSpawn or else a weighted pick from
 * the named drop table under spawnParent, then playing ChestOpen. LivingBase.DoHit calls
 * OnHitEvent before it subtracts health.
 */
using UnityEngine;

public class Chest : LivingBase
{
    [Header("Chest Infos")]
    public Transform spawnParent;
    public string dropTable;

    [Header("If no Drop table is set")]
    public GameObject itemToSpawn;

    private Animator _animo;
    private bool _open;

    public override void Start()
    {
        base.Start();
        this._animo = GetComponent<Animator>();
    }
    public override void OnHitEvent(GameObject source, int dmg)
    {
        base.OnHitEvent(source, dmg);
        if (_open)
            return;

        _open = true;
        this.spawnParent.localScale = Vector3.zero;

        //if an item is set, spawn it, otherwise use the drop table
        GameObject toSpawn = null;
        if(this.itemToSpawn != null)
        {
            toSpawn = GameObject.Instantiate(this.itemToSpawn, this.spawnParent, true);
        }
        else
        {
            toSpawn = GameObject.Instantiate(GameHandler.instance.dropTables.GetWeightedDropFrom(dropTable).gameObject, spawnParent, true);
        }

        // The item was instantiated keeping its world pose, so it is now placed exactly at
        // spawnParent's origin at unit local scale.
        toSpawn.transform.localPosition = Vector3.zero;
        toSpawn.transform.localScale = Vector3.one;



        this._animo.SetTrigger("ChestOpen");
    }
}
