/*
 * Lets the user set a channel's avatar by combining a preset illustration with a preset background
 * gradient, by uploading an image file, or by clearing it. The constructor builds one button per
 * background and per illustration, and Load seeds the control for a given channel. Background,
 * illustration and fill changes go through ComposeAsync, which draws into a hidden RenderHost and
 * turns the result into a PNG data URL. Uploads go through AvatarComposer.FromFileAsync instead.
 * Both paths end in SetIconAsync, which stores Icon, refreshes the highlights, updates the preview
 * and only then raises IconChanged.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using Windows.Storage.Pickers;
using TelsaLor.App.Services;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using Windows.Foundation;
using WinRT.Interop;
using static TelsaLor.Core.Operator.AvatarPresets;
using Color = Windows.UI.Color;

namespace TelsaLor.App.Controls;

/// <summary>
/// 채널의 '기본 대표 이미지' 선택 섹션 (생성 다이얼로그 · 정보 패널 공용).
/// 일러스트와 배경색을 고르면 합성 PNG(data URL)를 Icon으로 둔다.
/// 선택을 하지 않았으면 Icon 은 기존 value(없으면 null)를 유지한다.
/// </summary>
public sealed partial class AvatarPickerSection : UserControl
{
    /// <summary>
    /// Holds a data URL or null; only Load and SetIconAsync change it, and Load does not raise
    /// IconChanged.
    /// </summary>
    public string? Icon { get; private set; }
    public event EventHandler? IconChanged;

    /// <summary>
    /// Key of the chosen illustration. While it is null, background and fill changes are only
    /// remembered and nothing is re-rendered; uploads and reset clear it.
    /// </summary>
    private string? _selectedKey;
    private string _channelId = "";
    /// <summary>
    /// Not reset by Load, so the last chosen background carries over when the control is reused for
    /// another channel.
    /// </summary>
    private AvatarBackground _bg = DefaultBackground;
    /// <summary>
    /// Replaced on every compose and completed by the RenderArt opened or failed handlers; it is
    /// null until the first compose, hence the ?. in those handlers.
    /// </summary>
    private TaskCompletionSource<bool> _artOpened;
    /// <summary>
    /// Bumped by each compose; a compose that finds a newer value after an await drops its result.
    /// </summary>
    private int _renderSeq;

    public AvatarPickerSection()
    {
        InitializeComponent();
        BuildBackgroundDots();
        BuildIllustrationGrid();
    }

    public void Load(string channelId, string channelName, string? icon)
    {
        _channelId = channelId;
        // Clears the illustration highlight but keeps the channel's existing icon as the current
        // value.
        _selectedKey = null;
        Icon = icon;
        UploadError.Visibility = Visibility.Collapsed;
        // An empty name falls back to "A" so the initial is never taken from an empty string.
        PreviewInitial.Text = Avatar.InitialOf(channelName.Length == 0 ? "A" : channelName);
        PreviewTile.Background = AvatarBrushes.Pastel(Avatar.ColorFor(channelId));
        RefreshSelectionRings();
        // Fire-and-forget, so Load returns before the preview image is decoded.
        _ = ShowPreviewAsync();
    }

    /// <summary>이름이 바뀌면 미리보기 이니셜만 갱신(새로 만드는 채널 전용).</summary>
    public void SetChannelName(string channelName)
    {
        // Trims first, so a whitespace-only name also shows "A", unlike Load, which checks the
        // untrimmed length.
        PreviewInitial.Text = Avatar.InitialOf(channelName.Trim().Length == 0 ? "A" : channelName.Trim());
    }

    // ── 배경색 / 일러스트 팔레트 구성 ───────────────────────
    private void BuildBackgroundDots()
    {
        foreach (var b in Backgrounds)
        {
            // The transparent preset has no gradient, so its dot shows the theme's subtle fill
            // instead.
            var dot = new Ellipse
            {
                Width = 18, Height = 18, StrokeThickness = 1,
                Stroke = (Brush)ThemeRes.Current["ControlStrokeColorDefaultBrush"],
                Fill = b.Transparent
                    ? (Brush)ThemeRes.Current["SubtleFillColorSecondaryBrush"]
                    : Gradient(b),
            };
            // Tag carries the preset so the click handler and RefreshSelectionRings can recover it
            // from the button.
            var btn = new Button
            {
                Content = dot, Padding = new Thickness(1), Tag = b,
                Width = 22, Height = 22, CornerRadius = new CornerRadius(11),
                Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
                BorderThickness = new Thickness(0),
            };
            ToolTipService.SetToolTip(btn, b.Transparent ? "배경 없음" : b.Key);
            AutomationProperties.SetAutomationId(btn, "AvatarBg-" + b.Key);
            AutomationProperties.SetName(btn, b.Transparent ? "배경 없음" : b.Key);
            btn.Click += OnBackgroundClick;
            BgDots.Children.Add(btn);
        }
    }

    private void BuildIllustrationGrid()
    {
        foreach (var il in Illustrations)
        {
            // Rasterized at 52 px for a 26 px image, twice the displayed size.
            var img = new Image
            {
                Width = 26, Height = 26, Stretch = Stretch.Uniform,
                Source = new SvgImageSource(SvgUri(il.Key))
                {
                    RasterizePixelWidth = 52, RasterizePixelHeight = 52,
                },
            };
            var btn = new Button
            {
                Content = img, Width = 34, Height = 34, Padding = new Thickness(0),
                CornerRadius = new CornerRadius(8), Tag = il,
                Background = (Brush)ThemeRes.Current["SubtleFillColorSecondaryBrush"],
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
                Margin = new Thickness(0, 0, 6, 6),
            };
            ToolTipService.SetToolTip(btn, il.Label);
            AutomationProperties.SetAutomationId(btn, "AvatarArt-" + il.Key);
            AutomationProperties.SetName(btn, il.Label);
            btn.Click += OnIllustrationClick;
            IllustrationGrid.Children.Add(btn);
        }
    }

    /// <summary>
    /// Matches buttons by preset Key. The reset button is shown only while some icon is set.
    /// </summary>
    private void RefreshSelectionRings()
    {
        var accent = (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"];
        var none = new SolidColorBrush(Microsoft.UI.Colors.Transparent);
        foreach (var child in BgDots.Children)
        {
            if (child is not Button { Content: Ellipse ellipse, Tag: AvatarBackground b }) continue;
            bool on = b.Key == _bg.Key;
            ellipse.Stroke = on ? accent : (Brush)ThemeRes.Current["ControlStrokeColorDefaultBrush"];
            ellipse.StrokeThickness = on ? 2 : 1;
        }
        foreach (var child in IllustrationGrid.Children)
        {
            if (child is not Button { Tag: AvatarIllustration il } btn) continue;
            btn.BorderBrush = il.Key == _selectedKey ? accent : none;
        }
        ResetButton.Visibility = Icon != null ? Visibility.Visible : Visibility.Collapsed;
    }

    // ── 조작 ────────────────────────────────────────────────
    private async void OnBackgroundClick(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { Tag: AvatarBackground bg }) return;
        _bg = bg;
        RefreshSelectionRings();
        // With no illustration chosen, the background is just stored for the next illustration
        // click, and an uploaded icon is left alone.
        if (_selectedKey != null) await ComposeAsync(_selectedKey);
    }

    private async void OnIllustrationClick(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { Tag: AvatarIllustration il }) return;
        _selectedKey = il.Key;
        RefreshSelectionRings();
        await ComposeAsync(il.Key);
    }

    private async void OnFillChanged(object sender, RoutedEventArgs e)
    {
        if (_selectedKey != null) await ComposeAsync(_selectedKey);
    }

    private async void OnUpload(object sender, RoutedEventArgs e)
    {
        var picker = new FileOpenPicker
        {
            SuggestedStartLocation = PickerLocationId.PicturesLibrary,
            ViewMode = PickerViewMode.Thumbnail,
        };
        foreach (var ext in new[] { ".png", ".jpg", ".jpeg", ".gif", ".webp" })
            picker.FileTypeFilter.Add(ext);
        // A desktop WinUI picker must be tied to the window handle before it can be shown.
        InitializeWithWindow.Initialize(picker, App.WindowHandle);

        var file = await picker.PickSingleFileAsync();
        if (file == null) return;

        string? dataUrl = null;
        // An exception is logged and handled like a null result, by showing UploadError.
        try { dataUrl = await AvatarComposer.FromFileAsync(file); }
        catch (Exception ex) { CrashLog.Write("avatar/upload", ex); }

        if (dataUrl == null)
        {
            UploadError.Visibility = Visibility.Visible;
            return;
        }
        UploadError.Visibility = Visibility.Collapsed;
        // Clears the illustration so a later background or fill change does not overwrite the
        // uploaded image.
        _selectedKey = null;
        await SetIconAsync(dataUrl);
    }

    private async void OnReset(object sender, RoutedEventArgs e)
    {
        _selectedKey = null;
        UploadError.Visibility = Visibility.Collapsed;
        await SetIconAsync(null);
    }

    // ── 합성 / 적용 ─────────────────────────────────────────
    /// <summary>숨김 RenderHost에 배경+일러스트를 그려 PNG 데이터 URL을 만든다.
    /// SVG 로드가 실패하거나 타임아웃이면 오류 안내, 더 새 조작이 들어오면 스테일.</summary>
    private async Task ComposeAsync(string key)
    {
        // Example: clicking art A takes seq 1, and clicking art B during A's wait takes seq 2.
        // When A resumes, 1 != 2, so it returns without touching Icon.
        int seq = ++_renderSeq;

        RenderBg.Background = _bg.Transparent ? null : Gradient(_bg);
        RenderArt.Margin = new Thickness(Inset(FillCheck.IsChecked == true));
        // Created before Source is assigned so the opened or failed event of this image completes
        // this compose's task.
        _artOpened = new TaskCompletionSource<bool>();
        RenderArt.Source = new SvgImageSource(SvgUri(key))
        {
            RasterizePixelWidth = 128, RasterizePixelHeight = 128,
        };
        // Waits at most 3 seconds. It counts as loaded only if the opened or failed event finished
        // first and reported success, so a failure and a timeout both give false.
        bool loaded = await Task.WhenAny(_artOpened.Task, Task.Delay(TimeSpan.FromSeconds(3)))
                      == _artOpened.Task && _artOpened.Task.Result;
        if (seq != _renderSeq) return;          // 더 새 조작이 있음(스테일)
        // UploadError is reused to report compose failures as well.
        if (!loaded) { UploadError.Visibility = Visibility.Visible; return; }

        // Forces layout so RenderHost shows the new background, margin and source before it is
        // captured.
        RenderHost.UpdateLayout();
        await Task.Delay(50);                   // 배치/래스터화 안정화
        string? url = null;
        try { url = await AvatarComposer.RenderAsync(RenderHost); }
        catch (Exception ex) { CrashLog.Write("avatar/render", ex); }
        // Checked again because RenderAsync awaited and a newer compose may have started
        // meanwhile.
        if (seq != _renderSeq) return;          // 스테일
        if (url == null) { UploadError.Visibility = Visibility.Visible; return; }

        UploadError.Visibility = Visibility.Collapsed;
        await SetIconAsync(url);
    }

    /// <summary>
    /// TrySetResult ignores any completion after the first, so a late event after a timeout does no
    /// harm.
    /// </summary>
    private void OnRenderArtOpened(object sender, RoutedEventArgs e) => _artOpened?.TrySetResult(true);
    private void OnRenderArtFailed(object sender, ExceptionRoutedEventArgs e) => _artOpened?.TrySetResult(false);

    private async Task SetIconAsync(string? url)
    {
        // Icon is set before the rings refresh so the reset button's visibility follows the new
        // value, and listeners are notified only after the preview is updated.
        Icon = url;
        RefreshSelectionRings();
        await ShowPreviewAsync();
        IconChanged?.Invoke(this, EventArgs.Empty);
    }

    private async Task ShowPreviewAsync()
    {
        // With no decodable image, the initial-letter tile is shown in place of the picture.
        var img = Icon != null ? await AvatarComposer.DecodeDataUrlAsync(Icon) : null;
        PreviewBrush.ImageSource = img;
        PreviewImage.Visibility = img == null ? Visibility.Collapsed : Visibility.Visible;
        PreviewTile.Visibility = img == null ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Maps a preset key to a packaged SVG asset.
    /// </summary>
    private static Uri SvgUri(string key) => new($"ms-appx:///Assets/avatars/{key}.svg");

    /// <summary>
    /// Vertical gradient with From at the top and To at the bottom.
    /// </summary>
    private static LinearGradientBrush Gradient(AvatarBackground bg) => new()
    {
        StartPoint = new Point(0.5, 0), EndPoint = new Point(0.5, 1),
        GradientStops =
        {
            new GradientStop { Color = Hex(bg.From), Offset = 0 },
            new GradientStop { Color = Hex(bg.To), Offset = 1 },
        },
    };

    /// <summary>
    /// Expects "#RRGGBB" with an opaque alpha; "#FF8000" gives R=255, G=128, B=0. A shorter string
    /// makes Substring throw.
    /// </summary>
    private static Color Hex(string hex) => Color.FromArgb(255,
        Convert.ToByte(hex.Substring(1, 2), 16),
        Convert.ToByte(hex.Substring(3, 2), 16),
        Convert.ToByte(hex.Substring(5, 2), 16));
}
