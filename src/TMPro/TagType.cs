/*
 * Kinds of tag value, each nonzero member being a separate power of two.
 */
namespace TMPro
{

    public enum TagType
    {
        None = 0,
        NumericalValue = 1,
        StringValue = 2,
        ColorValue = 4
    }
}
