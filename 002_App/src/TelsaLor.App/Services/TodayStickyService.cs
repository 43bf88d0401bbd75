using Microsoft.UI.Xaml;
using TelsaLor.App.Dialogs;
using TelsaLor.Core.Local;

namespace TelsaLor.App.Services;

/// <summary>
/// 오늘 스티커(<see cref="TodayStickyWindow"/>)를 하나만 두고 열고 닫는다.
/// 할 일이 바뀌면 스티커를 다시 그리고, 설정 화면의 변경(테마·강조색·스킨·항상 위)을 바로 반영한다.
/// </summary>
public static class TodayStickyService
{
    private static TodayStickyWindow? _window;

    /// <summary>앱 시작 때 한 번: 연 채로 끝났거나, 자동 표시가 켜져 있고 오늘 남은 할 일이 있는데 오늘 아직 안 띄웠으면 띄운다.</summary>
    public static void AutoShow()
    {
        var now = DateTimeOffset.Now;
        var left = TodaySticky.Summarize(TodaySticky.Items(TodoService.All(), now)).Left;
        if (TodaySticky.ShouldAutoShow(TodayStickySettings.AutoShow, left,
                TodayStickySettings.LastShownDay, TodayStickySettings.OpenAtExit, now))
            Show();
    }

    /// <summary>Ctrl+Shift+T·메뉴: 열려 있으면 닫고, 아니면 띄운다.</summary>
    public static void Toggle()
    {
        if (_window is { } open)
        {
            TodayStickySettings.OpenAtExit = false;
            open.Close();
        }
        else Show();
    }

    /// <summary>띄우고 앞으로 가져온다. 이미 열려 있으면 앞으로만.</summary>
    public static void Show()
    {
        if (_window is null)
        {
            var window = new TodayStickyWindow
            {
                OpenTodo = () => App.Window.ShowTodo(),
                AddTodo = AddTodo,
            };
            AppServices.Store.Changed += OnStoreChanged;
            // 사용자가 닫았다(닫기 단추·Alt+F4) — 다음 시작에 되살리지 않는다. 앱 종료로 닫힐 때는 오지 않는다.
            window.AppWindow.Closing += (_, _) => TodayStickySettings.OpenAtExit = false;
            window.Closed += (_, _) =>
            {
                AppServices.Store.Changed -= OnStoreChanged;
                _window = null;
            };
            _window = window;
            window.Place();
        }
        _window.Refresh();
        _window.Activate();
        TodayStickySettings.LastShownDay = TodaySticky.DayKey(DateTimeOffset.Now);
        TodayStickySettings.OpenAtExit = true;
    }

    /// <summary>열린 스티커에 테마·강조색·스킨·항상 위를 다시 입힌다.</summary>
    public static void Reapply() => _window?.Reapply();

    private static void OnStoreChanged(object? sender, EventArgs e)
        => _window?.DispatcherQueue.TryEnqueue(() => _window?.Refresh());

    /// <summary>새 할 일은 메인 창의 할 일 화면에서 입력받는다 — 편집 대화상자가 스티커보다 크다.</summary>
    private static async void AddTodo()
    {
        App.Window.ShowTodo();
        // 숨긴 채 시작해 한 번도 안 띄운 메인 창이면 내용이 올라온 뒤에야 대화상자를 붙일 수 있다.
        var root = (FrameworkElement)App.Window.Content;
        if (!root.IsLoaded)
        {
            var loaded = new TaskCompletionSource();
            root.Loaded += (_, _) => loaded.TrySetResult();
            await loaded.Task;
        }
        await TodoEditDialog.ShowAsync(root.XamlRoot);
    }
}
