/*
 * Implements ILogger with overloads that take a level plus a message, an Item or an exception, and
 * a level setter; none of the shown bodies store or write anything.
 */
using System;
using CalleRex.Core.Models;
using CalleRex.Core.Services;

namespace CalleRex.Core.Helpers
{
    public class Logger : ILogger
    {
        public void Log(LogLevel level, string argument, string msg)
        {
        }

        public void Log(LogLevel level, string argument, Item item)
        {
        }

        public void Log(LogLevel level, Exception exception)
        {
        }

        public void SetLogLevel(LogLevel level)
        {

        }
    }
}
