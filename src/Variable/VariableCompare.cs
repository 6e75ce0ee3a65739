/*
 * Comparison tests between two values: equality, inequality and the four ordered bounds.
 */
namespace Variable
{

    public enum VariableCompare
    {
        Equal,
        NotEqual,
        Bigger,
        BiggerOrEqual,
        Smaller,
        SmallerOrEqual
    }
}
