// Stand-in for the game engine: AudioSource and AudioListener. No sound is made. A source keeps its
// settings; Play starts a stopped source from the time set on it (a playing one restarts from 0), then
// its time runs on in real time (Time.unscaledDeltaTime) while it is enabled and not paused, until Stop,
// or until the clip's end when not looping (a looping source wraps). A blank clip lasts 0 seconds, so it
// ends on the next frame.
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour, FrameClock.ITicking
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float position;
        [NonSerialized] private bool ticking;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        private float m_Volume = 1f;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying { get { return playing && !paused; } }

        // Seconds into the clip.
        public float time
        {
            get { return position; }
            set { position = clip != null ? Mathf.Clamp(value, 0f, clip.length) : value; }
        }

        public void Play()
        {
            if (clip == null) return;
            if (playing) position = 0f;
            playing = true;
            paused = false;
            if (!ticking)
            {
                ticking = true;
                FrameClock.Add(this);
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            if (playing) paused = true;
        }

        public void UnPause() { paused = false; }

        // A one-shot sound overlaps whatever plays; with no sound made, nothing is left to keep.
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
        }

        bool FrameClock.ITicking.Tick()
        {
            if (!playing) return ticking = false;
            if (paused || !isActiveAndEnabled) return true;
            float length = clip != null ? clip.length : 0f;
            position += Time.unscaledDeltaTime;
            if (position >= length)
            {
                if (loop && length > 0f)
                {
                    position %= length;
                }
                else
                {
                    playing = false;
                    position = 0f;
                    return ticking = false;
                }
            }
            return true;
        }
    }

    // Hears for the scene; nothing to hear here.
    public sealed class AudioListener : Behaviour
    {
    }
}
