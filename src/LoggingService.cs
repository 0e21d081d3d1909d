/*
 * Writes the library's log messages with their level through System.Diagnostics.Trace, so the host
 * decides by its trace listeners where they go.
 */
using System;
using System.Diagnostics;

namespace De.Torderel.CPWS.Framework.Utils
{
    public enum LogLevelEnum
    {
        Error,
        Warning,
        Info,
        SuccessAudit
    }

    public static class LoggingService
    {
        public static void Log(LogLevelEnum level, string message)
        {
            Trace.WriteLine(level + ": " + message);
        }
    }
}
