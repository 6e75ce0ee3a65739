/*
 * Render switch where zero means no rendering and 0xFF sets all eight low bits.
 */
namespace TMPro
{

    public enum TextRenderFlags
    {
        DontRender = 0x00,
        Render = 0xFF
    }
}
