// Stand-in for Unity User Reporting (UserReportingScript): a user report is written to a local file (time,
// screen, the recent log) instead of being sent, and the path is logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class UserReportingScript : MonoBehaviour
{
    const int LogLines = 200;
    readonly Queue<string> recentLog = new();

    private void Awake() => Application.logMessageReceivedThreaded += OnLogMessage;

    private void OnDestroy() => Application.logMessageReceivedThreaded -= OnLogMessage;

    void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        lock (recentLog)
        {
            recentLog.Enqueue($"{DateTime.Now:HH:mm:ss} {type}: {condition}");
            if (recentLog.Count > LogLines) recentLog.Dequeue();
        }
    }

    public void CreateUserReport()
    {
        var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StarDynasties", "UserReports");
        Directory.CreateDirectory(directory);
        var now = DateTime.Now;
        var path = Path.Combine(directory, $"report-{now:yyyyMMdd-HHmmss-fff}.txt");
        var lines = new List<string> { $"User report {now:yyyy-MM-dd HH:mm:ss}", $"Screen {Screen.width}x{Screen.height}, game time {Time.time:F1}s", "Recent log:" };
        lock (recentLog) lines.AddRange(recentLog);
        File.WriteAllLines(path, lines);
        Debug.Log("User report saved to " + path);
    }
}
