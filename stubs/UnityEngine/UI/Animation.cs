// Stand-in for Unity's animation, particle and audio types (engine host, not rebuilt): Animator (parameters kept,
// the played state's normalized time runs on game time, the clips' events and the states that a prefab declares, a
// parameter's state may depend on the state played), AnimatorOverrideController, Animation/AnimationState/AnimationClip, AnimationCurve
// (Evaluate computed from its keys), ParticleSystem (play state and main module kept), AudioClip, AudioSource.
// Plain data: nothing moves on screen and nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips;
        public virtual AnimationClip[] animationClips { get { return m_Clips ?? new AnimationClip[0]; } }

        internal AnimationClip FindClip(string name)
        {
            foreach (var c in animationClips) if (c != null && c.name == name) return c;
            return null;
        }
    }

    /// <summary>Swaps the base controller's clips by name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip c;
                if (m_Overrides.TryGetValue(name, out c)) return c;
                return runtimeAnimatorController != null ? runtimeAnimatorController.FindClip(name) : null;
            }
            set { m_Overrides[name] = value; }
        }

        /// <summary>The base controller's clips with the overridden ones swapped in, then any other overrides.</summary>
        public override AnimationClip[] animationClips
        {
            get
            {
                var list = new List<AnimationClip>();
                var names = new HashSet<string>();
                if (runtimeAnimatorController != null)
                    foreach (var b in runtimeAnimatorController.animationClips)
                    {
                        if (b == null) continue;
                        names.Add(b.name);
                        AnimationClip o;
                        list.Add(m_Overrides.TryGetValue(b.name, out o) && o != null ? o : b);
                    }
                foreach (var kv in m_Overrides) if (kv.Value != null && !names.Contains(kv.Key)) list.Add(kv.Value);
                return list.ToArray();
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;
        internal float m_Length;
        public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
        public int shortNameHash { get { return m_Hash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    /// <summary>
    /// Keeps its parameters and the state last played; it runs no state machine. The played state's normalized
    /// time runs on game time at speed over the length of the controller's clip of that name (1 s without one).
    /// A clip's animation events are declared in the prefab as m_Events = "State: Method@seconds, ...; State2: ...":
    /// once a state of that name is played (or a trigger, a bool set true or an int set nonzero, of that name), each method runs as
    /// a message to the animator's object after that much game time, if the animator is still active then.
    /// The controller's states, declared as m_Controller = "Param: state@seconds; ...": that parameter set plays the state,
    /// whose clip lasts that long; "Param from State: state2@seconds" plays state2 instead while State is the one played
    /// (a transition out of that state, e.g. a box that reopens from its open state through another clip).
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        string m_StateName;
        float m_StartTime, m_StartNormalized;
        [SerializeField] string m_Events = "";
        [SerializeField] string m_Controller = "";
        RuntimeAnimatorController m_Runtime;
        List<KeyValuePair<string, AnimationClip>> m_States;
        static readonly List<KeyValuePair<float, KeyValuePair<Animator, string>>> s_Pending = new List<KeyValuePair<float, KeyValuePair<Animator, string>>>();

        void Enter(string state)
        {
            if (string.IsNullOrEmpty(m_Events)) return;
            foreach (string part in m_Events.Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon < 0 || part.Substring(0, colon).Trim() != state) continue;
                foreach (string e in part.Substring(colon + 1).Split(','))
                {
                    string[] at = e.Split('@');
                    float delay = at.Length > 1 ? float.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture) / (speed > 0f ? speed : 1f) : 0f;
                    s_Pending.Add(new KeyValuePair<float, KeyValuePair<Animator, string>>(Time.time + delay, new KeyValuePair<Animator, string>(this, at[0].Trim())));
                }
            }
        }

        /// <summary>Called by the player loop after Update: the events whose time has come.</summary>
        internal static void RunEvents()
        {
            foreach (var e in s_Pending.ToArray())
            {
                if (e.Key > Time.time) continue;
                s_Pending.Remove(e);
                Animator a = e.Value.Key;
                if (a && a.isActiveAndEnabled) a.gameObject.SendMessage(e.Value.Value);
            }
        }

        /// <summary>m_Controller read once: each parameter and the clip of the state it plays.</summary>
        List<KeyValuePair<string, AnimationClip>> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<KeyValuePair<string, AnimationClip>>();
                    foreach (string part in m_Controller.Split(';'))
                    {
                        string[] kv = part.Split(':');
                        if (kv.Length != 2) continue;
                        string[] at = kv[1].Split('@');
                        m_States.Add(new KeyValuePair<string, AnimationClip>(kv[0].Trim(), new AnimationClip { name = at[0].Trim(), length = float.Parse(at[1], System.Globalization.CultureInfo.InvariantCulture) }));
                    }
                }
                return m_States;
            }
        }

        void Set(string param)
        {
            Enter(param);
            string from = param + " from " + m_StateName;
            if (!States.Exists(state => state.Key == from)) from = param;
            foreach (var state in States)
            {
                if (state.Key == from) Play(state.Value.name);
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (m_Runtime == null && States.Count > 0)
                {
                    m_Runtime = new RuntimeAnimatorController { m_Clips = States.ConvertAll(state => state.Value).ToArray() };
                }
                return m_Runtime;
            }
            set { m_Runtime = value; }
        }
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        T Get<T>(int id) { object v; return m_Params.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

        public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; if (value) Set(name); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; if (value != 0) Set(name); }
        public void SetTrigger(string name) { m_Params[StringToHash(name)] = true; Set(name); }
        public void ResetTrigger(string name) { m_Params.Remove(StringToHash(name)); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_StateName = stateName; m_StartTime = Time.time; m_StartNormalized = normalizedTime;
            Enter(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_StateName == null) return new AnimatorStateInfo();
            var clip = runtimeAnimatorController != null ? runtimeAnimatorController.FindClip(m_StateName) : null;
            float length = clip != null && clip.length > 0f ? clip.length : 1f;
            return new AnimatorStateInfo
            {
                m_Hash = StringToHash(m_StateName), m_Length = length,
                m_NormalizedTime = m_StartNormalized + (Time.time - m_StartTime) * speed / length,
            };
        }
    }

    public class AnimationState
    {
        public string name;
        public float time;
        public bool enabled;
    }

    /// <summary>The legacy animation component: a state per clip name (made on first use) and which one is playing.</summary>
    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationState m_Playing;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return m_Playing != null; } }

        public AnimationState this[string name]
        {
            get
            {
                var s = m_States.Find(x => x.name == name);
                if (s == null) { s = new AnimationState { name = name }; m_States.Add(s); }
                return s;
            }
        }

        /// <summary>Plays the default clip (a state of its name; "" when there is none).</summary>
        public bool Play() { return Play(clip != null ? clip.name : ""); }

        public bool Play(string animation)
        {
            if (m_Playing != null) m_Playing.enabled = false;
            m_Playing = this[animation];
            m_Playing.enabled = true;
            m_Playing.time = 0f;
            return true;
        }

        /// <summary>Applies the current state's pose: nothing to apply here.</summary>
        public void Sample() { }
        public void Stop() { if (m_Playing != null) m_Playing.enabled = false; m_Playing = null; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
    }

    /// <summary>A serialized field of this type that a prefab leaves unset is an empty curve, as Unity's serializer gives.</summary>
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        /// <summary>Cubic Hermite between the keys around time, clamped to the first and last keys.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            var last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                     + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return last.value;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }

        /// <summary>A view of the system's main settings: setting a value sets it on the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
        }

        MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public MainModule main { get { return new MainModule(this); } }
        public float startSize { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>Play and Stop act on the children's systems too, as Unity's do by default.</summary>
        public void Play() { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
        public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false; }
        public void Clear() { }

        /// <summary>Advances the effect by t seconds: there are no particles to move.</summary>
        public void Simulate(float t, bool withChildren, bool restart) { }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    /// <summary>Keeps what it is told to play; nothing is heard. A clip ends after its length in game time.</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_StartTime = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || clip == null) return false;
                return loop || Time.time - m_StartTime < clip.length;
            }
        }

        public void Play() { m_StartTime = Time.time; }
        public void Stop() { m_StartTime = -1f; }
        public void PlayOneShot(AudioClip clip) { }
    }
}
