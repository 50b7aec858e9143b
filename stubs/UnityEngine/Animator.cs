// Stand-in for Unity's Animator and animation clips, written for this project from the calls in src/, not
// Unity's code: the state playing on each layer, its time in the animator's time mode, and clip events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        [SerializeField]
        private RuntimeAnimatorController m_Controller;
        [SerializeField]
        private AnimatorUpdateMode m_UpdateMode;
        private float m_speed = 1f;
        private readonly Dictionary<int, string> m_states = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_times = new Dictionary<int, float>();
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set { m_UpdateMode = value; }
        }

        public float speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = layer < 0 ? 0 : layer;
            string current;
            bool same = m_states.TryGetValue(index, out current) && current == stateName;
            m_states[index] = stateName;
            if (!float.IsNegativeInfinity(normalizedTime))
            {
                AnimationClip clip = GetClip(stateName);
                m_times[index] = normalizedTime * (clip != null ? clip.length : 0f);
            }
            else if (!same)
            {
                m_times[index] = 0f;
            }
        }

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }

        internal string GetPlayingState(int layer)
        {
            string state;
            return m_states.TryGetValue(layer, out state) ? state : null;
        }

        private AnimationClip GetClip(string stateName)
        {
            return m_Controller == null ? null : m_Controller.animationClips.FirstOrDefault(c => c != null && c.name == stateName);
        }

        internal void Advance()
        {
            float delta = (m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_speed;
            foreach (int layer in m_states.Keys.ToList())
            {
                string state = m_states[layer];
                float before = m_times[layer];
                float after = before + delta;
                m_times[layer] = after;
                AnimationClip clip = GetClip(state);
                if (clip == null)
                {
                    continue;
                }
                foreach (AnimationEvent animationEvent in clip.events)
                {
                    if (animationEvent.time >= before && animationEvent.time < after && m_states[layer] == state)
                    {
                        Host.SendMessage(gameObject, animationEvent.functionName, null);
                    }
                }
            }
        }
    }
}
