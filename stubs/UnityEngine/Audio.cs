// Stand-in for the engine's audio: AudioClip, AudioSource (play state only, no output), AudioListener.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// The length is settable here and starts at 1 second; in Unity it is read-only and comes
        /// from the clip's audio data.
        /// </summary>
        public float length { get; set; } = 1f;
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_playing = new List<AudioSource>();

        static AudioSource()
        {
            EngineHost.FrameTick += Tick;
        }

        bool m_playing;
        float m_time;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;

        // Playing until the clip's length has passed, unless looping.
        public bool isPlaying
        {
            get { return m_playing && clip != null; }
        }

        public void Play()
        {
            m_time = 0f;
            m_playing = clip != null;
            if (m_playing && !s_playing.Contains(this))
                s_playing.Add(this);
        }

        public void Stop()
        {
            m_playing = false;
            m_time = 0f;
        }

        static void Tick(float dt)
        {
            foreach (var s in s_playing.ToArray())
            {
                if (s == null || !s.isPlaying)
                {
                    s_playing.Remove(s);
                    continue;
                }
                s.m_time += dt;
                if (!s.loop && s.m_time >= s.clip.length)
                {
                    s.Stop();
                    s_playing.Remove(s);
                }
            }
        }
    }
}
