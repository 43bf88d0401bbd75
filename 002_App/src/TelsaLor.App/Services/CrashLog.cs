namespace TelsaLor.App.Services;

using System;
using System.IO;

/// <summary>Diagnostics that survive the window that produced them.</summary>
public static class CrashLog
{
    private static string Dir => AppPaths.DataDir;

    public static void Write(string tag, Exception ex)
    {
        try
        {
            _ = Directory.CreateDirectory(Dir);
            string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {tag}: {ex}\n\n";
            File.AppendAllText(Path.Combine(Dir, "crash.log"), line);
        }
        catch { /* diagnostics must never be the thing that crashes the app */ }
    }

    /// <summary>A plain breadcrumb, for the gap where nothing throws and nothing logs.</summary>
    public static void Note(string tag, string message)
    {
        try
        {
            _ = Directory.CreateDirectory(Dir);
            File.AppendAllText(Path.Combine(Dir, "lifecycle.log"),
                $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] pid={Environment.ProcessId} {tag}: {message}\n");
        }
        catch { }
    }
}
