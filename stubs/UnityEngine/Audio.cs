// Stand-in of the Unity engine (audio). Written from what src/ calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    // Nothing is heard: a source keeps its settings and records what it was asked to play.
    public class AudioSource : Behaviour
    {
        // Host side: every clip played by any source, in order.
        public static readonly List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, dopplerLevel = 1;
        public int priority = 128;
        public bool loop;
        public bool isPlaying { get; private set; }
        public AudioClip lastPlayed { get; private set; }

        public void Play() { isPlaying = true; Record(clip); }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => Record(clip);

        void Record(AudioClip c)
        {
            if (c == null) return;
            lastPlayed = c;
            played.Add(c);
        }
    }
}
