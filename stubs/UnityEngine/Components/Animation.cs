// Stand-in for the game engine: the legacy Animation component and AnimationState. Nothing is
// posed: states keep their clip, speed, wrap mode and time. A playing state's time moves on each
// frame by Time.deltaTime * speed; a Once (or Default, or Clamp) state stops at the clip's end and
// rewinds, Loop and PingPong play on, ClampForever stays at the end; queued states start when the
// others have finished. A clip's events are sent to the object's scripts as the time passes them;
// the default clip plays when the object goes live (playAutomatically), and all stop when it goes
// out. Blank clips last 0
// seconds, so they finish on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        // Set again by the Animation each time it hands the state out (a copy made by Instantiate
        // belongs to the copied Animation).
        [NonSerialized] internal Animation owner;
        internal bool playing;
        internal bool queued;
        internal bool isClone;
        internal bool removed;

        private AnimationState() { }

        // True while the state exists: not null and not removed from its Animation.
        public static implicit operator bool(AnimationState state) { return (object)state != null && !state.removed; }

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            speed = 1f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float speed { get; set; }
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }

        public bool enabled
        {
            get { return playing; }
            set
            {
                playing = value;
                if (value && owner != null) owner.StartTicking();
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

    }

    public sealed class Animation : Behaviour, IEnumerable, FrameClock.ITicking
    {
        private List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] private bool ticking;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        [NonSerialized] private bool live;

        // As the engine does on enabling: the default clip plays each time the object goes live;
        // on disabling its states stop.
        internal void SyncLive()
        {
            if (isActiveAndEnabled && !live && playAutomatically) Play();
            else if (!isActiveAndEnabled && live) Stop();
            live = isActiveAndEnabled;
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in states)
                {
                    if (s.name != name) continue;
                    s.owner = this;
                    return s;
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states) if (s.playing) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            foreach (AnimationState s in states) if (s.playing && (s.name == name || (s.isClone && s.clip != null && s.clip.name == name))) return true;
            return false;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("Animation.AddClip: the clip must not be null");
                return;
            }
            AnimationState existing = this[newName];
            if (existing != null) Remove(s => s == existing);
            states.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(string clipName) { Remove(s => s.name == clipName); }

        private void Remove(Predicate<AnimationState> match)
        {
            foreach (AnimationState s in states) if (match(s)) s.removed = true;
            states.RemoveAll(match);
        }

        // Plays the default clip.
        public bool Play()
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }

        // Stops the other states; a state already playing goes on from where it is.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            StopOthers(state);
            state.enabled = true;
            return true;
        }

        // No blending here: the other states stop at once.
        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }

        // A copy of the state plays once all others have finished (at once if none plays).
        public AnimationState PlayQueued(string animation)
        {
            AnimationState source = this[animation];
            if (source == null) return null;
            var copy = new AnimationState(this, source.clip, animation + " - Queued Clone")
            {
                speed = source.speed,
                wrapMode = source.wrapMode,
                isClone = true,
                queued = true,
            };
            copy.owner = this;
            states.Add(copy);
            if (!isPlaying) StartQueued();
            else StartTicking();
            return copy;
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.playing = false;
                s.time = 0f;
            }
            Remove(s => s.isClone);
        }

        public void Rewind()
        {
            foreach (AnimationState s in states) s.time = 0f;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (AnimationState s in states) s.owner = this;
            return states.ToArray().GetEnumerator();
        }

        private void StopOthers(AnimationState keep)
        {
            foreach (AnimationState s in states)
            {
                if (s == keep || !s.playing) continue;
                s.playing = false;
                s.time = 0f;
            }
            Remove(s => s.isClone && s != keep && !s.queued);
        }

        private void StartQueued()
        {
            foreach (AnimationState s in states)
            {
                if (!s.queued) continue;
                s.owner = this;
                s.queued = false;
                s.time = 0f;
                s.enabled = true;
                return;
            }
        }

        internal void StartTicking()
        {
            if (ticking) return;
            ticking = true;
            FrameClock.Add(this);
        }

        bool FrameClock.ITicking.Tick()
        {
            if (!isActiveAndEnabled) return ticking = HasWork();
            float dt = Time.deltaTime;
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.playing) continue;
                s.owner = this;
                float from = s.time;
                s.time += dt * s.speed;
                if (s.clip != null)
                    foreach (AnimationEvent e in s.clip.events)
                        if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= s.time && s.playing)
                            gameObject.SendMessage(e.functionName, null, SendMessageOptions.RequireReceiver);
                bool once = s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default;
                if (once && (s.time >= s.length || s.time < 0f))
                {
                    s.playing = false;
                    s.time = 0f;
                    if (s.isClone) Remove(x => x == s);
                }
            }
            if (!isPlaying) StartQueued();
            return ticking = HasWork();
        }

        private bool HasWork()
        {
            foreach (AnimationState s in states) if (s.playing || s.queued) return true;
            return false;
        }
    }
}
