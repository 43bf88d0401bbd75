/*
 * Turns launch at sign-in on or off by writing or deleting a per-user Run registry value whose
 * name includes AppIdentity.Suffix.
 */
using Microsoft.Win32;

namespace TelsaLor.App.Services;

public static class StartupRegistration
{
    const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    public static string ValueName => "TelsaLor" + AppIdentity.Suffix;

    public static bool IsEnabled
    {
        get
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKey);
            // A missing key, or a value that is not a string, reads as disabled.
            return key?.GetValue(ValueName) is string;
        }
    }

    public static void Enable()
    {
        var exe = Environment.ProcessPath
            ?? throw new InvalidOperationException("실행 파일 경로를 알 수 없다");
        using var key = Registry.CurrentUser.CreateSubKey(RunKey);
        // The quoted path keeps spaces in the executable path intact.
        key.SetValue(ValueName, $"\"{exe}\" --quiet-start");
    }

    public static void Disable()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
        // Does nothing when the key or the value is absent.
        key?.DeleteValue(ValueName, throwOnMissingValue: false);
    }
}
