/*
 * Shows one channel from the shared store in a single page whose body is swapped by screen kind.
 * On navigation it subscribes to store and image-cache events, renders once with fallback values,
 * then loads the channel named by the navigation parameter; leaving the page removes those
 * handlers and stops auto-refresh. Every event is queued onto the UI thread and ends in Render,
 * which redraws the header and review navigation, then shows one of six child views. The views are
 * built once and bound to the store, and the buttons only change the store's screen or call store
 * methods.
 */
using TelsaLor.App.Controls;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace TelsaLor.App.Pages;

/// <summary>
/// LNB 내 채널의 단일 스택 화면. <see cref="MyChannelStore"/> 의 <see cref="ChannelScreen"/> 이
/// 바뀔 때마다 본문을 교체한다 — 대시보드 / 멤버 / 발송 이력 / 설정 / 응답 검토 / 스레드.
/// </summary>
public sealed partial class MyChannelPage : Page
{
    /// <summary>
    /// Read anew on every access, so the page keeps no copy of the store.
    /// </summary>
    static MyChannelStore Store => AppServices.MyChannel;

    /// <summary>
    /// The last screen value rendered, compared with != in Render to detect a screen change inside
    /// the same kind.
    /// </summary>
    ChannelScreen? _shownScreen;
    DispatcherQueueTimer? _toastTimer;
    /// <summary>
    /// Null until the first Render, so the first call always builds the body.
    /// </summary>
    ChannelScreenKind? _shownKind;

    /// <summary>
    /// Each view is created once per page and reused, so it keeps its own state across screen
    /// switches.
    /// </summary>
    readonly ChannelDashboardView _dashboard = new();
    readonly ChannelSettingsView _settings = new();
    readonly ChannelHistoryView _history = new();
    readonly ChannelMembersView _members = new();
    readonly ChannelResponseView _response = new();
    readonly ChannelThreadView _thread = new();
    string? _appId;

    public MyChannelPage()
    {
        InitializeComponent();
        // Each view is bound once here, not on every navigation.
        _dashboard.Bind(Store);
        _settings.Bind(Store);
        _history.Bind(Store);
        _members.Bind(Store);
        _response.Bind(Store);
        _thread.Bind(Store);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // A non-string parameter gives null, which skips loading and leaves the header on its
        // fallback name.
        _appId = e.Parameter as string;
        // Each += must be undone in OnNavigatedFrom; otherwise navigating back to the same page
        // instance adds the handler again and every event renders twice.
        Store.Changed += OnStoreChanged;
        Store.Toast += OnToast;
        Store.ComposerRequested += OnComposerRequested;
        Store.RemindRequested += OnRemindRequested;
        // Image caches share the render handler so an avatar or attachment arriving later redraws
        // the page.
        AvatarImages.Changed += OnStoreChanged;
        AttachmentImages.Changed += OnStoreChanged;
        // Renders before loading so the fallback title and loading ring appear at once.
        Render();
        // The task is discarded; LoadAsync catches and logs its own exceptions.
        if (_appId is not null) _ = LoadAsync(_appId);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        Store.Changed -= OnStoreChanged;
        Store.Toast -= OnToast;
        Store.ComposerRequested -= OnComposerRequested;
        Store.RemindRequested -= OnRemindRequested;
        AvatarImages.Changed -= OnStoreChanged;
        AttachmentImages.Changed -= OnStoreChanged;
        Store.StopAutoRefresh();
    }

    static async Task LoadAsync(string appId)
    {
        try
        {
            await Store.LoadAsync(appId);
            // A pending operator response is used only if it targets this app and the channel
            // actually loaded. It is cleared before opening so it is acted on once; if loading
            // fails it stays pending.
            if (AppServices.PendingOperatorResponse is { } pending
                && pending.AppId == appId
                && Store.Channel is not null)
            {
                AppServices.PendingOperatorResponse = null;
                Store.OpenResponse(pending.MessageId);
            }
        }
        catch (Exception e)
        {
            // Logged and not rethrown, since no caller awaits this task.
            CrashLog.Write("mychannel/load", e);
        }
    }

    /// <summary>
    /// Events may arrive off the UI thread; each one queues its own Render.
    /// </summary>
    void OnStoreChanged(object? sender, EventArgs e) =>
        DispatcherQueue.TryEnqueue(Render);

    void OnToast(object? sender, string message) =>
        DispatcherQueue.TryEnqueue(() => ShowToast(message));

