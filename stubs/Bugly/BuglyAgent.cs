// Stand-in for the Bugly crash-report agent (BuglyAgent): written for this project from the game's calls; logs each call.
using UnityEngine;

/// <summary>Crash reporting; every call is logged.</summary>
public static class BuglyAgent
{
    public static void InitWithAppId(string appId) { Debug.Log("BuglyAgent.InitWithAppId(" + appId + ")"); }

    public static void EnableExceptionHandler() { Debug.Log("BuglyAgent.EnableExceptionHandler()"); }
}
