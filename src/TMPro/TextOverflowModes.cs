/*
 * Ways to handle text that exceeds its area, each with a fixed stored number.
 */
namespace TMPro
{

    public enum TextOverflowModes
    {
        Overflow = 0,

        Ellipsis = 1,

        Masking = 2,

        Truncate = 3,

        ScrollRect = 4,

        Page = 5,
    }
}
