using System.Collections.Generic;
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Base block of a single logic section.
    /// </summary>
    [AdvancedInspector]
    public abstract class LogicBlock : ComponentMonoBehaviour, ILogicOwner
    {
        public LogicActor Actor
        {
            get
            {
                ILogicOwner parent = Owner as ILogicOwner;
                if (parent != null)
                {
                    return parent.Actor;
                }

                return null;
            }
        }

        public LogicActor[] AvailableActors
        {
            get
            {
                List<LogicActor> actors = new List<LogicActor>();
				actors.AddRange(GlobalManager.GlobalActors);

                if (Owner == null)
                {
                    return actors.ToArray();
                }

                ILogicOwner parent = Owner as ILogicOwner;
                if (parent == null)
                {
                    return actors.ToArray();
                }
                actors.AddRange(parent.AvailableActors);
                return actors.ToArray();
            }
        }

        /// <summary>
        /// Initialization step.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Enables the logic section.
        /// </summary>
        public virtual void Enable()
        {
        }

        /// <summary>
        /// Draws on-screen elements.
        /// </summary>
        public virtual void Draw()
        {
        }

        /// <summary>
        /// Processes logic instructions.
        /// </summary>
        /// <returns>True for finished.</returns>
        public abstract bool Play();

        /// <summary>
        /// Disables the logic section.
        /// </summary>
        public virtual void Disable()
        {
        }

        /// <summary>
        /// Processes important duplicate information.
        /// </summary>
        public virtual void Copy()
        {
        }

        /// <summary>
        /// Gets the string representation.
        /// </summary>
        public override string ToString()
        {
            object[] attributes = GetType().GetCustomAttributes(typeof(DescriptorAttribute), true);
            if (attributes.Length == 0)
            {
                return base.ToString();
            }

            DescriptorAttribute descriptor = attributes[0] as DescriptorAttribute;
            return descriptor.Name;
        }
    }
}
