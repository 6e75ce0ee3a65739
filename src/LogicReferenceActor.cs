/*
 * Actor whose instance is resolved through a LogicReference, which may point to another actor, an
 * ID reference or a direct object. Assignments to Instance are ignored.
 */
using Inspector;
using Logic;
using UnityEngine;

[AdvancedInspector]
[AddComponentMenu("")]
public class LogicReferenceActor : LogicActor
{
    [Inspect]
    public LogicReference reference = new LogicReference();

    public override GameObject Instance
    {
        get
        {
            return reference;
        }
        set
        {
        }
    }

    public override void Enable()
    {
    }
}
