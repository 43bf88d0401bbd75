/*
 * Prepares a picked image for attachment by decoding it, shrinking its longer oriented side to
 * ImageAttachment.MaxPixel without enlarging, and re-encoding it as JPEG. PrepareAsync chooses the
 * size and quality and checks the result against MaxBytes. EncodeAsync does one resize-and-encode
 * pass and returns the bytes. Any failure, or output that is still too large, yields null.
 */
namespace TelsaLor.App.Services;

using System.Runtime.InteropServices.WindowsRuntime;
using TelsaLor.Core.Operator;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;

/// 파일 피커 원본 → 첨부 바이트. 가드(가로 1600, 전체 2MB)를 전송 전에 맞춘다.
public static class ImagePreparer
{
    public static async Task<Prepared?> PrepareAsync(IRandomAccessStream source, string displayName)
    {
        try
        {
            var decoder = await BitmapDecoder.CreateAsync(source);
            var ow = decoder.OrientedPixelWidth;
            var oh = decoder.OrientedPixelHeight;
            // Scale is capped at 1 so small images keep their size; with a limit of 1600, a
            // 4000×3000 photo gets 0.4 and becomes 1600×1200.
            var scale = Math.Min(1.0, (double)ImageAttachment.MaxPixel / Math.Max(ow, oh));
            var tw = (uint)Math.Max(1, Math.Round(ow * scale));
            var th = (uint)Math.Max(1, Math.Round(oh * scale));

            var jpg = await EncodeAsync(decoder, tw, th, ImageAttachment.Quality);
            // Only one retry, at the lower quality and the same dimensions.
            if (jpg.Length > ImageAttachment.MaxBytes)
                jpg = await EncodeAsync(decoder, tw, th, ImageAttachment.FallbackQuality);
            return jpg.Length <= ImageAttachment.MaxBytes ? new Prepared(jpg, (int)tw, (int)th, displayName) : null;
        }
        catch (Exception e)
        {
            CrashLog.Write("image/prepare", e);
            return null;
        }
    }

    private static async Task<byte[]> EncodeAsync(BitmapDecoder decoder, uint tw, uint th, double quality)
    {
        // When EXIF orientation swaps the axes, the scaled size is given in stored orientation, so
        // the oriented pixels come out tw wide and th high to match SetPixelData.
        var rotated = decoder.OrientedPixelWidth != decoder.PixelWidth;
        var transform = new BitmapTransform { ScaledWidth = rotated ? th : tw, ScaledHeight = rotated ? tw : th, InterpolationMode = BitmapInterpolationMode.Fant };
        var pixels = await decoder.GetPixelDataAsync(
            BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, transform,
            ExifOrientationMode.RespectExifOrientation, ColorManagementMode.ColorManageToSRgb);

        using var output = new InMemoryRandomAccessStream();
        var props = new BitmapPropertySet { { "ImageQuality", new BitmapTypedValue((float)quality, Windows.Foundation.PropertyType.Single) } };
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.JpegEncoderId, output, props);
        encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore, tw, th, 96, 96, pixels.DetachPixelData());
        await encoder.FlushAsync();

        var bytes = new byte[output.Size];
        output.Seek(0);
        // Seeking to 0 is needed because writing leaves the position at the end.
        await output.ReadAsync(bytes.AsBuffer(), (uint)output.Size, InputStreamOptions.None);
        return bytes;
    }
}
