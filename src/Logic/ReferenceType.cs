/*
 * How a LogicReference finds its GameObject: through an actor, a GUID reference or a direct object.
 */
namespace Logic
{
    public enum ReferenceType
    {
        Actor,
        Reference,
        Object
    }
}