    /// <summary>스토어 상태를 보고 본문/머리글/하단바를 다시 그린다.</summary>
    void Render()
    {
        var store = Store;

        // Name falls back from the loaded channel to the account's channel list, then to a fixed
        // label.
        var appName = store.Channel?.Name
            ?? AppServices.Account.Channels.FirstOrDefaultName(_appId)
            ?? "내 채널";
        TitleText.Text = appName;
        // The subtitle is empty when the subscribe code is null or empty.
        SubtitleText.Text = store.Channel?.SubscribeCode is { Length: > 0 } code ? $"구독 코드 {code}" : "";
        AvatarInitial.Text = Avatar.InitialOf(appName);
        // 채널 아바타를 캐시된 것으로 한 번 시도 — 없으면 이니셜 + 색으로 물러난다.
        var channelId = store.Channel?.Id ?? _appId ?? "";
        // An empty id skips the cache lookup and uses the colour avatar.
        var channelAvatarImg = channelId.Length == 0 ? null : AvatarImages.TryGet(channelId);
        AvatarBorder.Background = channelAvatarImg is null
            ? AvatarBrushes.Pastel(Avatar.ColorFor(channelId))
            : AvatarBrushes.Image(channelAvatarImg);
        AvatarInitial.Visibility = channelAvatarImg is null ? Visibility.Visible : Visibility.Collapsed;

        // The ring spins only while nothing is loaded yet, so later refreshes keep the current
        // content visible.
        LoadingRing.IsActive = store.Loading && store.Channel is null;

        var kind = store.Screen.Kind;
        // The thread screen hides this button and offers BackToResponseButton instead.
        BackButton.Visibility = kind is ChannelScreenKind.Dashboard or ChannelScreenKind.Thread
            ? Visibility.Collapsed : Visibility.Visible;

        // 스레드 화면에서는 응답으로 돌아가거나 내 차례 스레드로 넘기며 검토할 수 있다.
        bool reviewing = kind == ChannelScreenKind.Thread;
        BackToResponseButton.Visibility = kind == ChannelScreenKind.Thread ? Visibility.Visible : Visibility.Collapsed;
        MineNav.Visibility = reviewing ? Visibility.Visible : Visibility.Collapsed;
        if (reviewing)
        {
            var mine = store.MineSubscriptionIds;
            // Example: mine = [a, b, c] with subscription b gives idx 1 and "내 차례 2/3"; a null or
            // unlisted id shows only the count.
            int idx = store.Screen.SubscriptionId is { } sid
                ? mine.ToList().IndexOf(sid) : -1;
            MineText.Text = idx >= 0 ? $"내 차례 {idx + 1}/{mine.Count}" : $"내 차례 {mine.Count}";
            MinePrev.IsEnabled = MineNext.IsEnabled = mine.Count >= 2;
        }

        // 본문 — 화면 종류가 바뀔 때만 비운다.
        if (_shownScreen != store.Screen)
        {
            // Within the same kind, such as one response to another, the body is not rebuilt, so
            // the view is re-entered here; a kind change re-enters in the block below instead,
            // avoiding a double Enter.
            bool kindChanged = _shownKind != kind;
            _shownScreen = store.Screen;
            if (!kindChanged && kind == ChannelScreenKind.Response
                && store.Screen.MessageId is { } rm)
                _response.Enter(rm);
            if (!kindChanged && kind == ChannelScreenKind.Thread
                && store.Screen.MessageId is { } tm && store.Screen.SubscriptionId is { } ts)
                _thread.Enter(tm, ts);
        }
        // Also rebuilds when the body is empty, which covers the first render. Missing ids are
        // passed as "".
        if (_shownKind != kind || BodyHost.Children.Count == 0)
        {
            _shownKind = kind;
            BodyHost.Children.Clear();
            switch (kind)
            {
                case ChannelScreenKind.Dashboard:
                    BodyHost.Children.Add(_dashboard);
                    break;
                case ChannelScreenKind.Settings:
                    BodyHost.Children.Add(_settings);
                    _settings.Reload();
                    break;
                case ChannelScreenKind.History:
                    BodyHost.Children.Add(_history);
                    _history.Enter();
                    break;
                case ChannelScreenKind.Members:
                    BodyHost.Children.Add(_members);
                    _members.Enter();
                    break;
                case ChannelScreenKind.Response:
                    BodyHost.Children.Add(_response);
                    _response.Enter(store.Screen.MessageId ?? "");
                    break;
                case ChannelScreenKind.Thread:
                    BodyHost.Children.Add(_thread);
                    _thread.Enter(store.Screen.MessageId ?? "", store.Screen.SubscriptionId ?? "");
                    break;
            }
        }
        // The visible view is redrawn on every call, after any Enter above.
        switch (kind)
        {
            case ChannelScreenKind.Dashboard: _dashboard.Render(); break;
            case ChannelScreenKind.Settings: _settings.Render(); break;
            case ChannelScreenKind.History: _history.Render(); break;
            case ChannelScreenKind.Members: _members.Render(); break;
            case ChannelScreenKind.Response: _response.Render(); break;
            case ChannelScreenKind.Thread: _thread.Render(); break;
        }
    }

