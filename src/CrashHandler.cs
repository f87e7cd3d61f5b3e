using UnityEngine;

/// <summary>
/// Pauses the editor on logged exceptions; in a build, quits when CrashOnException is set.
/// </summary>
public class CrashHandler : MonoBehaviour
{
    /// <summary>
    /// Static, so it applies to every handler and may be set before Start.
    /// </summary>
    public static bool CrashOnException = false;

    void Start()
    {
        // Each instance adds a handler and removes it when destroyed.
        Application.logMessageReceived += OnLogException;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= OnLogException;
    }

    private static void OnLogException(string message, string stackTrace, LogType logType)
    {
        if (logType == LogType.Exception)
        {
            if (Application.isEditor)
            {
                // Pauses play mode at the frame the exception was logged.
                Debug.Break();
            }
            else if (CrashOnException)
            {
                Application.Quit();
            }
        }
    }
}
