/*
 * Actor named "Self" by default that stands for the GameObject this component is attached to.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A character that represents the this MonoBehavior.
    /// </summary>
    [AddComponentMenu("")]
    public class SelfActor : LogicActor
    {
        public SelfActor()
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Self";
            }
        }

        public override GameObject Instance
        {
            get
            {
                // Returns the host GameObject. The setter ignores assignments, so the instance
                // cannot be redirected.
                return gameObject;
            }
            set
            {
            }
        }
    }
}
