/*
 * Formats a message, writes it to the Unity console, and then passes the same text with its level
 * to any OnLog subscriber.
 */
using System;

namespace PelbeRio
{
    public enum BLogLevel
    {
        Log,
        Error,
    }

    /// <summary>
    /// 日志输出，OnLog 可监听所有日志
    /// </summary>
    public static class BLog
    {
        public static event Action<string, BLogLevel> OnLog;

        public static void Log(string fmt, params object[] args)
        {
            string content = Format(fmt, args);
            UnityEngine.Debug.Log(content);
            OnLog?.Invoke(content, BLogLevel.Log);
        }

        public static void LogError(string fmt, params object[] args)
        {
            string content = Format(fmt, args);
            UnityEngine.Debug.LogError(content);
            OnLog?.Invoke(content, BLogLevel.Error);
        }

        static string Format(string fmt, object[] args)
        {
            // Without arguments the text is returned as it is, so braces in a plain message are
            // never parsed; with arguments, string.Format throws on a placeholder such as "{1}"
            // when only one argument is given.
            if (args == null || args.Length == 0)
            {
                return fmt;
            }
            return string.Format(fmt, args);
        }
    }
}
