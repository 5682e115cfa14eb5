using UnityEngine;

/// <summary>
/// Script to play a sound via a UnityEvent
/// </summary>
public class PlaySound : MonoBehaviour
{
    public float volume = 1;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    public AudioClip clipToPlay;
    public int priority;

    /// <summary>
    /// Public and parameterless so a UnityEvent can call it. The sound plays at this object's
    /// position at call time.
    /// </summary>
    public void PlayOneShot()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, volume, minPitch, maxPitch, clipToPlay, priority, 12);
    }
}
