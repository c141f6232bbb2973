/*
 * Sends each message to the engine's log and, when the debug console instance exists, also to that
 * console's normal, warning or error output.
 */
using System;
using UnityEngine;

/// <summary>
/// 日志：写入引擎的Debug日志，有调试窗口（IxDebugConsole）时同时输出到窗口
/// </summary>
public class Logger
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
        if (IxDebugConsole.ms_kSig != null)
        {
            IxDebugConsole.ms_kSig.TextOutNormal(msg);
        }
    }

    public static void LogWarn(string msg)
    {
        Debug.LogWarning(msg);
        if (IxDebugConsole.ms_kSig != null)
        {
            IxDebugConsole.ms_kSig.TextOutWarning(msg);
        }
    }

    /// <summary>
    /// toLog：写入日志；withStack：附上调用处的堆栈
    /// </summary>
    public static void LogError(string msg, bool toLog, bool withStack)
    {
        // The stack is appended before the toLog check, so with toLog false the message is built
        // and then dropped.
        if (withStack)
        {
            msg += "\n" + Environment.StackTrace;
        }
        if (!toLog)
        {
            return;
        }
        Debug.LogError(msg);
        if (IxDebugConsole.ms_kSig != null)
        {
            IxDebugConsole.ms_kSig.TextOutError(msg);
        }
    }

    public static void LogError(string msg, Exception ex)
    {
        // The exception's ToString, including its stack, is appended directly after msg with no
        // separator.
        LogError(msg + ex, true, false);
    }
}
