using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// Stands in for what the engine stand-in does not play: the rower's rowing clip (paddles), the ragdoll's
    /// fall (the rower's body) and the shark's swim (its segments). Moves this object down from where it
    /// started by depth × (1 − cos 2π(t / period + phase)) / 2, so it dips once a period and comes back up:
    /// with a chaser while it follows the boat; with a boat while it rows (alive and under way) or, with
    /// whileDead, once it is dead.
    /// </summary>
    public class Dip : MonoBehaviour
    {
        public Chaser chaser;
        public DragBoat boat;
        public bool whileDead;
        public float depth = 0.3f;
        public float period = 1f;
        public float phase;

        Vector3 _rest;
        float _time;

        void Start()
        {
            _rest = transform.localPosition;
        }

        void Update()
        {
            if (chaser != null ? !chaser.follow : whileDead ? boat.isAlive : !boat.isAlive || boat.speed <= 0f)
            {
                return;
            }
            _time += Time.deltaTime;
            float dip = depth * (1f - Mathf.Cos(2f * Mathf.PI * (_time / period + phase))) / 2f;
            transform.localPosition = _rest + Vector3.down * dip;
        }
    }
}
