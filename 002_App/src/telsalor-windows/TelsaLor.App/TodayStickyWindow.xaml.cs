using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using TelsaLor.App.Services;
using TelsaLor.Core.Local;
using Windows.Graphics;
using Windows.UI.Text;

namespace TelsaLor.App;

/// <summary>
/// 오늘 스티커: 오늘 할 일(미완료 + 오늘 완료)을 완료 토글과 함께 작게 띄워 둔다.
/// 위치는 오른쪽 위 모서리(DIP)로 기억해 화면 안으로 되돌려 놓는다.
/// </summary>
public sealed partial class TodayStickyWindow : Window
{
    private const int StickyWidth = 300;
    private const int StickyHeight = 360;

    // 메모지 스킨의 종이색 — 테마와 무관하게 밝은 종이에 어두운 글자.
    private static readonly Windows.UI.Color PaperColor = Windows.UI.Color.FromArgb(0xFF, 0xFF, 0xF1, 0xA8);

    private readonly nint _hwnd;

    /// <summary>할 일 목록 열기.</summary>
    public Action OpenTodo { get; set; } = () => { };

    /// <summary>새 할 일 추가.</summary>
    public Action AddTodo { get; set; } = () => { };

    /// <summary>이 창이 놓인 모니터의 물리 px / DIP.</summary>
    public double Scale => GetDpiForWindow(_hwnd) / 96.0;

    public TodayStickyWindow()
    {
        InitializeComponent();
        _hwnd = Microsoft.UI.Win32Interop.GetWindowFromWindowId(AppWindow.Id);

        ExtendsContentIntoTitleBar = true;
        SetTitleBar(DragRegion);
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico"));
        if (AppWindow.Presenter is OverlappedPresenter p)
        {
            p.IsMaximizable = false;
            p.IsMinimizable = false;
            p.IsResizable = false;
        }

        Reapply();
        AppWindow.Changed += (_, e) =>
        {
            if (e.DidPositionChange) RememberAnchor();
        };
    }

    /// <summary>기억한 모서리(없으면 주 모니터 작업 영역의 오른쪽 위)에 두되 화면 밖으로 나가지 않게 한다.</summary>
    public void Place()
    {
        var scale = Scale;
        var anchor = TodaySticky.ParseAnchor(TodayStickySettings.Anchor);
        var area = anchor is { } a
            ? DisplayArea.GetFromPoint(new PointInt32(Px(a.right, scale) - 1, Px(a.top, scale)), DisplayAreaFallback.Nearest)
            : DisplayArea.Primary;
        var w = area.WorkArea;
        var work = new WindowBounds(Dip(w.X, scale), Dip(w.Y, scale), Dip(w.Width, scale), Dip(w.Height, scale));
        var (right, top) = anchor ?? (work.X + work.Width, work.Y);
        var (left, t) = TodaySticky.Place(right, top, StickyWidth, StickyHeight, work);
        AppWindow.MoveAndResize(new RectInt32(Px(left, scale), Px(t, scale), Px(StickyWidth, scale), Px(StickyHeight, scale)));
    }

    /// <summary>테마·강조색을 다시 전파하고 스킨과 항상 위를 설정대로 입힌다.</summary>
    public void Reapply()
    {
        ThemeService.Refresh(this);
        var skin = TodayStickySettings.Skin;
        SystemBackdrop = skin == TodayStickySkin.Paper ? null : new DesktopAcrylicBackdrop();
        Card.RequestedTheme = skin == TodayStickySkin.Paper ? ElementTheme.Light : ElementTheme.Default;
        Card.Background = skin switch
        {
            TodayStickySkin.Paper => new SolidColorBrush(PaperColor),
            TodayStickySkin.Accent => new SolidColorBrush(AccentTint()),
            _ => new SolidColorBrush(Microsoft.UI.Colors.Transparent),
        };
        if (AppWindow.Presenter is OverlappedPresenter p)
            p.IsAlwaysOnTop = TodayStickySettings.AlwaysOnTop;
        Refresh();
    }

    /// <summary>오늘 할 일을 다시 그린다.</summary>
    public void Refresh()
    {
        var now = DateTimeOffset.Now;
        var items = TodaySticky.Items(TodoService.All(), now);
        var summary = TodaySticky.Summarize(items);
        SummaryText.Text = summary.Total == 0 ? "" : $"남은 {summary.Left} · 완료 {summary.Done}";
        ItemsPanel.Children.Clear();
        foreach (var t in items)
            ItemsPanel.Children.Add(Row(t, now));
        EmptyText.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>한 줄: 완료 확인란 + 제목(완료면 취소선), 마감 라벨(지났으면 경고색), 메모 첫 줄.</summary>
    private static CheckBox Row(LocalTodo t, DateTimeOffset now)
    {
        var text = new StackPanel { Spacing = 1 };
        text.Children.Add(new TextBlock
        {
            Text = t.Title,
            TextWrapping = TextWrapping.Wrap,
            TextDecorations = t.Done ? TextDecorations.Strikethrough : TextDecorations.None,
            Opacity = t.Done ? 0.6 : 1,
        });

        var due = TodaySticky.DueLabel(t, now);
        if (due.Text.Length > 0)
        {
            var label = new TextBlock { Text = due.Text, Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"] };
            if (due.Overdue) label.Foreground = (Brush)ThemeRes.Current["SystemFillColorCriticalBrush"];
            else label.Opacity = 0.7;
            text.Children.Add(label);
        }

        var note = TodaySticky.NotePreview(t.Notes);
        if (note.FirstLine.Length > 0)
            text.Children.Add(new TextBlock
            {
                Text = note.HasMore ? note.FirstLine + " …" : note.FirstLine,
                Style = (Style)Application.Current.Resources["CaptionTextBlockStyle"],
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxLines = 1,
                Opacity = 0.7,
            });

        var check = new CheckBox { IsChecked = t.Done, Content = text, MinWidth = 0 };
        AutomationProperties.SetName(check, t.Title);
        check.Click += (_, _) => TodoService.ToggleDone(t);
        return check;
    }

    private void OnAddClick(object sender, RoutedEventArgs e) => AddTodo();

    private void OnOpenClick(object sender, RoutedEventArgs e) => OpenTodo();

    /// <summary>옮겨 놓은 자리를 오른쪽 위 모서리(DIP)로 기억한다.</summary>
    private void RememberAnchor()
    {
        if (!AppWindow.IsVisible) return;
        var scale = Scale;
        var pos = AppWindow.Position;
        TodayStickySettings.Anchor = TodaySticky.FormatAnchor(
            Dip(pos.X + AppWindow.Size.Width, scale), Dip(pos.Y, scale));
    }

    /// <summary>강조색 스킨: 아크릴 위에 강조색을 옅게 깐다.</summary>
    private static Windows.UI.Color AccentTint()
    {
        var c = (Windows.UI.Color)Application.Current.Resources["SystemAccentColor"];
        return Windows.UI.Color.FromArgb(0x55, c.R, c.G, c.B);
    }

    private static int Px(int dip, double scale) => (int)Math.Round(dip * scale);
    private static int Dip(int px, double scale) => (int)Math.Round(px / scale);

    [DllImport("user32.dll")]
    private static extern uint GetDpiForWindow(nint hWnd);
}
