/*
 * A component that holds one variable, which logic blocks read, compare and change.
 */
using UnityEngine;
using Variable;

public class VariableBehaviour : MonoBehaviour
{
    [SerializeField]
    private VariableContainer container = new VariableContainer();

    public VariableType Type
    {
        get { return container.type; }
    }

    public object Value
    {
        get { return container.Value; }
        set { container.Value = value; }
    }

    public VariableContainer Container
    {
        get { return container; }
        set { container = value; }
    }
}
