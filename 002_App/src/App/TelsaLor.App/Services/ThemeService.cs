/*
 * Stores the user's theme choice as a string in LocalSettings and applies it as RequestedTheme on
 * a window's root element. A missing or unrecognised stored value reads as System, which maps to
 * ElementTheme.Default.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Services;

public static class ThemeService
{
    const string Key = "themeMode";

    public static ThemeMode Current
    {
        get => LocalSettings.GetString(Key) switch
        {
            "light" => ThemeMode.Light,
            "dark" => ThemeMode.Dark,
            _ => ThemeMode.System,
        };
        set => LocalSettings.Set(Key, value switch
        {
            ThemeMode.Light => "light",
            ThemeMode.Dark => "dark",
            _ => "system",
        });
    }

    /// <summary>
    /// Content that is not a FrameworkElement becomes null, which Apply ignores.
    /// </summary>
    public static void Apply(Window window) => Apply(window.Content as FrameworkElement);

    /// <summary>
    /// 반대 테마로 한 번 바꿨다가 설정값으로 되돌려 트리에 다시 전파시킨다.
    /// </summary>
    public static void Refresh(Window window)
    {
        if (window.Content is not FrameworkElement root) return;
        // Using the opposite of ActualTheme makes the first assignment a real change, so the
        // second one triggers a change even when the saved theme matches what is displayed.
        var opposite = root.ActualTheme == ElementTheme.Dark ? ElementTheme.Light : ElementTheme.Dark;
        root.RequestedTheme = opposite;
        root.RequestedTheme = Requested;
    }

    static void Apply(FrameworkElement? root)
    {
        if (root is not null) root.RequestedTheme = Requested;
    }

    static ElementTheme Requested => Current switch
    {
        ThemeMode.Light => ElementTheme.Light,
        ThemeMode.Dark => ElementTheme.Dark,
        _ => ElementTheme.Default,
    };
}
