/*
 * Shuts the app down when the Windows session ends by subclassing a window and handling the query
 * and end-session messages ahead of default processing.
 */
using System.Runtime.InteropServices;

namespace TelsaLor.App.Services;

public static class SessionEndHandler
{
    const uint WmQueryEndSession = 0x0011;
    const uint WmEndSession = 0x0016;

    public static void Attach(nint hwnd)
    {
        // The subclass is identified by callback and id together; a failure is only logged.
        if (!SetWindowSubclass(hwnd, Proc, 1, 0))
            CrashLog.Write("session/subclass", new InvalidOperationException($"SetWindowSubclass 실패 {Marshal.GetLastWin32Error()}"));
    }

    static nint OnMessage(nint hWnd, uint msg, nint wParam, nint lParam, nuint id, nuint refData)
    {
        if (msg == WmQueryEndSession)
            return 1;
        // A zero wParam means the session end was cancelled, so that case falls through to default
        // handling.
        if (msg == WmEndSession && wParam != 0)
        {
            CrashLog.Note("exit/session", $"lParam=0x{lParam:X}");
            App.ShellExit();
            return 0;
        }
        return DefSubclassProc(hWnd, msg, wParam, lParam);
    }

    /// <summary>
    /// The static field keeps the delegate alive while native code holds it.
    /// </summary>
    static readonly SubclassProc Proc = OnMessage;

    delegate nint SubclassProc(nint hWnd, uint msg, nint wParam, nint lParam, nuint id, nuint refData);

    [DllImport("comctl32.dll", SetLastError = true)]
    static extern bool SetWindowSubclass(nint hWnd, SubclassProc proc, nuint id, nuint refData);

    [DllImport("comctl32.dll")]
    static extern nint DefSubclassProc(nint hWnd, uint msg, nint wParam, nint lParam);
}
