/*
 * Static wrappers over Unity's Debug logging that print only while ClientConfig.showLog is true.
 * Info and Print log at the normal level, and Log, LogWarning and LogError pass an optional
 * context object that the editor highlights when the message is selected.
 */
using UnityEngine;
using BasicScript;

public class Trace
{
    public static void Info(object message)
    {
        if (ClientConfig.showLog)
        {
            Debug.Log(message);
        }
    }

    public static void Print(object message) {
        if (ClientConfig.showLog)
        {
            Debug.Log(message);
        }
    }

    public static void Log(object message, Object context = null)
    {
        if (ClientConfig.showLog)
        {
            Debug.Log(message, context);
        }
    }

    public static void LogWarning(object message, Object context = null)
    {
        if (ClientConfig.showLog)
        {
            Debug.LogWarning(message, context);
        }
    }

    public static void LogError(object message, Object context = null)
    {
        if (ClientConfig.showLog)
        {
            Debug.LogError(message, context);
        }
    }
}
