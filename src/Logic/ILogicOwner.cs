namespace Logic
{
    /// <summary>
    /// Something that holds logic blocks and gives them their actor and the actors they may use.
    /// </summary>
    public interface ILogicOwner
    {
        LogicActor Actor { get; }
        LogicActor[] AvailableActors { get; }
    }
}
