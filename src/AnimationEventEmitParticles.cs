/*
 * Emits amount particles from the assigned system each time Emit is called, independently of its
 * emission rate.
 */
using UnityEngine;

public class AnimationEventEmitParticles : MonoBehaviour
{
    public ParticleSystem particles;

    public int amount;

    private ParticleSystem.EmissionModule emissionModule;

    public void Start()
    {
        emissionModule = particles.emission;
    }

    public void Emit()
    {
        particles.Emit(amount);
    }
}
