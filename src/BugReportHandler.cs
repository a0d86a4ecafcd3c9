using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Error reports: a report is logged and written to a local file (bug_reports.txt in the persistent
/// data folder).
/// </summary>
public class BugReportHandler : MonoBehaviour
{
    public const string REPORTS_FILE = "bug_reports.txt";

    /// <summary>
    /// Reports an error; automatic is true when the game sends it by itself (not the player).
    /// </summary>
    public void SendErrorReport(string description, bool automatic)
    {
        string line = $"[{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}] {(automatic ? "automatic" : "player")} report: {description}";
        Debug.LogError("Error report (kept locally, offline): " + description);
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(Path.Combine(Application.persistentDataPath, REPORTS_FILE), line + Environment.NewLine);
        }
        catch (IOException e)
        {
            // The report must not hide the error it tells of.
            Debug.LogError("Could not write the error report: " + e.Message);
        }
    }
}
