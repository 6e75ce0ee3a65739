using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A logic node that will transfer playback over to the next node.
    /// </summary>
    public abstract class LogicAction : LogicBlock
    {
    }
}
