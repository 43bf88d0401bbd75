/*
 * One-way value converters for XAML bindings that turn a bool or a string into visibility,
 * opacity, padding or a brush. Bool converters test `value is true`, so null or a non-bool input
 * takes the false branch. String converters use `value as string`, so null, "" or a non-string all
 * count as empty. Named brushes are looked up in ThemeRes.Current each time a value is converted.
 */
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
    /// <summary>
    /// Only a boxed true gives Visible; false, null or any other type gives Collapsed.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        value is true ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Each converter here is one-way: a TwoWay binding that writes back throws
    /// NotSupportedException.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>Success / warning tint for the good-or-bad state of a subscription.</summary>
public sealed class GoodBadBackgroundConverter : IValueConverter
{
    /// <summary>
    /// The resource is cast to Brush, so a key that resolves to anything else throws
    /// InvalidCastException.
    /// </summary>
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

/// <summary>지난 D-day 행은 흐리게.</summary>
public sealed class PastOpacityConverter : IValueConverter
{
    /// <summary>
    /// Past rows draw at 55 percent opacity; everything else stays fully opaque.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        value is true ? 0.55 : 1.0;

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>지난 D-day 행의 글자색.</summary>
public sealed class PastToneConverter : IValueConverter
{
    /// <summary>
    /// Past rows use the secondary text brush and other rows the primary one.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        (Brush)ThemeRes.Current[value is true ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"];

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>오늘인 D-day의 일수 칸 배경.</summary>
public sealed class TodayToneConverter : IValueConverter
{
    /// <summary>
    /// The false branch builds a new transparent brush instead of using a theme resource, so it
    /// looks the same in every theme.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        value is true ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"] : new SolidColorBrush(Microsoft.UI.Colors.Transparent);

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>오늘인 D-day의 일수 칸 안쪽 여백.</summary>
public sealed class TodayInsetConverter : IValueConverter
{
    /// <summary>
    /// Gives today's day cell 8 units of padding on the left and right and 2 on the top and bottom
    /// around the accent background; other cells get none.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        value is true ? new Thickness(8, 2, 8, 2) : new Thickness(0);

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>오늘인 D-day의 일수 글자색(강조 배경 위).</summary>
public sealed class DDayDayForegroundConverter : IValueConverter
{
    /// <summary>
    /// Today's number uses the text-on-accent brush so it stays readable on the accent fill from
    /// TodayToneConverter.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        (Brush)ThemeRes.Current[value is true ? "TextOnAccentFillColorPrimaryBrush" : "TextFillColorPrimaryBrush"];

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>빈 글자면 투명, 아니면 옅은 배지 배경.</summary>
public sealed class EmptyBrushConverter : IValueConverter
{
    /// <summary>
    /// A non-string value such as a number also counts as empty, so its badge background stays
    /// transparent.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        string.IsNullOrEmpty(value as string)
            ? new SolidColorBrush(Microsoft.UI.Colors.Transparent)
            : (Brush)ThemeRes.Current["SubtleFillColorSecondaryBrush"];

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}

/// <summary>글자가 있으면 보이기.</summary>
public sealed class TextVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Uses the same emptiness test as EmptyBrushConverter, so a badge and its text are shown or
    /// hidden together.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, string language) =>
        string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;

    public object ConvertBack(object value, Type targetType, object? parameter, string language) =>
        throw new NotSupportedException();
}
