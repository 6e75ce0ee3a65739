/*
 * The log level a debug message is written at.
 */
namespace Logic
{
    public enum DebugType
    {
        Log,
        Warning,
        Error
    }
}
