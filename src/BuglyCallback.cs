/*
 * Abstract hook for a handler that receives Unity log callbacks.
 */
using UnityEngine;


public abstract class BuglyCallback
{
    public abstract void OnApplicationLogCallbackHandler(string condition, string stackTrace, LogType type);
}
