// Stand-in for the engine's legacy animation: Animation, AnimationState, AnimationClip, curves and events (play state only, no pose sampling).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This is only part of the engine's wrap modes: PingPong and ClampForever are absent, and
    /// every mode other than Loop stops the state once its time reaches the clip length.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1,
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1,
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// This is settable here and defaults to 1 s; in Unity the length is read-only and comes
        /// from the clip's curves.
        /// </summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal float m_fadeTarget;
        internal float m_fadeRate;
        internal bool m_stopAtZero;
        internal bool m_fading;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }

        internal void FadeTo(float target, float fade, bool stopAtZero)
        {
            enabled = true;
            m_stopAtZero = stopAtZero;
            if (fade <= 0f)
            {
                weight = target;
                m_fading = false;
                if (stopAtZero && target <= 0f)
                    Stop();
                return;
            }
            m_fadeTarget = target;
            m_fadeRate = Math.Abs(target - weight) / fade;
            m_fading = true;
        }

        internal void Stop()
        {
            enabled = false;
            time = 0f;
            m_fading = false;
        }

        internal void Advance(float dt)
        {
            if (m_fading)
            {
                var step = m_fadeRate * dt;
                weight = Math.Abs(m_fadeTarget - weight) <= step ? m_fadeTarget : weight + Math.Sign(m_fadeTarget - weight) * step;
                if (weight == m_fadeTarget)
                {
                    m_fading = false;
                    if (m_stopAtZero && weight <= 0f)
                    {
                        Stop();
                        return;
                    }
                }
            }
            time += speed * dt;
            if (wrapMode != WrapMode.Loop && time >= length)
                Stop();
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> s_playing = new List<Animation>();

        static Animation()
        {
            EngineHost.FrameTick += Tick;
        }

        List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        /// <summary>
        /// This is stored only and the tick never reads it; in Unity, BasedOnRenderers pauses the
        /// animation while its renderers are off-screen, but this stub always animates.
        /// </summary>
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in m_states)
                {
                    if (s.name == name)
                        return s;
                }
                return null;
            }
        }

        // The copied fields share the original's states: give the clone its own.
        internal override void OnCloned(Component original)
        {
            m_states = new List<AnimationState>();
            foreach (var s in ((Animation)original).m_states)
                m_states.Add(NewState(s.name, s.clip));
        }

        public bool isPlaying
        {
            get
            {
                foreach (var s in m_states)
                {
                    if (s.enabled)
                        return true;
                }
                return false;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.GetEnumerator();
        }

        public AnimationClip GetClip(string name)
        {
            var s = this[name];
            return s == null ? null : s.clip;
        }

        public bool IsPlaying(string name)
        {
            var s = this[name];
            return s != null && s.enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            var old = this[newName];
            if (old != null)
                m_states.Remove(old);
            m_states.Add(NewState(newName, clip));
        }

        AnimationState NewState(string name, AnimationClip clip)
        {
            return new AnimationState { name = name, clip = clip, wrapMode = clip == null ? WrapMode.Default : clip.wrapMode };
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            var target = Find(animation);
            if (target == null)
                return;
            foreach (var s in m_states)
            {
                if (s != target && s.enabled && s.layer == target.layer)
                    s.FadeTo(0f, fadeLength, true);
            }
            target.FadeTo(1f, fadeLength, false);
            Register();
        }

        public void Blend(string animation, float targetWeight, float fadeLength = 0.3f)
        {
            var s = Find(animation);
            if (s == null)
                return;
            s.FadeTo(targetWeight, fadeLength, false);
            Register();
        }

        public void Stop(string name)
        {
            var s = this[name];
            if (s != null)
                s.Stop();
        }

        AnimationState Find(string name)
        {
            var s = this[name];
            if (s == null)
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
            return s;
        }

        void Register()
        {
            if (!s_playing.Contains(this))
                s_playing.Add(this);
        }

        static void Tick(float dt)
        {
            foreach (var a in s_playing.ToArray())
            {
                if (a == null || !a.isPlaying)
                {
                    s_playing.Remove(a);
                    continue;
                }
                if (!a.enabled || !a.gameObject.activeInHierarchy)
                    continue;
                foreach (var s in a.m_states)
                {
                    if (s.enabled)
                        s.Advance(dt);
                }
            }
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        /// <summary>
        /// This is a plain shared array, so changing an element changes the curve; Unity's keys
        /// property hands out a copy that must be assigned back.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        // Cubic Hermite between neighbouring keys; clamped outside the first and last key.
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            // Time before the first key and after the last is always clamped here; Unity's curve
            // applies its preWrapMode and postWrapMode, which this stub does not have.
            if (time <= keys[0].time)
                return keys[0].value;
            for (var i = 1; i < keys.Length; ++i)
            {
                var a = keys[i - 1];
                var b = keys[i];
                if (time > b.time)
                    continue;
                var dt = b.time - a.time;
                if (dt <= 0f)
                    return b.value;
                var t = (time - a.time) / dt;
                var t2 = t * t;
                var t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                    + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }
    }
}
