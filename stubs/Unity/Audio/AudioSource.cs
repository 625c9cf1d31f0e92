// Stand-in for UnityEngine.AudioSource (Unity's sound player): no sound comes out, but play state and time run
// and one-shot sounds are printed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        static readonly HashSet<AudioSource> playing = new HashSet<AudioSource>();

        static AudioSource()
        {
            Engine.FrameHooks += Advance;
            Engine.ResetHooks += () => playing.Clear();
        }

        float m_Volume = 1;
        bool m_Paused;
        public AudioClip clip { get; set; }
        public float time { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing.Contains(this);

        public void Play()
        {
            if (clip == null) return;
            if (isPlaying) time = 0; // Play on a playing source starts the clip again
            m_Paused = false;
            playing.Add(this);
        }

        public void Pause() { if (isPlaying) { m_Paused = true; playing.Remove(this); } }
        public void UnPause() { if (m_Paused) { m_Paused = false; playing.Add(this); } }
        public void Stop() { m_Paused = false; time = 0; playing.Remove(this); }

        /// <summary>Plays a clip over the source's own sound; nothing here can hear it, so it is printed.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip != null && !mute && volume * volumeScale > 0) System.Console.Out.WriteLine("[sound] " + clip.name);
        }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();

        // Audio runs in real time: Time.timeScale does not slow it.
        static void Advance()
        {
            foreach (var s in new List<AudioSource>(playing))
            {
                if (s == null) { playing.Remove(s); continue; }
                s.time += Time.unscaledDeltaTime * s.pitch;
                if (s.clip == null || s.time < s.clip.length) continue;
                if (s.loop && s.clip.length > 0) s.time %= s.clip.length;
                else s.Stop();
            }
        }
    }
}
