/*
 * Kinds of toggle, with NONE as the zero default for an unset field.
 */
namespace UI
{

    public enum EToggleType
    {
        NONE,
        POSITION,
        COLOR,
        ANIMATION,
    }
}
