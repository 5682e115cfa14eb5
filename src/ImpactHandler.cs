/*
 * Shows particles and plays a sound at a hit point whose physics material matches a configured
 * entry, at most once per cooldown interval. Start creates one particle system instance per entry.
 * CreateImpactAt moves each matching instance to the hit point and emits there, and Update counts
 * the cooldown down.
 */
using UnityEngine;


public class ImpactHandler : MonoBehaviour
{
    [System.Serializable]
    public class ImpactInfo
    {
        public PhysicMaterial physicMaterial;
        public GameObject impactParticles;
        public AudioClip impactSound;
        /// <summary>
        /// This scales the emitted count. For example, the default 8 particles with 0.6 gives
        /// RoundToInt(4.8), which is 5.
        /// </summary>
        public float amountMultiplier = 1;
    }

    public ImpactInfo[] impactInfos;
    public float timeBetweenImpactEffects = 0.5f;

    private float _impactTimer;
    private ParticleSystem[] _particleSystems;

    private void Start()
    {
        _particleSystems = new ParticleSystem[impactInfos.Length];

        for (int i = 0; i < impactInfos.Length; i++)
        {
            _particleSystems[i] = GameObject.Instantiate(impactInfos[i].impactParticles, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        }
    }
    public void CreateImpactAt(PhysicMaterial _physicMaterial, Vector3 _pos, int _amount = 8, bool _ignoreTime = false, float volumeMultiplier = 1)
    {
        if (_physicMaterial == null)
            return;

        // _ignoreTime lets a caller skip the cooldown check, but the timer still restarts below.
        if (_impactTimer > 0 && !_ignoreTime)
            return;

        _impactTimer = timeBetweenImpactEffects;

        for (int i = 0; i < impactInfos.Length; i++)
        {
            if (impactInfos[i].physicMaterial == _physicMaterial)
            {
                _particleSystems[i].transform.position = _pos;
                _particleSystems[i].Emit(Mathf.RoundToInt(_amount * impactInfos[i].amountMultiplier));
                AudioManager.instance.PlayOneShotAt(_pos, 0.7f * volumeMultiplier, 0.75f, 1.15f, impactInfos[i].impactSound, 0, 12);
            }
        }
    }

    private void Update()
    {
        _impactTimer -= Time.deltaTime;
    }
}
