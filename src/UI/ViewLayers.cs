/*
 * Screen layers from back to modal, their declaration order giving ranks zero to three.
 */
namespace UI
{
    public enum ViewLayers
    {
        Back,
        Main,
        Prompt,
        Modal,
    }
}
