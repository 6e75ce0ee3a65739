/*
 * Logging contract taking a severity, a message and optional extra data that defaults to null.
 */
namespace Dortario.Utils.Logger.Service
{
    public interface ILogService
    {
        void AddLog(LogLevel level, object message, object data = null);
    }
}
