// Stand-in for the Bugly crash-reporting SDK, not the SDK itself: it reports nowhere. Once its
// exception handler is enabled it hands the engine's log messages to the registered callback.
using UnityEngine;

public static class BuglyAgent
{
    public delegate void LogCallbackDelegate(string condition, string stackTrace, LogType type);

    private static LogCallbackDelegate ms_fnLogCallback;
    private static bool ms_bDebugMode;
    private static string ms_strAppId;

    public static void ConfigDebugMode(bool enable)
    {
        ms_bDebugMode = enable;
    }

    public static void RegisterLogCallback(LogCallbackDelegate handler)
    {
        ms_fnLogCallback = handler;
    }

    public static void InitWithAppId(string appId)
    {
        ms_strAppId = appId;
        if (ms_bDebugMode)
        {
            Debug.Log("BuglyAgent: init " + ms_strAppId);
        }
    }

    public static void EnableExceptionHandler()
    {
        Application.logMessageReceived -= OnLogMessage;
        Application.logMessageReceived += OnLogMessage;
    }

    private static void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        if (ms_fnLogCallback != null)
        {
            ms_fnLogCallback(condition, stackTrace, type);
        }
    }
}
