/*
 * Builds the placeholder shown where an image failed to load. It is a small rounded card that
 * holds an icon and the failure message from ImageFetch.Text for the given kind. It also holds a
 * retry link, but only for transient failures that come with a retry callback. Colours come from
 * the current theme's resource brushes. Automation ids let UI automation find the text and the
 * button.
 */
using Windows.Storage.Streams;

using TelsaLor.App.Services;
using TelsaLor.Core.Local;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Controls;

/// <summary>이미지를 불러오지 못했을 때 이미지 자리에 두는 안내 밴드. 닿지 못한 경우에만 다시 시도 링크를 단다.</summary>
public static class ImageBands
{
    /// <summary>
    /// Returns a new element on each call. The caller places it and supplies the retry action,
    /// which runs on every click of the link.
    /// </summary>
    public static FrameworkElement Build(ImageFetchFailure kind, Action? retry)
    {
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 9,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // The icon geometry is parsed from path markup each time the band is built. The Viewbox
        // scales it into a 16×16 box.
        row.Children.Add(new Viewbox
        {
            Width = 16, Height = 16, VerticalAlignment = VerticalAlignment.Center,
            Child = new PathIcon
            {
                Data = (Geometry)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Geometry), "M14.375 6.8776C14.375 7.5694 13.8142 8.1302 13.1224 8.1302C12.4306 8.1302 11.8698 7.5694 11.8698 6.8776C11.8698 6.1858 12.4306 5.625 13.1224 5.625C13.8142 5.625 14.375 6.1858 14.375 6.8776ZM2.5 5.625C2.5 3.8991 3.8991 2.5 5.625 2.5H14.375C16.1009 2.5 17.5 3.8991 17.5 5.625V14.375C17.5 16.1009 16.1009 17.5 14.375 17.5H5.625C3.8991 17.5 2.5 16.1009 2.5 14.375V5.625ZM5.625 3.75C4.5895 3.75 3.75 4.5895 3.75 5.625V14.375C3.75 14.6645 3.8156 14.9386 3.9327 15.1834L8.4975 10.6187C9.3273 9.7889 10.6728 9.7889 11.5027 10.6187L16.0673 15.1834C16.1844 14.9386 16.25 14.6645 16.25 14.375V5.625C16.25 4.5895 15.4105 3.75 14.375 3.75H5.625ZM15.1834 16.0673L10.6188 11.5026C10.2771 11.1609 9.723 11.1609 9.3813 11.5026L4.8167 16.0673C5.0614 16.1844 5.3355 16.25 5.625 16.25H14.375C14.6645 16.25 14.9386 16.1844 15.1834 16.0673Z")!,
                Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
            },
        });
        var text = new TextBlock
        {
            Text = ImageFetch.Text(kind), FontSize = 12.5, VerticalAlignment = VerticalAlignment.Center,
            Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
        };
        AutomationProperties.SetAutomationId(text, "ImageBandText");
        row.Children.Add(text);
        // Other failure kinds get no link. A null retry also suppresses it, so the band is then
        // only informative.
        if (kind == ImageFetchFailure.Transient && retry != null)
        {
            var button = new HyperlinkButton { Content = "다시 시도", FontSize = 12, Padding = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            AutomationProperties.SetAutomationId(button, "ImageRetryButton");
            button.Click += (_, _) => retry();
            row.Children.Add(button);
        }
        // The fixed 40-pixel height and left alignment keep the band compact instead of stretching
        // across the space meant for the image.
        return new Border
        {
            Height = 40, Padding = new Thickness(12, 0, 12, 0), CornerRadius = new CornerRadius(8), BorderThickness = new Thickness(1),
            Background = (Brush)ThemeRes.Current["CardBackgroundFillColorSecondaryBrush"],
            BorderBrush = (Brush)ThemeRes.Current["CardStrokeColorDefaultBrush"],
            HorizontalAlignment = HorizontalAlignment.Left, Child = row,
        };
    }
}
