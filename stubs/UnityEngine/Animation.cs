// Stand-in of the Unity engine (animator and particle systems). Written from what src/ calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    // No state machine runs: the animator keeps the parameters and the state it was told to play.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float speed = 1;
        public List<string> triggers { get; } = new List<string>();
        public string state { get; private set; }
        public float normalizedTime { get; private set; }

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; this.normalizedTime = normalizedTime; }
        // Hash 0 (the only one src passes) keeps the current state and moves its time.
        public void Play(int stateNameHash, int layer, float normalizedTime) => this.normalizedTime = normalizedTime;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    // No particles are simulated: the system keeps whether it plays, its emission switch and how many particles were emitted.
    public class ParticleSystem : Component
    {
        [SerializeField] bool emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public int emitted { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => isPlaying = false;
        public void Emit(int count) => emitted += count;

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }
    }
}
