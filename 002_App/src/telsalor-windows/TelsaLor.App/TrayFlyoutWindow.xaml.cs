using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using TelsaLor.App.Services;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using TelsaLor.Core.Tray;
using TelsaLor.Core.Update;
using Windows.Graphics;
using Windows.System;

namespace TelsaLor.App;

/// <summary>
/// 트레이 아이콘을 누르면 작업 표시줄 옆에 뜨는 작은 창: 읽지 않은 알림 몇 개, 오늘 할 일, 가까운 디데이,
/// 내 채널의 새 응답, 새 버전 안내. 다른 곳을 누르면 숨는다. 각 항목은 메인 창의 해당 화면을 연다.
/// </summary>
public sealed partial class TrayFlyoutWindow : Window
{
    private const int FlyoutWidth = 360;
    private const int FlyoutHeight = 480;

    private long _hiddenAt;

    public Action<string> OpenChannel { get; set; } = _ => { };
    public Action OpenAll { get; set; } = () => { };
    public Action OpenSettings { get; set; } = () => { };
    public Action Exit { get; set; } = () => { };
    public Action OpenDDay { get; set; } = () => { };
    public Action OpenTodo { get; set; } = () => { };
    public Action<string, string> OpenOperatorResponse { get; set; } = (_, _) => { };
    public Func<AppRelease?> PendingUpdate { get; set; } = () => null;
    public Action DismissUpdate { get; set; } = () => { };

    public TrayFlyoutWindow()
    {
        InitializeComponent();
        ExtendsContentIntoTitleBar = true;
        AppWindow.IsShownInSwitchers = false;
        if (AppWindow.Presenter is OverlappedPresenter p)
        {
            p.SetBorderAndTitleBar(true, false);
            p.IsResizable = false;
            p.IsMaximizable = false;
            p.IsMinimizable = false;
            p.IsAlwaysOnTop = true;
        }
        ThemeService.Apply(this);

        // 다른 곳을 누르면 숨는다. Alt+F4도 닫지 않고 숨긴다 — 트레이가 이 창을 계속 쓴다.
        Activated += (_, e) =>
        {
            if (e.WindowActivationState == WindowActivationState.Deactivated) Hide();
        };
        AppWindow.Closing += (_, e) =>
        {
            e.Cancel = true;
            Hide();
        };
        Root.KeyDown += (_, e) =>
        {
            if (e.Key == VirtualKey.Escape) Hide();
        };
    }

    /// <summary>지금 떠 있는지.</summary>
    public bool IsOpen => AppWindow.IsVisible;

    /// <summary>방금(이 클릭에) 숨었는지 — 아이콘을 다시 눌러 닫을 때 곧바로 다시 뜨지 않게 한다.</summary>
    public bool JustHidden => Environment.TickCount64 - _hiddenAt < 300;

    /// <summary>내용을 채우고, 커서(물리 px)가 있는 모니터의 작업 표시줄 쪽에 놓고, 앞으로 가져온다.</summary>
    public void ShowAt(PointInt32 cursor)
    {
        Refresh();
        var scale = ScaleAt(cursor);
        var w = DisplayArea.GetFromPoint(cursor, DisplayAreaFallback.Nearest).WorkArea;
        var at = TrayFlyoutPlacement.For(
            new TrayRect(Dip(w.X, scale), Dip(w.Y, scale), Dip(w.Width, scale), Dip(w.Height, scale)),
            new TrayPoint(Dip(cursor.X, scale), Dip(cursor.Y, scale)),
            new TraySize(FlyoutWidth, FlyoutHeight));
        AppWindow.MoveAndResize(new RectInt32(Px(at.X, scale), Px(at.Y, scale), Px(FlyoutWidth, scale), Px(FlyoutHeight, scale)));
        AppWindow.Show();
        Activate();
    }

    public void Hide()
    {
        if (!AppWindow.IsVisible) return;
        _hiddenAt = Environment.TickCount64;
        AppWindow.Hide();
    }

