using System;
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Context of the logic tree eg. object state.
    /// </summary>
    [Serializable]
    [AdvancedInspector]
    public abstract class LogicActor : ComponentMonoBehaviour
    {
        [SerializeField]
        protected string name = string.Empty;

        /// <summary>
        /// The name of this actor.
        /// </summary>
        [Inspect]
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The game instance of this character.
        /// </summary>
        public abstract GameObject Instance { get; set; }

        /// <summary>
        /// Performs initialization logic.
        /// </summary>
        public virtual void Enable()
        {
        }

        /// <summary>
        /// Performs destruction logic.
        /// </summary>
        public virtual void Disable()
        {
        }
    }
}
