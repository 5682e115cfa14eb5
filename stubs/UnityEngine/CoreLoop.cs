// Stand-in of the Unity engine (UnityEngine): time, coroutines and the frame loop.
// Written from what src/ calls; not Unity's code. EngineLoop is the host side: it is what Unity's player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object waitingFor;
        float resumeAt, resumeAtUnscaled;
        int stepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Due(object phase)
        {
            if (done || (phase == null && Time.frameCount <= stepFrame)) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return phase == null && Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return phase == null && Time.unscaledTime >= resumeAtUnscaled;
                case Coroutine other: return phase == null && other.done;
                case WaitForFixedUpdate _: return phase is WaitForFixedUpdate;
                case WaitForEndOfFrame _: return phase is WaitForEndOfFrame;
                default: return phase == null;
            }
        }

        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || owner.destroyed)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            waitingFor = routine.Current;
            stepFrame = Time.frameCount;
            if (waitingFor is IEnumerator nested) waitingFor = owner.StartCoroutine(nested);
            if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            if (waitingFor is WaitForSecondsRealtime r) resumeAtUnscaled = Time.unscaledTime + r.seconds;
        }
    }

    public static class EngineLoop
    {
        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float at, repeat;
        }

        /// <summary>Length of one rendered frame in unscaled seconds.</summary>
        public static float frameTime = 1 / 60f;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();

        public static void RunSeconds(float seconds)
        {
            RunFrames(Math.Max(1, Mathf.CeilToInt(seconds / frameTime - 0.0001f)));
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Forgets the whole scene and restarts the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            GameObject.ClearAll();
            behaviours.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            Time.time = Time.unscaledTime = Time.fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Physics.ResetEngine();
        }

        static void Frame()
        {
            Time.unscaledDeltaTime = frameTime;
            Time.unscaledTime += frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            RunStarts();
            float target = Time.time + Time.deltaTime;
            while (Time.fixedTime + Time.fixedDeltaTime * Time.timeScale <= target + 1e-6f && Time.timeScale > 0)
            {
                // Each fixed step moves fixedTime by fixedDeltaTime times timeScale, so steps come
                // once per fixedDeltaTime of unscaled time whatever the scale. Unity moves
                // fixedTime by fixedDeltaTime per step, so its steps come less often in real time
                // when time is slowed. For example, at timeScale 0.5 this stub still runs a step
                // every 0.02 unscaled seconds, each adding 0.01 to fixedTime, while FixedUpdate
                // sees deltaTime 0.02.
                Time.fixedTime += Time.fixedDeltaTime * Time.timeScale;
                Time.time = Time.fixedTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                if (Physics.autoSimulation) Physics.Simulate(Time.fixedDeltaTime);
                StepCoroutines(new WaitForFixedUpdate());
                Time.deltaTime = dt;
            }
            Time.time = target;
            Time.frameCount++;
            RunStarts();
            Each("Update");
            StepCoroutines(null);
            RunInvokes();
            Each("LateUpdate");
            StepCoroutines(new WaitForEndOfFrame());
            RunDestroys();
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return behaviours.ToArray().Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Running())
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Messages.Call(b, "Start", null);
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Messages.Call(b, message, null);
        }

        static void StepCoroutines(object phase)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                foreach (Coroutine co in b.coroutines.ToArray())
                    if (co.Due(phase)) co.Step();
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                Messages.Call(inv.target, inv.method, null);
            }
        }

        static void RunDestroys()
        {
            foreach (Object o in pendingDestroys.ToArray())
            {
                if (o.destroyAt > Time.time + 1e-6f) continue;
                pendingDestroys.Remove(o);
                Object.DestroyImmediate(o);
            }
        }
    }
}
