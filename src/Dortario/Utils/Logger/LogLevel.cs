/*
 * Log severities in rising order, from Verbose at zero up to Critical at five.
 */
namespace Dortario.Utils.Logger
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
