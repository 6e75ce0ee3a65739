/*
 * Operations applied to a stored value, each arithmetic kind paired with a matching To form.
 */
namespace Variable
{
    public enum VariableAction
    {
        Set,
        Addition,
        AdditionTo,
        Substraction,
        SubstractionTo,
        Multiplication,
        MultiplicationTo,
        Division,
        DivisionTo
    }
}
