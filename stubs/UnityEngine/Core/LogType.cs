// Stand-in for UnityEngine.LogType: the kind of a log message, as Application.logMessageReceived reports it.
namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }
}
