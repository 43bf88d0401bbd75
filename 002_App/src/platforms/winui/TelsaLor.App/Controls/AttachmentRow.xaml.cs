/*
 * Shows the store's attachment state as panels, buttons, a thumbnail and a status line, redrawn
 * only when Render is called, so Bind must come first. A picked file is read and passed to
 * ImagePreparer, and the result goes to the store through BeginPreparing, FailAttachment or
 * AttachPreparedAsync. Links go through the store's AttachLink, and edits to the link box raise
 * Changed so the parent can react.
 */
using TelsaLor.App.Services;
using TelsaLor.Core.Operator;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Foundation;

namespace TelsaLor.App.Controls;

/// <summary>
/// 채팅 입력줄 위의 첨부 스트립: 고른 이미지 썸네일 + 상태 문구 + 링크 첨부.
/// 오류는 인라인 텍스트로 표시한다.
/// </summary>
public sealed partial class AttachmentRow : UserControl
{
    /// <summary>
    /// Stays null until Bind runs, so calling Render or any handler before Bind throws a
    /// NullReferenceException.
    /// </summary>
    MyChannelStore _store = null!;
    ImageSource? _thumb;
    /// <summary>
    /// Holds the byte array the current thumbnail was built from. It is compared by reference, so a
    /// new array with the same bytes still rebuilds the image.
    /// </summary>
    byte[]? _thumbSource;

    /// <summary>부모가 전송 시 읽는 링크 입력의 원본 텍스트.</summary>
    public string LinkText => LinkBox.Text;
    public event EventHandler? Changed; // 링크 입력이 바뀌면 알린다.
    /// <summary>현재 준비된 이미지의 썸네일. 같은 JPEG이면 같은 참조를 돌려준다.</summary>
    public ImageSource? ThumbImage => _thumb;

    public AttachmentRow() => InitializeComponent();

    public void Bind(MyChannelStore store) => _store = store;

    public void Render()
    {
        var a = _store.Attachment;
        var canUpload = _store.CanUploadImage; // false면 선택 버튼 대신 잠금 버튼.
        EmptyPanel.Visibility = a.Kind == AttachmentKind.Empty ? Visibility.Visible : Visibility.Collapsed;
        StatePanel.Visibility = a.Kind == AttachmentKind.Empty ? Visibility.Collapsed : Visibility.Visible;
        PickButton.Visibility = canUpload ? Visibility.Visible : Visibility.Collapsed;
        LockedButton.Visibility = canUpload ? Visibility.Collapsed : Visibility.Visible;

        // Runs on every Render but only rebuilds when the JPEG array reference changes.
        UpdateThumb(a.Prepared?.Jpeg);
        Thumb.Visibility = a.Prepared != null ? Visibility.Visible : Visibility.Collapsed;
        Spinner.IsActive = a.Kind is AttachmentKind.Preparing or AttachmentKind.Uploading;
        Spinner.Visibility = Spinner.IsActive ? Visibility.Visible : Visibility.Collapsed;
        // Retry appears only for a failure that can be retried, so a locked account sees just the
        // lock button.
        RetryButton.Visibility = a.Kind == AttachmentKind.Failed && canUpload ? Visibility.Visible : Visibility.Collapsed;
        ClearButton.Visibility = a.Kind is AttachmentKind.Ready or AttachmentKind.Failed or AttachmentKind.Linked ? Visibility.Visible : Visibility.Collapsed;
        StateText.Foreground = (Brush)ThemeRes.Current[a.Kind == AttachmentKind.Failed ? "SystemFillColorCriticalBrush" : "TextFillColorSecondaryBrush"];
        StateText.Text = a.Kind switch
        {
            AttachmentKind.Preparing => "이미지를 준비하는 중…",
            AttachmentKind.Uploading => "올리는 중…",
            AttachmentKind.Ready when a.Prepared is { } p => $"{p.DisplayName} · {p.Kilobytes}KB · {p.PixelWidth}×{p.PixelHeight}",
            AttachmentKind.Linked => a.Url ?? "",
            AttachmentKind.Failed => a.Error ?? "첨부하지 못했습니다.",
            _ => "",
        };
    }

