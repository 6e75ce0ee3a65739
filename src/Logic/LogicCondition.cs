namespace Logic
{
    /// <summary>
    /// A logic node where playback will be held up until this condition changes.
    /// </summary>
    public abstract class LogicCondition : LogicBlock
    {
    }
}
