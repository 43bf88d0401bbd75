/*
 * Fills a compact invitation card from one channel. Bind sets the name, code and avatar, then
 * builds the subscribe URL from the code and encodes it as a QR. Render turns that QR into a
 * bitmap with one pixel per module.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;

using System.Runtime.InteropServices.WindowsRuntime;

namespace TelsaLor.App.Controls;

/// <summary>
/// 초대하기 전용 축약 카드 — 이름·코드와 초대 QR만 보인다.
/// </summary>
public sealed partial class InvitationCard
{
    public InvitationCard()
    {
        InitializeComponent();
    }

    public void Bind(ConsoleAppDetail channel)
    {
        NameText.Text = channel.Name;
        // A null subscribe code shows as empty text and still yields a QR, encoded from an empty
        // code.
        CodeText.Text = channel.SubscribeCode ?? "";
        AvatarInitial.Text = Avatar.InitialOf(channel.Name);
        var image = AvatarImages.TryGet(channel.Id);
        // A stored image wins; otherwise a pastel is picked from the channel id, and the initial
        // shows only then.
        AvatarBorder.Background = image != null
            ? AvatarBrushes.Image(image)
            : AvatarBrushes.Pastel(Avatar.ColorFor(channel.Id));
        AvatarInitial.Visibility = image == null ? Visibility.Visible : Visibility.Collapsed;

        QrImage.Source = Render(QrCode.Encode(MyChannelLogic.SubscribeUrl(channel.SubscribeCode ?? "")));
    }

    private static WriteableBitmap Render(QrMatrix qr)
    {
        var bitmap = new WriteableBitmap(qr.Size, qr.Size);
        // Four bytes per pixel, so a 21-module code needs 21*21*4 = 1764 bytes.
        var pixels = new byte[qr.Size * qr.Size * 4];
        for (var y = 0; y < qr.Size; y++)
            for (var x = 0; x < qr.Size; x++)
            {
                var i = (y * qr.Size + x) * 4;
                // Dark modules get 11 and light ones 255 in all three colour bytes, giving
                // near-black on white.
                var dark = (byte)(qr[x, y] ? 11 : 255);
                pixels[i] = dark;
                pixels[i + 1] = dark;
                pixels[i + 2] = dark;
                pixels[i + 3] = 255;
            }
        using var stream = bitmap.PixelBuffer.AsStream();
        stream.Write(pixels, 0, pixels.Length);
        // Invalidate makes the written pixels show.
        bitmap.Invalidate();
        return bitmap;
    }
}
