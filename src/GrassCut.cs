/*
 * Grass that reacts to chop hits on its LivingBase. Every chop spawns particles, destroyed after
 * 60 seconds, and plays a sound. Only the first chop swaps in the cut mesh and disables the
 * collider.
 */
using UnityEngine;

public class GrassCut : MonoBehaviour
{
    public Mesh cutDownMesh;
    public LivingBase livingBase;
    public Collider grassCollider;
    public MeshFilter meshFilter;
    public GameObject hitParticles;
    public AudioClip cutSound;

    private bool isCut;

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so re-enabling does not add the handler twice.
        livingBase.HitEvent += Lb_HitEvent;
    }

    void OnDisable()
    {
        livingBase.HitEvent -= Lb_HitEvent;
    }

    private void Lb_HitEvent(HitEventInfos infos, int dmg)
    {
        // Other attack types leave the grass untouched.
        if(infos.attacktype != ATTACKTYPE.Chop)
        {
            return;
        }

        //Spawn Particles
        Destroy(Instantiate(hitParticles, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity), 60);
        AudioManager.instance.PlayOneShotAt(transform.position, 1, .8f, 1.2f, cutSound, 0, 12);

        // isCut limits later chops to particles and sound.
        if (!isCut)
        {
            // Assigns the shared mesh asset directly instead of creating a per-instance copy.
            meshFilter.sharedMesh = cutDownMesh;
            grassCollider.enabled = false;
            isCut = true;
        }
    }


}
