// Stand-in for UnityEngine's animation module: Animator keeps its parameters and plays clips that
// scene code maps to triggers or state names, sending their animation events to its GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>Seconds; settable here, since scene code builds the clip.</summary>
        public float length { get; set; }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); m_Events.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }
    }

    /// <summary>
    /// Scene code builds one and maps trigger or state names to clips:
    /// <c>controller.Add("Break", 1.5f, (0.8f, "PlayPiggyPopParticles"), (1.4f, "DidFinishParticles"))</c>.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

        public AnimationClip[] animationClips
        {
            get { return new List<AnimationClip>(m_Clips.Values).ToArray(); }
        }

        /// <summary>Maps a trigger or state name to a clip.</summary>
        public void Map(string triggerOrState, AnimationClip clip)
        {
            m_Clips[triggerOrState] = clip;
        }

        /// <summary>Maps a trigger or state name to a new clip of that length with events (time, function).</summary>
        public AnimationClip Add(string triggerOrState, float length, params (float time, string function)[] events)
        {
            var clip = new AnimationClip { name = triggerOrState, length = length };
            foreach (var e in events)
            {
                clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
            }
            Map(triggerOrState, clip);
            return clip;
        }

        public AnimationClip ClipFor(string triggerOrState)
        {
            AnimationClip clip;
            return m_Clips.TryGetValue(triggerOrState, out clip) ? clip : null;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        AnimationClip m_Clip;
        AnimationEvent[] m_Events;
        string m_State;
        float m_Time;
        int m_NextEvent;
        int m_Plays;

        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorUpdateMode updateMode;
        public float speed = 1f;

        /// <summary>The trigger or state whose clip plays now, or null.</summary>
        public string currentState
        {
            get { return m_Clip != null ? m_State : null; }
        }

        /// <summary>Plays the mapped clip if there is one (the trigger is then used up); else the trigger stays set.</summary>
        public void SetTrigger(string name)
        {
            if (!Begin(name))
            {
                m_Triggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }

        /// <summary>Also true for a trigger that is set and not used up.</summary>
        public bool GetBool(string name)
        {
            object v;
            return m_Triggers.Contains(name) || (m_Params.TryGetValue(name, out v) && v is bool && (bool)v);
        }

        public float GetFloat(string name)
        {
            object v;
            return m_Params.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        public int GetInteger(string name)
        {
            object v;
            return m_Params.TryGetValue(name, out v) && v is int ? (int)v : 0;
        }

        public void Play(string stateName)
        {
            Begin(stateName);
        }

        bool Begin(string name)
        {
            var clip = runtimeAnimatorController != null ? runtimeAnimatorController.ClipFor(name) : null;
            if (clip == null)
            {
                return false;
            }
            m_Clip = clip;
            m_Events = clip.events;
            System.Array.Sort(m_Events, (a, b) => a.time.CompareTo(b.time));
            m_State = name;
            m_Time = 0f;
            m_NextEvent = 0;
            m_Plays++;
            return true;
        }

        /// <summary>Advances the clip (scaled or unscaled time) and sends the events it passes.</summary>
        void Update()
        {
            if (m_Clip == null)
            {
                return;
            }
            var clip = m_Clip;
            int play = m_Plays;
            m_Time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            var events = m_Events;
            while (m_Plays == play && m_NextEvent < events.Length && events[m_NextEvent].time <= m_Time)
            {
                var e = events[m_NextEvent++];
                Engine.Dispatch(gameObject, e.functionName, null);
            }
            if (m_Plays == play && m_Time >= clip.length)
            {
                m_Clip = null;
            }
        }
    }
}
