namespace TelsaLor.App.Services;

using TelsaLor.Core.Appearance;

using Microsoft.UI.Xaml.Media;

/// <summary>아바타 타일 배경: 파스텔 단색 또는 아이콘 그림. 타일마다 새 브러시를 만든다.</summary>
public static class AvatarBrushes
{
    /// <summary>"#RRGGBB" 단색.</summary>
    public static Brush Pastel(string? hex)
    {
        _ = Rgb.TryParse(hex ?? "", out var rgb);
        return new SolidColorBrush(Windows.UI.Color.FromArgb(255, rgb.R, rgb.G, rgb.B));
    }

    /// <summary>그림이 타일을 꽉 채우도록(잘려도 비율 유지).</summary>
    public static Brush Image(ImageSource source) => new ImageBrush { ImageSource = source, Stretch = Stretch.UniformToFill };
}
