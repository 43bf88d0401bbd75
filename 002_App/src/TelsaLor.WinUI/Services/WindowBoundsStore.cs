using System.Runtime.InteropServices;
using TelsaLor.Core.Local;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;

namespace TelsaLor.App.Services;

/// <summary>
/// Persists the window's normal bounds and maximized state. <see cref="WindowBounds"/> and
/// <see cref="WindowPlacement"/> speak logical DIPs; AppWindow and DisplayArea take physical px.
/// All conversion is localized here, using GetDpiForWindow (per-monitor scale).
/// Restore subscribes to change events once it has placed the window.
/// </summary>
public sealed class WindowBoundsStore
{
    private const string BoundsKey = "window.bounds";
    private const string MaximizedKey = "window.maximized";

    private readonly AppWindow _window;
    private readonly nint _hwnd;
    private readonly DispatcherQueueTimer _debounce;
    private WindowBounds? _lastNormal;

    public WindowBoundsStore(AppWindow window, nint hwnd, DispatcherQueue ui)
    {
        _window = window;
        _hwnd = hwnd;
        _debounce = ui.CreateTimer();
        _debounce.Interval = TimeSpan.FromMilliseconds(400);
        _debounce.IsRepeating = false;
        _debounce.Tick += (_, _) => Save();
    }

    /// <summary>Physical px per DIP for this window's monitor (96 @100%).</summary>
    private double Scale => NativeDpi.GetDpiForWindow(_hwnd) / 96.0;

    public void Restore()
    {
        var saved = WindowPlacement.Parse(LocalSettings.GetString(BoundsKey));
        double scale = Scale;
        var mon = saved.HasValue
            ? DisplayArea.GetFromRect(ToPhysical(saved.Value, scale), DisplayAreaFallback.Nearest)
            : DisplayArea.GetFromWindowId(_window.Id, DisplayAreaFallback.Nearest);
        var work = ToDip(mon.WorkArea, scale); // monitor logical size at THIS scale

        // Offscreen (display moved): snap to the work area's origin, keep the size.
        if (saved.HasValue && !WindowPlacement.Overlaps(saved.Value, work))
        {
            var s = saved.Value;
            saved = new WindowBounds(work.X, work.Y, s.Width, s.Height);
        }

        var r = WindowPlacement.Restore(saved, work); // size from the saved normal, else default
        _lastNormal = r;
        _window.MoveAndResize(ToPhysical(r, scale));

        if (LocalSettings.GetInt(MaximizedKey) == 1
            && _window.Presenter is OverlappedPresenter op) op.Maximize();
        _window.Changed += OnChanged;
    }

    private void OnChanged(AppWindow sender, AppWindowChangedEventArgs e)
    {
        if (!e.DidSizeChange && !e.DidPositionChange && !e.DidPresenterChange) return;
        // Remember the normal rect only (don't clobber it while maximized).
        if (_window.Presenter is OverlappedPresenter op
            && op.State == OverlappedPresenterState.Restored
            && _window.Size.Width > 0)
        {
            double s = Scale;
            _lastNormal = new WindowBounds(
                (int)Math.Round(_window.Position.X / s), (int)Math.Round(_window.Position.Y / s),
                (int)Math.Round(_window.Size.Width / s), (int)Math.Round(_window.Size.Height / s));
        }
        _debounce.Stop(); _debounce.Start();
    }

    public void Save()
    {
        _debounce.Stop();
        if (_lastNormal is { } b) LocalSettings.Set(BoundsKey, WindowPlacement.Serialize(b));
        bool max = _window.Presenter is OverlappedPresenter op && op.State == OverlappedPresenterState.Maximized;
        LocalSettings.Set(MaximizedKey, max ? 1 : 0);
    }

    private static Windows.Graphics.RectInt32 ToPhysical(WindowBounds b, double scale) =>
        new((int)Math.Round(b.X * scale), (int)Math.Round(b.Y * scale),
            (int)Math.Round(b.Width * scale), (int)Math.Round(b.Height * scale));
    private static WindowBounds ToDip(Windows.Graphics.RectInt32 r, double scale) =>
        new((int)Math.Round(r.X / scale), (int)Math.Round(r.Y / scale),
            (int)Math.Round(r.Width / scale), (int)Math.Round(r.Height / scale));

    private static class NativeDpi
    {
        [DllImport("user32.dll")] public static extern uint GetDpiForWindow(nint hWnd);
    }
}