    /// <summary>떠 있는 동안 바뀐 내용을 다시 그린다.</summary>
    public void Refresh()
    {
        var now = DateTimeOffset.Now;

        var unread = AppServices.Inbox.TotalUnread();
        UnreadText.Text = unread > 0 ? $"읽지 않은 알림 {unread}개" : "";
        UnreadPanel.Children.Clear();
        var glance = TrayGlance.Unread(AppServices.Inbox.Feed(null));
        foreach (var item in glance)
            UnreadPanel.Children.Add(UnreadRow(item));
        NoUnreadText.Visibility = glance.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        var release = PendingUpdate();
        UpdateBar.Visibility = release is null ? Visibility.Collapsed : Visibility.Visible;
        UpdateText.Text = release is null ? "" : $"새 버전 {release.Version} · 업데이트할 수 있어요";

        var reply = OperatorAlert.LatestTarget(AppServices.OperatorChannels);
        OperatorButton.Visibility = reply is null ? Visibility.Collapsed : Visibility.Visible;
        OperatorText.Text = $"내 채널에 확인 안 한 응답 {AppServices.OperatorUnseenTotal}개";

        TodoText.Text = TodoGlance.For(TodoService.All(), now) switch
        {
            null => "오늘 할 일이 없어요",
            { Kind: TodoGlanceKind.Overdue } g => $"기한 지남 · {g.Item.Title}" + More(g.TodayCount),
            var g => $"오늘 · {g.Item.Title}" + More(g.TodayCount),
        };

        var dday = DDayCalc.Nearest(DDayService.All(), now);
        DDayText.Text = dday is null
            ? "다가오는 디데이가 없어요"
            : $"{DDayCalc.Label(DDayCalc.Days(DDayCalc.NextOccurrence(dday, now), now))} · {dday.Title}";
    }

    private static string More(int count) => count > 1 ? $" 외 {count - 1}개" : "";

    /// <summary>한 줄: 채널 아바타(받은 아이콘, 없으면 파스텔 원 + 첫 글자), 채널 이름, 제목.</summary>
    private Button UnreadRow(TrayGlanceItem item)
    {
        var icon = AvatarImages.TryGet(item.AppId);
        var avatar = new Border
        {
            Width = 28,
            Height = 28,
            CornerRadius = new CornerRadius(14),
            VerticalAlignment = VerticalAlignment.Center,
            Background = icon is not null ? AvatarBrushes.Image(icon) : AvatarBrushes.Pastel(item.AvatarColor),
            Child = icon is not null ? null : new TextBlock
            {
                Text = item.Initial,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            },
        };
        var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        text.Children.Add(new TextBlock
        {
            Text = item.AppName,
            Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"],
            Opacity = 0.7,
        });
        text.Children.Add(new TextBlock { Text = item.Title, TextTrimming = TextTrimming.CharacterEllipsis, MaxLines = 1 });

        var row = new Grid { ColumnSpacing = 10 };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.Children.Add(avatar);
        Grid.SetColumn(text, 1);
        row.Children.Add(text);

        var button = new Button
        {
            Content = row,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent),
            BorderThickness = new Thickness(0),
        };
        AutomationProperties.SetName(button, $"{item.AppName}: {item.Title}");
        button.Click += (_, _) => Run(() => OpenChannel(item.AppId));
        return button;
    }

    /// <summary>숨기고 나서 메인 창 쪽 동작을 부른다.</summary>
    private void Run(Action action)
    {
        Hide();
        action();
    }

    private void OnOpenAllClick(object sender, RoutedEventArgs e) => Run(OpenAll);
    private void OnSettingsClick(object sender, RoutedEventArgs e) => Run(OpenSettings);
    private void OnExitClick(object sender, RoutedEventArgs e) => Run(Exit);
    private void OnTodoClick(object sender, RoutedEventArgs e) => Run(OpenTodo);
    private void OnDDayClick(object sender, RoutedEventArgs e) => Run(OpenDDay);

    private void OnOperatorClick(object sender, RoutedEventArgs e)
    {
        if (OperatorAlert.LatestTarget(AppServices.OperatorChannels) is { } target)
            Run(() => OpenOperatorResponse(target.ApplicationId, target.MessageId));
    }

    private void OnUpdateDownloadClick(object sender, RoutedEventArgs e)
    {
        if (PendingUpdate() is { } release)
            Run(() => UpdateChecker.OpenDownload(release.Url));
    }

    private void OnUpdateDismissClick(object sender, RoutedEventArgs e)
    {
        DismissUpdate();
        UpdateBar.Visibility = Visibility.Collapsed;
    }

    /// <summary>커서가 있는 모니터의 물리 px / DIP.</summary>
    private static double ScaleAt(PointInt32 cursor)
    {
        var monitor = MonitorFromPoint(cursor, MonitorDefaultToNearest);
        return GetDpiForMonitor(monitor, MdtEffectiveDpi, out var dpi, out _) == 0 ? dpi / 96.0 : 1.0;
    }

    private static int Px(int dip, double scale) => (int)Math.Round(dip * scale);
    private static int Dip(int px, double scale) => (int)Math.Round(px / scale);

    private const uint MonitorDefaultToNearest = 2;
    private const int MdtEffectiveDpi = 0;

    [DllImport("user32.dll")]
    private static extern nint MonitorFromPoint(PointInt32 pt, uint flags);

    [DllImport("shcore.dll")]
    private static extern int GetDpiForMonitor(nint monitor, int dpiType, out uint dpiX, out uint dpiY);
}
