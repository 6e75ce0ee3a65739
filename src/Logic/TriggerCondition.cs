/*
 * Condition that is met while a target object stays inside a trigger collider. Init subscribes to
 * the trigger's EventRouter TriggerStayed event; the handler sets a flag, and FixedUpdate clears
 * it each physics step. Play reports the flag only between Enable and Disable.
 */
using Inspector;
using UnityEngine;
using Events;

namespace Logic
{
    /// <summary>
    /// Tests if a trigger is occupied by a specific object.
    /// </summary>
    [AdvancedInspector]
    [AddComponentMenu("")]
    [Descriptor(Name="Trigger Zone")]
    public class TriggerCondition : LogicCondition
    {
        [Inspect]
        public GameObjectReference target;

        [Inspect]
        public GameObjectReference trigger;

        private EventRouter sender = null;
        private bool collided = false;
        private bool started = false;

        public override void Init()
        {
            // Both references resolve through ObjectID lookups, so they only resolve while the
            // objects are active in the scene.
            GameObject trig = trigger;
            if (trig != null)
            {
                sender = trig.GetComponent<EventRouter>();
            }
            if (sender != null)
            {
                // Without an EventRouter there is no subscription, and Play then never reports
                // true.
                sender.TriggerStayed += TriggerStayed;
            }
        }

        void FixedUpdate()
        {
            // Cleared at the start of each physics step, so the flag reflects only the stay events
            // of the current step.
            collided = false;
        }

        protected void TriggerStayed(object sender, Collider collider)
        {
            GameObject targetObject = target;
            // The comparison is by exact GameObject, so a collider on a child of the target does
            // not count.
            if (targetObject != null && targetObject == collider.gameObject)
            {
                collided = true;
            }
        }

        public override void Enable()
        {
            started = true;
        }

        public override bool Play()
        {
            // The condition stays unmet before Enable, after Disable, and when Init found no
            // router.
            if (!started || sender == null)
            {
                return false;
            }
            return collided;
        }

        public override void Disable()
        {
            started = false;
            base.Disable();
        }
    }
}
