// Stand-in for UnityEngine.Microphone (the device's microphone): records a sine wave whose loudness the host sets.
using System;

namespace UnityEngine
{
    public static class Microphone
    {
        static float level;
        static AudioClip clip;
        static bool loop, recording;
        static int position;
        static double phase;

        static Microphone()
        {
            Engine.FrameHooks += Record;
            Engine.ResetHooks += () => { level = 0; clip = null; recording = false; position = 0; };
        }

        /// <summary>Stand-in only: the loudness (0..1) the microphone hears from now on.</summary>
        public static void SetLevel(float value) => level = Mathf.Clamp01(value);
        internal static float Level => level;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            Microphone.loop = loop;
            clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec * frequency), 1, frequency, false);
            recording = true; position = 0;
            return clip;
        }

        public static void End(string deviceName) => recording = false;
        public static int GetPosition(string deviceName) => recording ? position : 0;

        // Writes the frame's real-time worth of samples: a 440 Hz sine of amplitude `level`.
        static void Record()
        {
            if (!recording) return;
            int n = Math.Min((int)Math.Round(Time.unscaledDeltaTime * clip.frequency), clip.samples);
            var buf = new float[n];
            for (int i = 0; i < n; i++, phase += 2 * Math.PI * 440 / clip.frequency) buf[i] = level * (float)Math.Sin(phase);
            phase %= 2 * Math.PI;
            // Without loop the clip's end stops the recording; with loop SetData wraps round to its start.
            if (!loop && position + n >= clip.samples) { Array.Resize(ref buf, clip.samples - position); recording = false; }
            clip.SetData(buf, position);
            position = (position + n) % clip.samples;
        }
    }
}