    void ShowToast(string message)
    {
        ToastText.Text = message;
        ToastBorder.Visibility = Visibility.Visible;
        // The timer is created once and restarted, so each new toast gets the full 2.5 seconds.
        _toastTimer ??= DispatcherQueue.CreateTimer();
        _toastTimer.Stop();
        _toastTimer.Interval = TimeSpan.FromMilliseconds(2500);
        _toastTimer.IsRepeating = false;
        // Removing before adding keeps exactly one Tick handler however many toasts are shown.
        _toastTimer.Tick -= OnToastTick;
        _toastTimer.Tick += OnToastTick;
        _toastTimer.Start();
    }

    void OnToastTick(DispatcherQueueTimer sender, object? args) =>
        ToastBorder.Visibility = Visibility.Collapsed;

    void OnBack(object sender, RoutedEventArgs e)
    {
        Store.Screen = ChannelScreen.Dashboard;
        // The refresh is requested at once rather than waiting for the first periodic tick.
        Store.StartAutoRefresh();          // 대시보드는 주기 갱신 대상
        _ = Store.RefreshOpenScreenAsync();
    }

    void OnMembers(object sender, RoutedEventArgs e)
    {
        Store.Screen = ChannelScreen.Members;
        // Opening the members screen marks them as seen.
        Store.MarkMembersSeen();
    }

    void OnHistory(object sender, RoutedEventArgs e) =>
        Store.Screen = ChannelScreen.History;

    void OnCompose(object sender, RoutedEventArgs e) =>
        Store.OpenComposer();

    void OnComposerRequested(object? sender, EventArgs e) =>
        DispatcherQueue.TryEnqueue(async () => await ComposerDialog.ShowAsync(XamlRoot, Store));

    void OnRemindRequested(object? sender, EventArgs e) =>
        DispatcherQueue.TryEnqueue(async () => await RemindDialog.ShowAsync(XamlRoot, Store));

    void OnBackToResponse(object sender, RoutedEventArgs e)
    {
        var msgId = Store.Screen.MessageId;
        // Does nothing when the thread screen carries no message id.
        if (msgId != null)
        {
            Store.Screen = ChannelScreen.Response(msgId);
            Store.StartAutoRefresh();          // 응답 화면은 주기 갱신 대상
            _ = Store.RefreshOpenScreenAsync();
        }
    }

    /// <summary>
    /// Steps one place back or forward through the user's review threads.
    /// </summary>
    void OnMinePrev(object sender, RoutedEventArgs e) => Store.MoveMine(-1);

    void OnMineNext(object sender, RoutedEventArgs e) => Store.MoveMine(1);

    void OnSettings(object sender, RoutedEventArgs e) =>
        Store.Screen = ChannelScreen.Settings;
}

static class NameLookup
{
    /// <summary>
    /// Linear search returning the first match, or null so the caller's ?? chain goes on.
    /// </summary>
    public static string? FirstOrDefaultName(this IReadOnlyList<ConsoleApp> list, string? id)
    {
        foreach (var a in list)
            if (a.Id == id) return a.Name;
        return null;
    }
}

/// <summary>목록 / 카드 행에서 편집 버튼(tag="actions")을 hover 시에만 보이게 한다.</summary>
public static class RowHover
{
    public const string ActionsTag = "actions";

    /// <summary>
    /// Called with the hovered row as sender; anything not in the visual tree is ignored. Changing
    /// Opacity rather than Visibility keeps the row's layout fixed.
    /// </summary>
    public static void SetVisible(object? sender, bool visible)
    {
        if (sender is not DependencyObject node) return;
        var actions = FindActions(node);
        if (actions != null) actions.Opacity = visible ? 1 : 0;
    }

    static FrameworkElement? FindActions(DependencyObject node)
    {
        // Depth-first, the node itself checked first; only the first tagged element found is
        // returned.
        if (node is FrameworkElement fe && fe.Tag is string t && t == ActionsTag) return fe;
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
        {
            var hit = FindActions(VisualTreeHelper.GetChild(node, i));
            if (hit != null) return hit;
        }
        return null;
    }
}
