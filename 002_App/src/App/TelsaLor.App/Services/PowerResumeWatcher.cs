/*
 * Raises Resumed when Windows reports a resume from sleep. Attach subclasses a window through
 * comctl32, and the subclass procedure watches power broadcasts, queues matching ones to
 * App.DispatcherQueue, then passes every message on to default handling.
 */
using System.Runtime.InteropServices;

namespace TelsaLor.App.Services;

public static class PowerResumeWatcher
{
    const uint WmPowerBroadcast = 0x0218;
    const int PbtApmResumeSuspend = 0x0007;
    const int PbtApmResumeAutomatic = 0x0012;

    public static event Action? Resumed;

    public static void Attach(nint hwnd)
    {
        // Failure is logged rather than thrown, so the app keeps running without resume events.
        if (!SetWindowSubclass(hwnd, Proc, 2, 0))
            CrashLog.Write("power/subclass", new InvalidOperationException($"SetWindowSubclass 실패 {Marshal.GetLastWin32Error()}"));
    }

    static nint OnMessage(nint hWnd, uint msg, nint wParam, nint lParam, nuint id, nuint refData)
    {
        if (msg == WmPowerBroadcast && (wParam == PbtApmResumeSuspend || wParam == PbtApmResumeAutomatic))
        {
            CrashLog.Note("power/resume", $"pbt=0x{wParam:X}");
            // Handlers run later from the dispatcher queue, not inside the window procedure.
            App.DispatcherQueue.TryEnqueue(() => Resumed?.Invoke());
        }
        return DefSubclassProc(hWnd, msg, wParam, lParam);
    }

    /// <summary>
    /// The static field keeps the delegate reachable while native code holds a pointer to it.
    /// </summary>
    static readonly SubclassProc Proc = OnMessage;

    delegate nint SubclassProc(nint hWnd, uint msg, nint wParam, nint lParam, nuint id, nuint refData);

    [DllImport("comctl32.dll", SetLastError = true)]
    static extern bool SetWindowSubclass(nint hWnd, SubclassProc proc, nuint id, nuint refData);

    [DllImport("comctl32.dll")]
    static extern nint DefSubclassProc(nint hWnd, uint msg, nint wParam, nint lParam);
}
