/*
 * Kinds of value a variable may hold, from boolean up to Unity bounds.
 */
namespace Variable
{

    public enum VariableType
    {
        Boolean,
        Integer,
        Float,
        String,
        Vector2,
        Vector3,
        Vector4,
        Color,
        Rect,
        Bounds
    }
}
