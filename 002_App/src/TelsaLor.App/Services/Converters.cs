namespace TelsaLor.App.Services;

using System;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

using Windows.Storage;

/// <summary>Visibility from bool.</summary>
public sealed class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        value is true ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>Success / warning tint for the good-or-bad state of a subscription.</summary>
public sealed class GoodBadBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        (Brush)ThemeRes.Current[value is true ? "SuccessTintBrush" : "WarningTintBrush"];

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>Success / warning text colour for the good-or-bad state of a subscription.</summary>
public sealed class GoodBadForegroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        (Brush)ThemeRes.Current[value is true ? "SuccessTextBrush" : "WarningTextBrush"];

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}
