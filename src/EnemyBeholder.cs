/*
 * When a beholder dies it drops under gravity, and its material emission is switched off and set
 * to black.
 */
using UnityEngine;



public class EnemyBeholder : EnemyBase
{
    public override void OnDeath(GameObject source)
    {
        base.OnDeath(source);
        rigidb.useGravity = true;
        GetComponent<MeshRenderer>().material.DisableKeyword("_EMISSION");
        GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
    }
}
