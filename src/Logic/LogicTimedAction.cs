using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Provides length based actions for the logic.
    /// </summary>
    public abstract class LogicTimedAction : LogicAction
    {
        [SerializeField]
        protected float actionLength = 1.0f;

        /// <summary>
        /// The length of the action's effect.
        /// </summary>
		[Inspect]
		public float ActionLength
        {
            get
            {
                return actionLength;
            }
            set
            {
                actionLength = Mathf.Clamp(value, 0.0f, float.MaxValue);
            }
        }
    }
}
