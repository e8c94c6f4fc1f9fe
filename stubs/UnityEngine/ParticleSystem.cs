// Stand-in for UnityEngine's particle module: ParticleSystem keeps its play state and emits nothing; it
// logs where it plays and where a playing one stops, so a run shows its effects.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>Settings block; a class here so that <c>ps.main.duration = x</c> sticks.</summary>
        public class MainModule
        {
            public float duration = 5f;
        }

        readonly MainModule m_Main = new MainModule();

        public MainModule main { get { return m_Main; } }

        /// <summary>True from Play until Stop.</summary>
        public bool isPlaying { get; private set; }

        public void Play() { Play(true); }
        public void Stop() { Stop(true); }
        public void Clear() { }
        public void Clear(bool withChildren) { }

        public void Play(bool withChildren)
        {
            Debug.Log("[Particles] " + name + " plays at " + transform.position);
            isPlaying = true;
            if (withChildren)
            {
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                {
                    child.isPlaying = true;
                }
            }
        }

        public void Stop(bool withChildren)
        {
            if (isPlaying)
            {
                Debug.Log("[Particles] " + name + " stops at " + transform.position);
            }
            isPlaying = false;
            if (withChildren)
            {
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                {
                    child.isPlaying = false;
                }
            }
        }
    }
}
