using UnityEngine;

/// <summary>
/// Scene singleton that plays one-shot sounds at a position, each from its own temporary
/// AudioSource so sounds can overlap and outlive the object that caused them.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Plays the clip once at a random pitch between minPitch and maxPitch; a null clip plays
    /// nothing. The source is removed when the clip has finished at that pitch.
    /// </summary>
    public void PlayOneShotAt(Vector3 position, float volume, float minPitch, float maxPitch, AudioClip clip, int priority = 0, float dopplerLevel = 0)
    {
        if (clip == null)
            return;

        GameObject go = new GameObject("OneShotAudio");
        go.transform.position = position;

        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = Random.Range(minPitch, maxPitch);
        source.priority = priority;
        source.dopplerLevel = dopplerLevel;
        source.spatialBlend = 1f;
        source.Play();

        Destroy(go, clip.length / source.pitch);
    }

    public void PlayRandomOneShotAt(Vector3 position, float volume, float minPitch, float maxPitch, AudioClip[] clips, int priority = 0)
    {
        PlayOneShotAt(position, volume, minPitch, maxPitch, clips[Random.Range(0, clips.Length)], priority);
    }
}
