// Stand-in for UnityEngine.Debug: writes to StandIn.Engine's log (printed by the host, read by tests).
using System;
using StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.WriteLog(LogType.Log, message);

        public static void LogWarning(object message) => Engine.WriteLog(LogType.Warning, message);

        public static void LogError(object message) => Engine.WriteLog(LogType.Error, message);

        public static void LogException(Exception exception) => Engine.WriteLog(LogType.Exception, exception);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }
}
