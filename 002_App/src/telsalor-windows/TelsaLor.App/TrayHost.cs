using H.NotifyIcon.Core;
using TelsaLor.App.Services;
using Windows.Graphics;

namespace TelsaLor.App;

/// <summary>
/// 알림 영역의 아이콘. 누르면 <see cref="TrayFlyoutWindow"/>를 작업 표시줄 옆에 띄우고(다시 누르면 닫고),
/// 툴팁에 읽지 않은 수를 보인다. 플라이아웃의 각 항목은 메인 창의 화면으로 이어진다.
/// </summary>
public sealed class TrayHost : IDisposable
{
    private const string AppName = "TelsaLor";

    private readonly System.Drawing.Icon _image;
    private readonly TrayIcon _icon;
    private readonly TrayFlyoutWindow _flyout;

    public TrayHost(MainWindow window)
    {
        _flyout = new TrayFlyoutWindow
        {
            OpenChannel = window.ShowChannel,
            OpenAll = window.ShowShell,
            OpenSettings = window.ShowSettings,
            Exit = App.ShellExit,
            OpenDDay = window.ShowDDay,
            OpenTodo = window.ShowTodo,
            OpenOperatorResponse = window.ShowOperatorResponse,
            PendingUpdate = () => window.VisibleUpdate,
            DismissUpdate = window.DismissUpdate,
        };

        _image = new System.Drawing.Icon(Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico"));
        _icon = new TrayIcon
        {
            Icon = _image.Handle,
            ToolTip = AppName,
            UseStandardTooltip = true,
        };
        // 메시지 창은 이 스레드(UI)에서 만들어지므로 이벤트도 UI 스레드로 온다.
        _icon.MessageWindow.MouseEventReceived += (_, e) =>
        {
            if (e.MouseEvent is MouseEvent.IconLeftMouseUp or MouseEvent.IconRightMouseUp)
                ToggleFlyout(new PointInt32(e.Point.X, e.Point.Y));
        };
        _icon.MessageWindow.KeyboardEventReceived += (_, e) =>
        {
            if (e.KeyboardEvent is KeyboardEvent.Select or KeyboardEvent.KeySelect or KeyboardEvent.ContextMenu)
                ToggleFlyout(new PointInt32(e.Point.X, e.Point.Y));
        };
        _icon.Create();
    }

    public void HideFlyout() => _flyout.Hide();

    /// <summary>설정에서 테마·강조색이 바뀌면 플라이아웃에도 전파한다.</summary>
    public void RefreshTheme() => ThemeService.Refresh(_flyout);

    /// <summary>툴팁에 읽지 않은 수를 보이고, 떠 있는 플라이아웃도 새로 그린다.</summary>
    public void SetUnread(int count)
    {
        _icon.UpdateToolTip(count > 0 ? $"{AppName} — 읽지 않은 알림 {count}개" : AppName);
        if (_flyout.IsOpen) _flyout.Refresh();
    }

    public void Dispose()
    {
        _icon.Dispose();
        _image.Dispose();
        _flyout.Close();
    }

    private void ToggleFlyout(PointInt32 cursor)
    {
        if (_flyout.IsOpen) _flyout.Hide();
        else if (!_flyout.JustHidden) _flyout.ShowAt(cursor);
    }
}
