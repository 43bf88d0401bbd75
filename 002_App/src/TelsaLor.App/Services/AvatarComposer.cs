namespace TelsaLor.App.Services;

using System.Runtime.InteropServices.WindowsRuntime;

using TelsaLor.Core.Operator;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

/// <summary>
/// 채널 대표 이미지: 올린 그림이나 합성한 화면을 128px PNG data URL로 만든다.
/// 크기 상한(<see cref="AvatarPresets.MaxDataUrlLength"/>)을 넘으면 null.
/// </summary>
public static class AvatarComposer
{
    const string Prefix = "data:image/png;base64,";

    /// <summary>고른 파일을 정사각형 가운데로 잘라 128px로 줄인다. 읽지 못하면 null.</summary>
    public static async Task<string?> FromFileAsync(StorageFile file)
    {
        try
        {
            using var source = await file.OpenReadAsync();
            var decoder = await BitmapDecoder.CreateAsync(source);
            var ow = decoder.OrientedPixelWidth;
            var oh = decoder.OrientedPixelHeight;
            if (ow == 0 || oh == 0) return null;

            // 짧은 변을 TargetPx에 맞추고 긴 변의 가운데를 자른다.
            var scale = (double)AvatarPresets.TargetPx / Math.Min(ow, oh);
            var sw = (uint)Math.Max(AvatarPresets.TargetPx, Math.Round(ow * scale));
            var sh = (uint)Math.Max(AvatarPresets.TargetPx, Math.Round(oh * scale));
            var rotated = decoder.OrientedPixelWidth != decoder.PixelWidth;
            var transform = new BitmapTransform
            {
                ScaledWidth = rotated ? sh : sw,
                ScaledHeight = rotated ? sw : sh,
                InterpolationMode = BitmapInterpolationMode.Fant,
                Bounds = new BitmapBounds
                {
                    X = (sw - AvatarPresets.TargetPx) / 2,
                    Y = (sh - AvatarPresets.TargetPx) / 2,
                    Width = AvatarPresets.TargetPx,
                    Height = AvatarPresets.TargetPx,
                },
            };
            var pixels = await decoder.GetPixelDataAsync(
                BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, transform,
                ExifOrientationMode.RespectExifOrientation, ColorManagementMode.ColorManageToSRgb);
            return await EncodeAsync(pixels.DetachPixelData(), AvatarPresets.TargetPx, AvatarPresets.TargetPx);
        }
        catch (Exception e)
        {
            CrashLog.Write("avatar/file", e);
            return null;
        }
    }

    /// <summary>화면에 올린 요소(배경 + 그림)를 그대로 128px로 찍는다.</summary>
    public static async Task<string?> RenderAsync(UIElement host)
    {
        var rtb = new RenderTargetBitmap();
        await rtb.RenderAsync(host, AvatarPresets.TargetPx, AvatarPresets.TargetPx);
        var pixels = await rtb.GetPixelsAsync();
        if (rtb.PixelWidth == 0 || rtb.PixelHeight == 0) return null;
        return await EncodeAsync(pixels.ToArray(), (uint)rtb.PixelWidth, (uint)rtb.PixelHeight);
    }

    /// <summary>미리보기용: data URL을 그림으로 푼다. data URL이 아니거나 풀지 못하면 null.</summary>
    public static async Task<ImageSource?> DecodeDataUrlAsync(string dataUrl)
    {
        var comma = dataUrl.IndexOf(',');
        if (!dataUrl.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) || comma < 0
            || !dataUrl[..comma].EndsWith(";base64", StringComparison.OrdinalIgnoreCase))
            return null;
        try
        {
            var bytes = Convert.FromBase64String(dataUrl[(comma + 1)..]);
            using var stream = new InMemoryRandomAccessStream();
            await stream.WriteAsync(bytes.AsBuffer());
            stream.Seek(0);
            var bmp = new BitmapImage();
            await bmp.SetSourceAsync(stream);
            return bmp;
        }
        catch (Exception e)
        {
            CrashLog.Write("avatar/decode", e);
            return null;
        }
    }

    /// <summary>BGRA8(premultiplied) 픽셀 → TargetPx 정사각 PNG data URL. 상한을 넘으면 null.</summary>
    static async Task<string?> EncodeAsync(byte[] bgra, uint width, uint height)
    {
        using var output = new InMemoryRandomAccessStream();
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, output);
        encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, width, height, 96, 96, bgra);
        if (width != AvatarPresets.TargetPx || height != AvatarPresets.TargetPx)
        {
            encoder.BitmapTransform.ScaledWidth = AvatarPresets.TargetPx;
            encoder.BitmapTransform.ScaledHeight = AvatarPresets.TargetPx;
            encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Fant;
        }
        await encoder.FlushAsync();

        var bytes = new byte[output.Size];
        output.Seek(0);
        await output.ReadAsync(bytes.AsBuffer(), (uint)output.Size, InputStreamOptions.None);
        var url = Prefix + Convert.ToBase64String(bytes);
        return url.Length <= AvatarPresets.MaxDataUrlLength ? url : null;
    }
}
