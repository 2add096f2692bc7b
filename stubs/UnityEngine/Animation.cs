// Stand-in for the engine's legacy Animation: states by clip name whose time the frame runner advances.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string clip;

        // The host gives each clip its length; the first one added is the default clip.
        public void AddClip(string name, float length)
        {
            this[name].length = length;
            clip = clip ?? name;
        }

        // A clip the host never added gets a 1 s state on first use.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    states[name] = s = new AnimationState();
                }
                return s;
            }
        }

        public bool Play() => clip != null && Play(clip);

        // One layer only, so either mode stops the other clips; a playing clip is not rewound.
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[name];
            foreach (var o in states.Values)
            {
                if (o != s)
                {
                    o.enabled = false;
                    o.time = 0f;
                }
            }
            s.enabled = true;
            return true;
        }

        public void Rewind()
        {
            foreach (var s in states.Values)
            {
                s.time = 0f;
            }
        }

        public void Rewind(string name) => this[name].time = 0f;

        // Clips carry only a length here (no curves), so sampling has nothing to apply.
        public void Sample()
        {
        }

        public void Stop()
        {
            foreach (var s in states.Values)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public bool IsPlaying(string name) => states.ContainsKey(name) && states[name].enabled;

        // A clip that reached its end stays there, playing, for one frame; the next advance stops
        // and rewinds it.
        internal void Advance(float dt)
        {
            foreach (var s in states.Values)
            {
                if (s.enabled && s.time >= s.length)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
                else if (s.enabled)
                {
                    s.time = Math.Min(s.time + dt * s.speed, s.length);
                }
            }
        }

        internal void CopyClips(Animation from)
        {
            foreach (var e in from.states)
            {
                this[e.Key].length = e.Value.length;
            }
        }
    }
}
