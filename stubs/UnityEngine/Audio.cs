// Part of the stand-in for the Unity engine: audio data holders. Nothing is heard; a source keeps
// its clip, volume, pitch, loop and play state and stops when a non-looping clip has run its length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / Math.Max(1, frequency) };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public int priority = 128;
        public float time;
        [NonSerialized] bool playing;
        [NonSerialized] float oneShotLeft;

        public bool isPlaying => (playing || oneShotLeft > 0) && enabled && gameObject.activeInHierarchy;
        public void Play() { if (clip != null) { playing = true; time = 0; } }
        public void Stop() { playing = false; time = 0; oneShotLeft = 0; }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShotLeft = Math.Max(oneShotLeft, c.length); }

        internal override bool Ticks => true;
        internal override void Tick(float dt)
        {
            float step = Time.unscaledDeltaTime * Math.Abs(pitch);
            if (oneShotLeft > 0) oneShotLeft -= step;
            if (!playing || !enabled) return;
            if (clip == null) { playing = false; return; }
            time += step;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0) time %= clip.length;
                else { playing = false; time = 0; }
            }
        }
    }
}
