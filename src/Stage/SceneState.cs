/*
 * Play state of a stage. The default is Stop, so a first Play initialises the stage.
 */
namespace Stage
{
    public enum SceneState
    {
        Stop,
        Play,
        Pause,
        Resolved
    }
}
