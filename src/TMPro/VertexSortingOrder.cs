/*
 * Vertex ordering choices, normal, reversed or by depth, with fixed stored numbers.
 */
namespace TMPro
{

    public enum VertexSortingOrder
    {
        Normal = 0,
        Reverse = 1,
        Depth = 2
    }
}
