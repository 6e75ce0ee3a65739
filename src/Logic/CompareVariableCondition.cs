/*
 * Logic condition that compares a variable's container against either another variable's container
 * or a value stored inline, using the chosen comparison. The inspector shows or hides fields
 * depending on which reference mode is chosen. Play reports the result of the comparison each time
 * it is evaluated.
 */
using Inspector;
using Variable;

namespace Logic
{
    [Descriptor(Name = "Compare Variable")]
    [AdvancedInspector]
    [UnityEngine.AddComponentMenu("")]
    public class CompareVariableCondition : LogicCondition
    {
        [UnityEngine.SerializeField]
        VariableBehaviour variable;

        [UnityEngine.SerializeField]
        VariableCompare condition;

        [UnityEngine.SerializeField]
        VariableReference reference;

        [UnityEngine.SerializeField]
        VariableBehaviour comparaison;

        [UnityEngine.SerializeField]
        VariableContainer container = new VariableContainer();

        [Inspect]
        public VariableBehaviour Variable
        {
            get { return variable; }
            set { variable = value; }
        }

        /// <summary>
        /// The comparison operator is only shown once a variable has been assigned.
        /// </summary>
        [Inspect("IsVariable")]
        [Restrict("RestrictCondition")]
        public VariableCompare Condition
        {
            get { return condition; }
            set { condition = value; }
        }
        public bool IsVariable()
        {
            return variable != null;
        }

        [Inspect]
        public VariableReference Reference
        {
            get { return reference; }
            set { reference = value; }
        }

        /// <summary>
        /// The second variable is only used, and only shown, when the reference mode is Variable.
        /// </summary>
        [Inspect("IsRefVariable")]
        public VariableBehaviour Comparaison
        {
            get { return comparaison; }
            set { comparaison = value; }
        }

        public bool IsRefVariable()
        {
            return reference == VariableReference.Variable;
        }

        /// <summary>
        /// The inline container is shown only when the reference mode is not Variable, and it is
        /// drawn flattened into the parent.
        /// </summary>
        [Inspect("IsRefVariable", false)]
        [DisplayAsParent]
        public VariableContainer Container
        {
            get { return container; }
            set { container = value; }
        }

        public override bool Play()
        {
            // Without a source variable there is nothing to compare, so the condition stays unmet
            // and playback keeps waiting.
            if (variable == null)
            {
                return false;
            }

            // In Variable mode the comparison is against the other variable's live container, so
            // it follows changes to that variable at runtime.
            if (reference == VariableReference.Variable)
            {
                return VariableContainer.Compare(variable.Container, comparaison.Container, condition);
            }

            // Any other reference mode falls back to the value stored inline in this condition.
            return VariableContainer.Compare(variable.Container, container, condition);
        }
    }
}
