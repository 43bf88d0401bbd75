/*
 * Shows a channel's invitation card in a dialog and turns the card into PNG bytes, either saved to
 * a file or copied to the clipboard. Both button handlers take a deferral and cancel the close, so
 * the dialog stays open and reports the result in its status text. Each action renders the card
 * afresh through RenderPngAsync. Failures are logged under a per-action key and shown as the same
 * status message.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using TelsaLor.App.Controls;
using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using WinRT.Interop;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// "채널 초대장" — shows the channel's `InvitationCard` and lets the operator save
/// it as a PNG or copy it to the clipboard.
/// </summary>
///
/// <remarks>
/// <para>
/// The 320×400 preview on screen is laid out in DIPs, so rendering it scales
/// it up 4× into the actual pixels. Rendering happens into a new
/// <see cref="RenderTargetBitmap"/> for each action.
/// </para>
/// </remarks>
public sealed partial class InvitationDialog : ContentDialog
{
    private readonly ConsoleAppDetail _channel;

    public InvitationDialog(ConsoleAppDetail channel)
    {
        _channel = channel;
        InitializeComponent();
        Card.Bind(channel);

        PrimaryButtonClick += OnSaveAsync;
        SecondaryButtonClick += OnCopyAsync;
    }

    public static async Task ShowAsync(XamlRoot root, ConsoleAppDetail channel)
    {
        var dialog = new InvitationDialog(channel) { XamlRoot = root };
        await DialogHost.ShowAsync(dialog);
    }

    private async void OnSaveAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        var deferral = args.GetDeferral();
        // Cancel keeps the dialog open after either outcome so the status text can be read, and
        // the deferral holds the click until the finally block completes it.
        args.Cancel = true;

        try
        {
            var picker = new FileSavePicker
            {
                SuggestedStartLocation = PickerLocationId.PicturesLibrary,
                SuggestedFileName = $"초대장-{_channel.Name}",
            };
            picker.FileTypeChoices.Add("PNG 이미지", new List<string> { ".png" });
            // A desktop-app picker must be tied to the app's window handle before it can show.
            InitializeWithWindow.Initialize(picker, App.WindowHandle);

            StorageFile? file = await picker.PickSaveFileAsync();
            // Null means the operator dismissed the picker, so nothing is rendered or written and
            // the dialog simply stays open.
            if (file is null)
                return;

            var png = await RenderPngAsync();
            // Deferring updates before the write and completing them after tells the file's
            // provider to wait until the whole PNG is written.
            CachedFileManager.DeferUpdates(file);
            await FileIO.WriteBytesAsync(file, png);
            await CachedFileManager.CompleteUpdatesAsync(file);

            Show("저장했습니다");
        }
        catch (Exception ex)
        {
            CrashLog.Write("invitation/save", ex);
            Show("이미지를 만들지 못했습니다.");
        }
        finally
        {
            deferral.Complete();
        }
    }

    private async void OnCopyAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        var deferral = args.GetDeferral();
        args.Cancel = true;

        try
        {
            var png = await RenderPngAsync();

            var stream = new InMemoryRandomAccessStream();
            await stream.WriteAsync(png.AsBuffer());
            // Writing leaves the position at the end, so the stream is rewound for the clipboard
            // to read from the start.
            stream.Seek(0);

            var package = new DataPackage();
            package.SetBitmap(RandomAccessStreamReference.CreateFromStream(stream));
            Clipboard.SetContent(package);

            Show("복사됨");
        }
        catch (Exception ex)
        {
            CrashLog.Write("invitation/copy", ex);
            Show("이미지를 만들지 못했습니다.");
        }
        finally
        {
            deferral.Complete();
        }
    }

    /// <summary>The card at 4× its DIP size, encoded as PNG.</summary>
    private async Task<byte[]> RenderPngAsync()
    {
        var target = new RenderTargetBitmap();
        // The 320×400 DIP card is requested at 4×, which is 1280×1600 pixels.
        await target.RenderAsync(Card, 320 * 4, 400 * 4);

        var pixels = await target.GetPixelsAsync();

        using var stream = new InMemoryRandomAccessStream();
        BitmapEncoder encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);
        // Width and height come from the rendered target rather than the requested size, so they
        // always match the pixel buffer handed over with them.
        encoder.SetPixelData(
            BitmapPixelFormat.Bgra8,
            BitmapAlphaMode.Premultiplied,
            (uint)target.PixelWidth,
            (uint)target.PixelHeight,
            96, 96,
            pixels.ToArray());
        await encoder.FlushAsync();

        var bytes = new byte[stream.Size];
        // Flushing leaves the stream positioned after the encoded data, so it must be rewound
        // before reading it back.
        stream.Seek(0);
        await stream.ReadAsync(bytes.AsBuffer(), (uint)stream.Size, InputStreamOptions.None);
        return bytes;
    }

    private void Show(string text)
    {
        // The status line starts hidden, and each call overwrites the previous message.
        StatusText.Text = text;
        StatusText.Visibility = Visibility.Visible;
    }
}
