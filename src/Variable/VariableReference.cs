/*
 * Chooses whether an operand is read from a variable or given as a direct value.
 */
namespace Variable
{

    public enum VariableReference
    {
        Variable,
        Value
    }
}
