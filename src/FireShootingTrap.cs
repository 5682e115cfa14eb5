/*
 * A fire-jet trap whose visible and damaging parts are switched together through SetFiring.
 * Continuous traps set their sound to loop and get no routine, so they stay in whatever state is
 * set from outside. Timed traps run a loop that fires for shootTimeOn, fades the sound out over 1
 * / fadeOutSpeed seconds, and then waits out the rest of shootTimeOff.
 */
using UnityEngine;

public class FireShootingTrap : MonoBehaviour
{
    public float shootTimeOn = 2;
    public float shootTimeOff = 2;
    public bool continuousShoot;
    /// <summary>
    /// At 4, the sound fade after each burst lasts 0.25 seconds.
    /// </summary>
    private float fadeOutSpeed = 4;

    public ParticleSystem particles;
    public BoxCollider damageCollider;
    public GameObject[] lights;

    private ParticleSystem.EmissionModule emissionModule;
    private DamageArea dmgArea;

    private AudioSource audioSource;

    /// <summary>
    /// Lights, particles, hit box and sound are switched together so the visible jet always matches
    /// the damage area; only a timed (not continuous) trap's sound is faded out and stopped by its routine.
    /// </summary>
    public void SetFiring(bool val)
    {
        foreach(GameObject c in lights)
        {
            c.SetActive(val);
        }
        emissionModule.enabled = val;
        damageCollider.enabled = val;
        if(val)
        {
            audioSource.Play();
        }
        else if (continuousShoot)
        {
            audioSource.Stop();
        }
    }

    void OnEnable()
    {
        // The emission module and audio source are cached here, so SetFiring needs OnEnable to
        // have run first.
        emissionModule = particles.emission;
        audioSource = GetComponent<AudioSource>();
        if (continuousShoot)
        {
            audioSource.loop = true;
        }
        else
        {
            StartCoroutine(ShootingRoutine());
        }
    }

    void OnDisable()
    {
        // Stopping the routine means re-enabling starts again from the firing phase.
        StopAllCoroutines();
    }

    System.Collections.IEnumerator ShootingRoutine()
    {
        while (true)
        {
            audioSource.volume = 1;
            audioSource.Play();
            SetFiring(true);
            yield return new WaitForSeconds(shootTimeOn);
            SetFiring(false);
            // Volume drops from 1 by deltaTime * 4 per frame, reaching zero after about 0.25
            // seconds.
            for(float i = 1; i > 0;)
            {
                audioSource.volume = i;
                yield return null;
                i -= Time.deltaTime * fadeOutSpeed;
            }
            audioSource.Stop();
            // The fade time is subtracted so the off phase lasts about shootTimeOff in total.
            // Example: 2 - 0.25 = 1.75 seconds of waiting after the fade.
            yield return new WaitForSeconds(shootTimeOff - 1 / fadeOutSpeed);
        }
    }
}
