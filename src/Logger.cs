/*
 * Static wrapper over Unity's Debug logging that passes each message on only while its level's
 * flag is set. All three flags start true.
 */
using UnityEngine;

public class Logger
{
    private static bool enabledLog = true;
    private static bool enabledError = true;
    private static bool enabledWarning = true;

    public static void Log(string msg) {
        if (enabledLog) {
            Debug.Log(msg);
        }
    }

    public static void Warning(string msg) {
        if (enabledWarning) {
            Debug.LogWarning(msg);
        }
    }

    public static void Error(string msg) {
        if (enabledError) {
            Debug.LogError(msg);
        }
    }
}
