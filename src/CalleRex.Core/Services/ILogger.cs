/*
 * Defines log levels from None to Debug and the logger contract: set a level, then log a message,
 * an Item or an exception at a given level.
 */
using CalleRex.Core.Models;

namespace CalleRex.Core.Services
{
    public enum LogLevel
    {
        None,
        Error,
        Info,
        Debug
    }

    public interface ILogger
    {
        void SetLogLevel(LogLevel level);
        void Log(LogLevel level, string argument, string msg);
        void Log(LogLevel level, string argument, Item item);
        void Log(LogLevel level, System.Exception exception);
    }
}
