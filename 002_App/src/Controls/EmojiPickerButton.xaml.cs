using Windows.Foundation;

using System.Runtime.InteropServices;

using TelsaLor.App.Services;
using TelsaLor.Core.Operator;

using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Controls;

/// <summary>
/// 이모지 선택기. 입력창 옆에 붙는 작은 팔레트가 기본이고, 거기서 원하는 게 없을 때만
/// 시스템 이모지 패널(Win+.)을 연다.
/// </summary>
public sealed partial class EmojiPickerButton
{
    private const string RecentsKey = "emoji.recents";
    private const char RecentsSeparator = ' ';
    private static readonly Lazy<EmojiPalette> Palette = new(EmojiPalette.Load);

    private bool _built;
    private IReadOnlyList<string> _recents = LoadRecents();

    public EmojiPickerButton()
    {
        InitializeComponent();
    }

    /// <summary>이모지가 선택되면 발생한다. 끼워 넣기는 호출하는 쪽 — 상대가 다른 입력창에도 붙일 수 있다.</summary>
    public event EventHandler<string>? EmojiPicked;

    /// <summary>마지막 수단: 시스템 이모지 패널을 열어 달라는 요청.</summary>
    public event EventHandler? FullPaletteRequested;

    /// <summary>팔레트는 처음 열 때(또는 최근 사용이 바뀐 뒤) 짓는다.</summary>
    private void OnTriggerClick(object sender, RoutedEventArgs e)
    {
        if (_built)
            return;

        _built = true;
        BuildSections();
    }

    private void BuildSections()
    {
        Sections.Children.Clear();
        if (_recents.Count > 0)
        {
            Sections.Children.Add(Header("최근 사용"));
            Sections.Children.Add(Grid(_recents));
            Sections.Children.Add(new Border
                { Height = 1, Background = (Brush)ThemeRes.Current["DividerStrokeColorDefaultBrush"] });
        }
        foreach (var c in Palette.Value.Categories)
        {
            Sections.Children.Add(Header(c.Label));
            Sections.Children.Add(Grid(c.Emoji));
        }
    }

    private static TextBlock Header(string text) => new()
    {
        Text = text,
        FontSize = 11,
        FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
        Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
    };

    private VariableSizedWrapGrid Grid(IReadOnlyList<string> items)
    {
        var grid = new VariableSizedWrapGrid
        {
            Orientation = Orientation.Horizontal,
            MaximumRowsOrColumns = 8,
            ItemWidth = 34,
            ItemHeight = 32,
        };
        foreach (var emoji in items)
        {
            var button = new Button
            {
                Content = new TextBlock
                {
                    Text = emoji,
                    FontSize = 18,
                    FontFamily = new FontFamily("Segoe UI Emoji"),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                },
                Width = 30, Height = 28,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 4, 4),
                Background = new SolidColorBrush(Colors.Transparent),
                BorderThickness = new Thickness(0),
                Tag = emoji,
            };
            AutomationProperties.SetName(button, emoji);
            button.Click += OnEmojiClick;
            grid.Children.Add(button);
        }
        return grid;
    }

    private void OnEmojiClick(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not string emoji)
            return;

        _recents = EmojiRecents.Push(emoji, _recents, Palette.Value.RecentsMax);
        LocalSettings.Set(RecentsKey, string.Join(RecentsSeparator, _recents));
        _built = false; // 최근 사용 칸을 다시 짓는다

        EmojiPicked?.Invoke(this, emoji);
    }

    /// <summary>팔레트에 없는 것이 필요할 때만 시스템 이모지 패널을 연다(Win+.).</summary>
    private void OnFullPalette(object sender, RoutedEventArgs e)
    {
        Picker.Hide();
        FullPaletteRequested?.Invoke(this, EventArgs.Empty);

        // 포커스를 보낸 뒤 올린다 — 동기로 누르면 텍스트 상자가 포커스를 되찾아 패널이 표시 대상을 찾지 못한다.
        DispatcherQueue.TryEnqueue(OpenSystemEmojiPanel);
    }

    private static IReadOnlyList<string> LoadRecents()
        => LocalSettings.GetString(RecentsKey)?.Split(RecentsSeparator, StringSplitOptions.RemoveEmptyEntries)
           ?? [];

    /// <summary>WinUI는 시스템 이모지 패널을 여는 API가 없어 Win+. 을 합성한다.</summary>
    private static void OpenSystemEmojiPanel()
    {
        const byte VkLWin = 0x5B, VkOemPeriod = 0xBE;
        const uint KeyEventFKeyUp = 0x0002;
        keybd_event(VkLWin, 0, 0, 0);
        keybd_event(VkOemPeriod, 0, 0, 0);
        keybd_event(VkOemPeriod, 0, KeyEventFKeyUp, 0);
        keybd_event(VkLWin, 0, KeyEventFKeyUp, 0);
    }

    [DllImport("user32.dll")]
    private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, nuint dwExtraInfo);
}
