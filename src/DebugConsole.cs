using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour
{
    public Text debugText;
    public int maxLines = 20; // Maximum number of lines to display
    private string logMessages = "";
    private int lineCount = 0;

    /// <summary>
    /// Subscribed only while enabled, so logs raised while disabled never appear.
    /// </summary>
    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    /// <summary>
    /// Errors and exceptions also append their stack trace; every entry ends with a newline.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string logEntry = "";

        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
                logEntry = "<color=red>" + logString + "</color>\n" + "<color=red>" + stackTrace + "</color>\n";
                break;
            case LogType.Warning:
                logEntry = "<color=yellow>" + logString + "</color>\n";
                break;
            default:
                logEntry = logString + "\n";
                break;
        }

        logMessages += logEntry; // Add new log message
        lineCount += logEntry.Split('\n').Length - 1; // Increase line count by the entry's lines

        // While the number of lines exceeds maxLines, remove the oldest line
        while (lineCount > maxLines)
        {
            // Removes text up to and including the first newline; with maxLines 20, a 21st line
            // drops the oldest one.
            int firstNewLineIndex = logMessages.IndexOf("\n");
            logMessages = logMessages.Substring(firstNewLineIndex + 1); // Remove the oldest line
            lineCount--; // Decrease line count
        }

        // debugText must be assigned, or every log call throws here.
        debugText.text = logMessages; // Update the UI text
    }
}
