// Stand-in for Unity User Reporting (UserReportingScript): CreateUserReport shows the user-report form (the scene's
// canvas "UserReportForm", given a summary and a description field, SUBMIT and CANCEL); a submitted report is written
// to a local file (time, screen, the player's words, the recent log) instead of being sent, and the path is logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class UserReportingScript : MonoBehaviour
{
    const int LogLines = 200;
    readonly Queue<string> recentLog = new();
    Canvas form;
    InputField summary, description;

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
        if (summary == null)
        {
            form = GameObject.Find("UserReportForm").GetComponent<Canvas>();
            Add<Text>("Title").text = "Tell us what happened";
            summary = Add<InputField>("Summary");
            description = Add<InputField>("Description");
            AddButton("SUBMIT", Submit);
            AddButton("CANCEL", () => form.enabled = false);
        }
        summary.text = description.text = "";
        form.enabled = true;
    }

    T Add<T>(string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(form.transform, false);
        return go.AddComponent<T>();
    }

    void AddButton(string text, Action click)
    {
        var label = Add<Text>(text);
        label.text = text;
        var entry = new EventTrigger.Entry();
        entry.callback.AddListener(_ => click());
        label.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    void Submit()
    {
        form.enabled = false;
        var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StarDynasties", "UserReports");
        Directory.CreateDirectory(directory);
        var now = DateTime.Now;
        var path = Path.Combine(directory, $"report-{now:yyyyMMdd-HHmmss-fff}.txt");
        var lines = new List<string> { $"User report {now:yyyy-MM-dd HH:mm:ss}", $"Screen {Screen.width}x{Screen.height}, game time {Time.time:F1}s",
            "Summary: " + summary.text, "Description: " + description.text, "Recent log:" };
        lock (recentLog) lines.AddRange(recentLog);
        File.WriteAllLines(path, lines);
        Debug.Log("User report saved to " + path);
    }
}
