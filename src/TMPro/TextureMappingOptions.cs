/*
 * Ways a texture may be spread across text: per character, line, paragraph or matched aspect.
 */
namespace TMPro
{

    public enum TextureMappingOptions
    {
        Character,

        Line,

        Paragraph,

        MatchAspect
    }
}