    /// <summary>같은 JPEG이면 브러시를 그대로 둔다 — 다시 그릴 때 깜빡이지 않도록.</summary>
    void UpdateThumb(byte[]? jpeg)
    {
        // Null equals null, so a row with no image before and none now returns here without
        // touching the brush.
        if (jpeg == _thumbSource) return;
        _thumbSource = jpeg;
        _thumb = null;
        if (jpeg != null)
        {
            var bmp = new BitmapImage();
            var stream = new InMemoryRandomAccessStream();
            // Not awaited: the brush gets the empty bitmap at once and the picture appears when
            // decoding finishes. Decode errors are logged inside LoadThumbAsync, not thrown here.
            _ = LoadThumbAsync(bmp, stream, jpeg);
            _thumb = bmp;
        }
        ThumbBrush.ImageSource = _thumb;
    }

    static async Task LoadThumbAsync(BitmapImage bmp, InMemoryRandomAccessStream stream, byte[] jpeg)
    {
        try
        {
            // Writing leaves the stream position at the end, so it is rewound to 0 or
            // SetSourceAsync would read nothing.
            await stream.WriteAsync(jpeg.AsBuffer()); stream.Seek(0);
            await bmp.SetSourceAsync(stream);
        }
        catch (Exception e) { CrashLog.Write("attachment/thumb", e); }
    }

    async void OnPick(object sender, RoutedEventArgs e)
    {
        var picker = new FileOpenPicker { SuggestedStartLocation = PickerLocationId.PicturesLibrary, ViewMode = PickerViewMode.Thumbnail };
        foreach (var ext in new[] { ".jpg", ".jpeg", ".png", ".heic", ".webp", ".bmp", ".gif" }) picker.FileTypeFilter.Add(ext);
        InitializeWithWindow.Initialize(picker, App.WindowHandle);
        var file = await picker.PickSingleFileAsync();
        // Cancelling the picker leaves the current attachment state unchanged.
        if (file == null) { return; }
        // The store is marked Preparing before the file is opened, because the read and resize
        // below can take time.
        _store.BeginPreparing();
        IRandomAccessStreamWithContentType? ras = null;
        Prepared? prep;
        // Exceptions from opening or preparing are logged and become a null result, so both end in
        // the same failure message. The finally block disposes the stream on every path.
        try { ras = await file.OpenReadAsync(); prep = await ImagePreparer.PrepareAsync(ras, file.Name); }
        catch (Exception ex) { CrashLog.Write("attachment/pick", ex); prep = null; }
        finally { ras?.Dispose(); }
        if (prep == null) { _store.FailAttachment("이미지를 읽을 수 없습니다."); return; }
        await _store.AttachPreparedAsync(prep);
    }

    // 잠금 버튼 → 업그레이드 안내 팁.
    void OnLocked(object sender, RoutedEventArgs e) => UploadLockTip.IsOpen = true;
    async void OnUpgradeGuide(TeachingTip sender, object args) { sender.IsOpen = false; await UpgradeLink.OpenAsync(); }

    void OnToggleLink(object sender, RoutedEventArgs e)
    {
        // Toggles the link panel, and focuses the box only when it opens so the user can type
        // right away.
        LinkPanel.Visibility = LinkPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        if (LinkPanel.Visibility == Visibility.Visible) { LinkBox.Focus(FocusState.Programmatic); }
    }
    void OnLinkTextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e) => Changed?.Invoke(this, EventArgs.Empty);
    void OnAttachLink(object sender, RoutedEventArgs e) => AttachLink();

    /// <summary>링크를 첨부한다. 성공하면 입력을 비우고 true, 아니면 오류 문구를 보이고 false.</summary>
    public bool AttachLink()
    {
        // On failure the typed text is kept so the user can correct it, and only the error line is
        // shown.
        if (_store.AttachLink(LinkBox.Text))
        {
            LinkBadText.Visibility = Visibility.Collapsed;
            LinkPanel.Visibility = Visibility.Collapsed;
            LinkBox.Text = "";
            return true;
        }
        LinkBadText.Visibility = Visibility.Visible;
        return false;
    }

    void OnClear(object sender, RoutedEventArgs e) => _store.ClearAttachment();
}
