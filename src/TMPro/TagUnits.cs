/*
 * Units a tag value may be given in: pixels, font units or percentage.
 */
namespace TMPro
{

    public enum TagUnits
    {
        Pixels,
        FontUnits,
        Percentage,
    }
}
