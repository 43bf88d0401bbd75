/*
 * Builds an icon-and-text row: Icon parses a path string into a 20×20 PathIcon and scales it with
 * a Viewbox, and Create places that icon 6 pixels left of a vertically centered TextBlock.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Icons;

/// <summary>
/// 글리프를 글자 왼쪽에 둔 한 줄.
/// </summary>
public static class IconLabel
{
    public static Viewbox Icon(string path, double size = 14,
        Brush? foreground = null)
    {
        var icon = new PathIcon
        {
            // 20px 기준으로 그린 경로를 받아 Viewbox로 크기를 맞춘다.
            Width = 20,
            Height = 20,
            Data = (Geometry)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(
                typeof(Geometry), path),
        };
        // A null brush leaves Foreground unset, so the icon keeps its default color.
        if (foreground != null)
        {
            icon.Foreground = foreground;
        }
        // The Viewbox scales the fixed 20px icon to size; the default 14 gives a 0.7 scale.
        return new Viewbox
        {
            Width = size, Height = size,
            VerticalAlignment = VerticalAlignment.Center,
            Child = icon,
        };
    }

    public static StackPanel Create(string path, string text, double size = 14,
        double? fontSize = null)
    {
        var label = new TextBlock
        {
            Text = text,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // A null fontSize keeps the TextBlock's default size.
        if (fontSize is { } fs)
        {
            label.FontSize = fs;
        }
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
        };
        // No foreground is passed, and the icon is added first so it sits left of the text.
        panel.Children.Add(Icon(path, size));
        panel.Children.Add(label);
        return panel;
    }
}
