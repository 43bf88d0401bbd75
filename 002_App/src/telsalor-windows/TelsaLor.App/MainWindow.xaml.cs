/*
 * Builds the main shell window: it wires the shared app services into the shell view model, turns
 * each navigation selection into a page in RootFrame, and relays poller, toast, account and
 * settings events into the UI. Handlers raised by background services are queued onto
 * DispatcherQueue before they touch the view model or controls. The _isVisible flag is shared
 * state: window activation, closing and the show/hide methods write it, and the poller reads it
 * through a delegate. Order matters in the constructor: AppServices.Initialize runs before
 * anything reads its stores, and SelectionChanged is hooked before the first channel reload.
 * Closing the window hides it rather than exiting; the menu's exit item calls App.ShellExit.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Windows.Foundation;
using H.NotifyIcon;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using TelsaLor.App.Controls;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Pages;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Notifications;
using TelsaLor.Core.Update;
using Windows.System;
using Windows.UI.Core;
using BrirariaSettingsPage = TelsaLor.App.Pages.SettingsPage;

namespace TelsaLor.App;

public sealed partial class MainWindow : Window
{
    public ShellViewModel ViewModel { get; } = new();

    private const int VkOemComma = 0xBC;        // [Ctrl+,] → 설정

    private readonly UpdateChecker _updateChecker;
    private readonly WindowBoundsStore _bounds;
    /// <summary>
    /// Starts true and is kept current by Activated, Closing, StartHidden and ShowShell; the poller
    /// reads it through the WindowVisible delegate, so it always sees the latest value.
    /// </summary>
    private bool _isVisible = true;
    /// <summary>
    /// Set on the first Store.Changed so the attachment cache is pruned only once per window
    /// lifetime.
    /// </summary>
    private bool _cacheMaintained;
    /// <summary>
    /// Null whenever UpdateAvailable is false, so DismissUpdate hides the release even though
    /// PendingRelease keeps its value.
    /// </summary>
    public AppRelease? VisibleUpdate => ViewModel.UpdateAvailable ? ViewModel.PendingRelease : null;

    [DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
    private static extern uint GetDpiForWindow(nint hWnd);

    public MainWindow()
    {
        InitializeComponent();

        // Content is drawn under the title bar, and DragRegion becomes the area that moves the
        // window.
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(DragRegion);

        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico"));
        // The native handle is needed by the session-end and power-resume hooks and by the bounds
        // store.
        var hwnd = Microsoft.UI.Win32Interop.GetWindowFromWindowId(AppWindow.Id);
        Services.SessionEndHandler.Attach(hwnd);
        Services.PowerResumeWatcher.Attach(hwnd);

        // Bounds are restored before the window is first shown, so it opens at the saved size and
        // position.
        _bounds = new WindowBoundsStore(AppWindow, hwnd, DispatcherQueue);
        _bounds.Restore();
        ThemeService.Apply(this);

        // 창 테마가 바뀌면 액센트도 다시 적용한다 — 라이트/다크 팔레트가 다르다.
        if (Content is FrameworkElement shell)
        {
            shell.ActualThemeChanged += (s, _) => AccentService.Reapply(((FrameworkElement)s).ActualTheme);
            AccentService.Reapply(shell.ActualTheme);
        }

        // Must run before the image services below, which read BaseUrl, DataDir and Images from
        // AppServices.
        AppServices.Initialize();
        AvatarImages.Initialize(DispatcherQueue, AppServices.BaseUrl,
            Path.Combine(AppServices.DataDir, "icons"));
        AttachmentImages.Initialize(DispatcherQueue, AppServices.Images);
        // Changed may fire off the UI thread, so ApplyIcons is queued onto the dispatcher.
        AvatarImages.Changed += (_, __) =>
            DispatcherQueue.TryEnqueue(ViewModel.ApplyIcons);

        Pane.Initialize(ViewModel);
        // Hooked before ReloadChannels and EnsureValidSelection so any selection they change opens
        // its page.
        ViewModel.SelectionChanged += (_, s) => Navigate(s);
        ViewModel.ReloadChannels();
        ViewModel.EnsureValidSelection();
        // 처음 선택(D-day)은 바뀌지 않아 SelectionChanged가 없다 — 한 번 직접 연다.
        Navigate(ViewModel.Selection);

        // Any store change reloads the sidebar, repairs a selection whose channel may have
        // vanished and refreshes the unread count.
        AppServices.Store.Changed += (_, _) => DispatcherQueue.TryEnqueue(() =>
        {
            ViewModel.ReloadChannels();
            ViewModel.EnsureValidSelection();
            App.RefreshUnread();
            // 첨부 이미지 캐시 정리는 한 번만.
            if (!_cacheMaintained)
            {
                _cacheMaintained = true;
                AttachmentImages.Maintain(AppServices.Store.LiveMessageIds());
            }
        });

        // Both delegates are called by the poller on demand; ViewingApp yields a channel id only
        // while a subscription channel is open, otherwise null.
        AppServices.Poller.WindowVisible = () => _isVisible;
        AppServices.Poller.ViewingApp = () =>
            ViewModel.Selection.Kind == NavKind.Subscription ? ViewModel.Selection.ChannelId : null;

        // Every message in a batch gets its own toast.
        AppServices.Poller.NewMessages += (_, messages) =>
        {
            foreach (var m in messages)
                ToastNotifier.Post(ToastContent.For(m));
        };

        // Toast activations for channels, reminders and operator responses each reach the matching
        // Show method on the UI thread.
        ToastRouter.Attach(
            appId => DispatcherQueue.TryEnqueue(() => ShowChannel(appId)),
            reminder => DispatcherQueue.TryEnqueue(() => ShowReminder(reminder)),
            op => DispatcherQueue.TryEnqueue(() => ShowOperatorResponse(op.AppId, op.MessageId)));

        // 운영자 미확인 응답 — 구독 채널의 배지와 별개로 로그인 계정 채널에만 붙는다.
        AppServices.OperatorPoller.Counts += (_, r) => DispatcherQueue.TryEnqueue(() =>
        {
            // Counts are stored first, so the badges, unread total and channel notification that
            // follow read the new values.
            AppServices.ApplyOperatorCounts(r.Channels, r.Total);
            ViewModel.RefreshBadges();
            App.RefreshUnread();
            AppServices.MyChannel.NotifyOperatorCountsChanged();
        });
        // 로그인 계정 채널은 구독 목록이 아니라 계정 채널 스토어 기준이다.
        AppServices.OperatorPoller.Alerts += (_, channels) => DispatcherQueue.TryEnqueue(() =>
        {
            foreach (var c in channels)
            {
                // Falls back to a fixed label when MyChannelName has no name for the application
                // id.
                var name = ViewModel.MyChannelName(c.ApplicationId) ?? "내 채널";
                ToastNotifier.PostOperator(c.ApplicationId, name, c.Count, c.LatestMessageId);
            }
        });
        // An acknowledgement triggers an immediate operator poll; the task is discarded, so the
        // event handler does not wait for it.
        AppServices.MyChannel.AckChanged += (_, _) => _ = AppServices.OperatorPoller.RefreshNowAsync();

        AppServices.OperatorPoller.ViewingChannel = null;
        // Only the subscription poller starts here; the operator poller starts from
        // Account.Changed once an account is logged in.
        AppServices.Poller.Start();

        // On logout the account channel is cleared, developer state is reset, operator polling
        // stops and counts drop to zero; on login polling starts. Both cases rebuild the sidebar.
        AppServices.Account.Changed += (_, _) => DispatcherQueue.TryEnqueue(() =>
        {
            if (!AppServices.Account.LoggedIn) AppServices.MyChannel.Clear();
            if (!AppServices.Account.LoggedIn) AppServices.Developer.Reset();
            // 미확인 응답 폴링·배지의 주체는 로그인 계정 채널이다.
            if (!AppServices.Account.LoggedIn) AppServices.OperatorPoller.Stop();
            if (!AppServices.Account.LoggedIn)
                AppServices.ApplyOperatorCounts([], 0);
            if (!AppServices.Account.LoggedIn) App.RefreshUnread();
            if (AppServices.Account.LoggedIn) AppServices.OperatorPoller.Start();
            ViewModel.ReloadChannels();
            ViewModel.EnsureValidSelection();
        });
        AppServices.MyChannel.ChannelGone += (_, _) => DispatcherQueue.TryEnqueue(() =>
        {
            // The stale channel is dropped at once, then the account's channel list is fetched
            // again in the background.
            AppServices.MyChannel.Clear();
            _ = AppServices.Account.RefreshChannelsAsync();
        });
        // 이름·아이콘이 바뀌었다 — 캐시된 구독 행을 새로 받아 사이드바에 반영한다.
        AppServices.MyChannel.ChannelUpdated += (_, _) =>
            _ = AppServices.Sync.SyncAsync();
        // Fire-and-forget; BootstrapAccountAsync logs its own failures.
        _ = BootstrapAccountAsync();
        TodoService.Reschedule();
        DDayService.Reschedule();

        // Ctrl+, → 설정 (VirtualKey에 OemComma가 없다 — VK_OEM_COMMA = 188).
        Root.KeyDown += (_, e) =>
        {
            // The key code is cast because VirtualKey has no named member for it.
            if (e.Key == (VirtualKey)VkOemComma && IsCtrlDown())
            {
                ViewModel.Selection = new NavSelection(NavKind.Settings, null);
                e.Handled = true;
                return;
            }

            // Shift must be up, so Ctrl+Shift+1..3 falls through unhandled; e.g. Ctrl+2 selects
            // the To-Do page.
            if (IsCtrlDown() && !IsShiftDown()
                && e.Key is VirtualKey.Number1 or VirtualKey.Number2 or VirtualKey.Number3)
            {
                e.Handled = true;
                ViewModel.Selection = new NavSelection(e.Key switch
                {
                    VirtualKey.Number1 => NavKind.Dday,
                    VirtualKey.Number2 => NavKind.Todo,
                    _ => NavKind.Calendar
                }, null);
                return;
            }

            // Ctrl+4 → 개발자 탭 (설정 토글이 켜져 있을 때만)
            if (IsCtrlDown() && !IsShiftDown()
                && e.Key == VirtualKey.Number4 && ViewModel.ShowDeveloper)
            {
                e.Handled = true;
                ViewModel.Selection = new NavSelection(NavKind.Developer, null);
                return;
            }

            // Ctrl+Shift+T → 오늘 스티커
            if (IsCtrlDown() && IsShiftDown() && e.Key == VirtualKey.T)
            {
                e.Handled = true;
                TodayStickyService.Toggle();
                return;
            }

            // Ctrl+Shift+E/I → 백업 내보내기/가져오기
            if (IsCtrlDown() && IsShiftDown()
                && e.Key is VirtualKey.E or VirtualKey.I)
            {
                e.Handled = true;
                if (e.Key == VirtualKey.E) OnMenuBackupExport(this, new RoutedEventArgs());
                else OnMenuBackupImport(this, new RoutedEventArgs());
            }
        };

        // 개발자 탭 토글 — 실시간 반영
        DeveloperSettings.Changed += (_, _) => DispatcherQueue.TryEnqueue(() =>
        {
            // If the tab is switched off while it is open, the selection falls back to D-day so no
            // hidden page stays shown.
            ViewModel.ShowDeveloper = DeveloperSettings.ShowSection;
            if (!ViewModel.ShowDeveloper
                && ViewModel.Selection.Kind == NavKind.Developer)
            {
                ViewModel.Selection = new NavSelection(NavKind.Dday, null);
            }
        });

        // 캘린더 채널 보임/숨김 — 실시간 반영
        CalendarSettings.Changed += (_, _) =>
            DispatcherQueue.TryEnqueue(ViewModel.ReloadChannels);

        // Created once and handed to the settings page on navigation.
        _updateChecker = new UpdateChecker(ViewModel);
        _updateChecker.Start();
        Activated += (_, e) =>
        {
            // Any state other than Deactivated counts as visible; the same flag goes to the
            // account channel and the operator poller, and each activation lets the checker look
            // for updates.
            _isVisible = e.WindowActivationState != WindowActivationState.Deactivated;
            AppServices.MyChannel.SetWindowActive(_isVisible);
            AppServices.OperatorPoller.WindowVisible = _isVisible;
            if (_isVisible) _updateChecker.OnWindowActivated();
        };

        // The close button hides the window instead: the close is cancelled, bounds are saved, and
        // the window is hidden.
        AppWindow.Closing += (_, e) =>
        {
            CrashLog.Note("window/closing", "메인 창 — 취소하고 숨긴다");
            e.Cancel = true;
            _bounds.Save();
            AppWindow.Hide();
            _isVisible = false;
        };
    }

    /// <summary>
    /// Hides the window and marks it invisible so the poller treats it as not shown.
    /// </summary>
    public void StartHidden() { _isVisible = false; AppWindow.Hide(); }

    public void ShowShell()
    {
        // Closes the tray flyout before showing and activating the window.
        App.Tray?.HideFlyout();
        AppWindow.Show();
        _isVisible = true;
        Activate();
    }

    /// <summary>알림 토스트를 눌러 호출 — 창만 띄우지 않고 채널을 고른다.</summary>
    public void ShowChannel(string appId)
    {
        ViewModel.Selection = new NavSelection(NavKind.Subscription, appId);
        ShowShell();
    }

    /// <summary>설정 화면을 고르고 창을 띄운다.</summary>
    public void ShowSettings()
    {
        ViewModel.Selection = new NavSelection(NavKind.Settings, null);
        ShowShell();
    }

    // ---------------------------------------------------------------------
    // D-day & To-Do
    // ---------------------------------------------------------------------

    public void ShowDDay()
    {
        ViewModel.Selection = new NavSelection(NavKind.Dday, null);
        ShowShell();
    }

    public void ShowTodo()
    {
        ViewModel.Selection = new NavSelection(NavKind.Todo, null);
        ShowShell();
    }

    /// <summary>운영자 응답 토스트를 눌러 호출. 이미 그 채널을 보고 있으면
    /// 선택을 바꾸지 않고 응답을 바로 연다.</summary>
    public void ShowOperatorResponse(string appId, string messageId)
    {
        // The pair is stored first; it is cleared only when the response can be opened directly.
        AppServices.PendingOperatorResponse = (appId, messageId);
        // Direct opening needs three things to match: a MyChannel selection, the same app id, and
        // the account channel store already holding that channel.
        if (ViewModel.Selection.Kind == NavKind.MyChannel
            && ViewModel.Selection.ChannelId == appId
            && AppServices.MyChannel.Channel?.Id == appId)
        {
            AppServices.PendingOperatorResponse = null;
            AppServices.MyChannel.OpenResponse(messageId);
            // 답장을 골라 줬으니 이 채널의 토스트는 목적을 다했다.
            ToastNotifier.Remove(TelsaLor.Core.Operator.OperatorAlert.NotificationTag(appId));
            ShowShell();
            return;
        }

        // 다른 채널을 보는 중이어도 운영자 채널 자체는 사이드바에서 바로 연다.
        ViewModel.Selection = new NavSelection(NavKind.MyChannel, appId);
        ToastNotifier.Remove(TelsaLor.Core.Operator.OperatorAlert.NotificationTag(appId));
        ShowShell();
    }

    public void ShowReminder(ReminderToastArgs reminder)
    {
        // The explicit navigation passes the item id. Setting the selection alone would open the
        // page without it, and if the page is already selected no SelectionChanged fires.
        if (reminder.Kind == ReminderKind.Todo)
        {
            ViewModel.Selection = new NavSelection(NavKind.Todo, null);
            RootFrame.Navigate(typeof(TodoPage), reminder.ItemId);
        }
        else
        {
            ViewModel.Selection = new NavSelection(NavKind.Dday, null);
            RootFrame.Navigate(typeof(DDayPage), reminder.ItemId);
        }
        ShowShell();
    }

    /// <summary>
    /// The caller discards this task, so failures are caught and logged here rather than lost.
    /// </summary>
    private static async Task BootstrapAccountAsync()
    {
        try
        {
            await AppServices.Account.BootstrapAsync();
        }
        catch (Exception ex)
        {
            CrashLog.Write("account/bootstrap", ex);
        }
    }

    /// <summary>
    /// Maps a bool to Visible or Collapsed for bindings.
    /// </summary>
    public static Visibility Vis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Each dialog returns a message to show or null; ShowBackupResult closes the bar on null.
    /// </summary>
    private async void OnMenuBackupExport(object sender, RoutedEventArgs e)
        => ShowBackupResult(await BackupExportDialog.ShowAsync(Root.XamlRoot));

    private async void OnMenuBackupImport(object sender, RoutedEventArgs e)
        => ShowBackupResult(await BackupImportDialog.ShowAsync(Root.XamlRoot));

    private void ShowBackupResult(string? message)
    {
        if (message is null)
        {
            BackupBar.IsOpen = false;
            return;
        }
        BackupBar.Message = message;
        BackupBar.IsOpen = true;
    }

    /// <summary>
    /// Reads the key state at the moment of the call, on the current thread.
    /// </summary>
    private static bool IsShiftDown() =>
        InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift).HasFlag(CoreVirtualKeyStates.Down);

    private static bool IsCtrlDown() =>
        InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Control).HasFlag(CoreVirtualKeyStates.Down);

    /// <summary>
    /// The operator poller is told which channel is open before the page changes; e.g. MyChannel
    /// "abc" sets ViewingChannel to "abc" and opens MyChannelPage with "abc", while any other kind
    /// clears it.
    /// </summary>
    private void Navigate(NavSelection s)
    {
        // 운영자 채널을 보고 있을 때만 그 채널을 폴러에 알린다.
        AppServices.OperatorPoller.ViewingChannel =
            s.Kind == NavKind.MyChannel ? s.ChannelId : null;
        switch (s.Kind)
        {
            case NavKind.Subscription:
                RootFrame.Navigate(typeof(InboxPage), s.ChannelId);
                break;
            case NavKind.Settings:
                RootFrame.Navigate(typeof(BrirariaSettingsPage), _updateChecker);
                break;
            case NavKind.Dday:
                RootFrame.Navigate(typeof(DDayPage));
                break;
            case NavKind.Todo:
                RootFrame.Navigate(typeof(TodoPage));
                break;
            case NavKind.Calendar:
                RootFrame.Navigate(typeof(CalendarPage));
                break;
            case NavKind.Developer:
                RootFrame.Navigate(typeof(DeveloperPage));
                break;
            case NavKind.MyChannel:
                RootFrame.Navigate(typeof(MyChannelPage), s.ChannelId);
                break;
            case NavKind.None:
                // With no subscriptions the frame shows a placeholder page carrying this hint
                // text.
                RootFrame.Navigate(typeof(PlaceholderPage), "구독 중인 채널이 없습니다 — 「구독 채널」 옆 + 버튼으로 코드를 추가하세요");
                break;
        }
    }

    private void OnPaneToggle(object sender, RoutedEventArgs e) => ViewModel.IsPaneOpen = !ViewModel.IsPaneOpen;
    private void OnMenuSettings(object sender, RoutedEventArgs e) =>
        ViewModel.Selection = new NavSelection(NavKind.Settings, null);

    private void OnMenuTodaySticky(object sender, RoutedEventArgs e) => TodayStickyService.Toggle();

    private async void OnMenuContact(object sender, RoutedEventArgs e) => await ContactDialog.ShowAsync(Root.XamlRoot);

    private async void OnMenuAbout(object sender, RoutedEventArgs e)
    {
        var copyright = typeof(App).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
        var dialog = new ContentDialog
        {
            XamlRoot = Root.XamlRoot,
            Title = "TelsaLor",
            Content = $"버전 {UpdateChecker.InstalledVersion} (빌드 {UpdateChecker.InstalledBuild})\n토픽이 아니라 사람에게 닿는 알림."
                    + (string.IsNullOrEmpty(copyright) ? "" : $"\n\n{copyright}"),
            CloseButtonText = "닫기"
        };
        await DialogHost.ShowAsync(dialog);
    }

    private void OnMenuExit(object sender, RoutedEventArgs e) => App.ShellExit();
    private void OnUpdateDismiss(object sender, RoutedEventArgs e) => DismissUpdate();

    private void OnUpdateDownload(object sender, RoutedEventArgs e)
    {
        // Does nothing when no release is pending.
        if (ViewModel.PendingRelease is { } release)
            UpdateChecker.OpenDownload(release.Url);
    }

    public void DismissUpdate()
    {
        // The release is recorded as dismissed before the flag is cleared, which makes
        // VisibleUpdate null.
        if (ViewModel.PendingRelease is { } release)
            UpdateChecker.Dismiss(release);
        ViewModel.UpdateAvailable = false;
    }
}
