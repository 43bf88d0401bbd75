using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using TelsaLor.Core.Appearance;

namespace TelsaLor.App.Services;

/// <summary>
/// 강조색 선택(시스템 / 프리셋 / 사용자 지정)을 저장하고 앱 리소스에 적용한다.
/// 채움·글자 강조색은 라이트/다크 테마 사전에 각각 쓰고, 강조색 위 글자색은 실제 테마 기준으로 최상위에 쓴다
/// (브러시 하나의 색만 바꿔서, 이미 그려진 글자도 따라온다). 시스템 강조색이면 써 둔 값을 지워 Windows 강조색으로 돌아간다.
/// </summary>
public static class AccentService
{
    const string Key = "accent";
    const string OnAccentKey = "TextOnAccentFillColorPrimaryBrush";

    static readonly string[] ColorKeys =
    [
        "SystemAccentColor",
        "SystemAccentColorLight1", "SystemAccentColorLight2", "SystemAccentColorLight3",
        "SystemAccentColorDark1", "SystemAccentColorDark2", "SystemAccentColorDark3",
    ];

    static readonly string[] BrushKeys =
    [
        "AccentFillColorDefaultBrush", "AccentFillColorSecondaryBrush", "AccentFillColorTertiaryBrush",
        "AccentTextFillColorPrimaryBrush", "AccentTextFillColorSecondaryBrush", "AccentTextFillColorTertiaryBrush",
    ];

    static readonly Rgb Black = new(0, 0, 0);

    static readonly SolidColorBrush OnAccent = new();

    // 마지막으로 알려진 창의 실제 테마.
    static ElementTheme _theme = ElementTheme.Light;
    static bool _applied;

    public static AccentChoice Current
    {
        get => AccentPalette.Parse(LocalSettings.GetString(Key) ?? AccentPalette.SystemKey);
        set => LocalSettings.Set(Key, value.Stored);
    }

    /// <summary>현재 선택을 앱 리소스에 쓴다. 화면에 퍼지게 하려면 호출한 쪽이 테마를 한 번 다시 적용한다.</summary>
    public static void ApplyResources()
    {
        var res = Application.Current.Resources;
        var choice = Current;
        foreach (var (name, rgb) in new[] { ("Light", choice.Light), ("Dark", choice.Dark) })
        {
            if (!res.ThemeDictionaries.TryGetValue(name, out var d) || d is not ResourceDictionary dict) continue;
            if (choice.Kind == AccentKind.System)
            {
                foreach (var k in ColorKeys.Concat(BrushKeys)) dict.Remove(k);
                continue;
            }
            Write(dict, rgb);
        }

        if (choice.Kind == AccentKind.System)
        {
            res.Remove(OnAccentKey);
            return;
        }
        var fill = _theme == ElementTheme.Dark ? choice.Dark : choice.Light;
        OnAccent.Color = ToColor(AccentPalette.OnAccent(fill));
        res[OnAccentKey] = OnAccent;
    }

    /// <summary>창의 실제 테마가 바뀌었을 때: 그 테마의 색으로 다시 쓴다.</summary>
    public static void Reapply(ElementTheme theme)
    {
        _theme = theme == ElementTheme.Dark ? ElementTheme.Dark : ElementTheme.Light;
        ApplyResources();
        // 처음 쓸 때는 창이 이미 Windows 강조색으로 만들어져 있다 — 창이 다 뜬 뒤 테마를 한 번 다시 적용한다.
        if (!_applied && Current.Kind != AccentKind.System)
            _ = Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread()?.TryEnqueue(() =>
            {
                if (App.Window is { } window) ThemeService.Refresh(window);
            });
        _applied = true;
    }

    /// <summary>프리셋이 주어진 테마에서 칠하는 색.</summary>
    public static Windows.UI.Color Fill(AccentPreset p, ElementTheme theme)
        => ToColor(theme == ElementTheme.Dark ? p.Dark : p.Light);

    public static Windows.UI.Color ToColor(Rgb rgb) => Windows.UI.Color.FromArgb(255, rgb.R, rgb.G, rgb.B);

    static void Write(ResourceDictionary dict, Rgb fill)
    {
        dict["SystemAccentColor"] = ToColor(fill);
        for (int i = 1; i <= 3; i++)
        {
            dict["SystemAccentColorLight" + i] = ToColor(fill.Mix(Rgb.White, 0.2 * i));
            dict["SystemAccentColorDark" + i] = ToColor(fill.Mix(Black, 0.2 * i));
        }
        dict["AccentFillColorDefaultBrush"] = Brush(fill, 1);
        dict["AccentFillColorSecondaryBrush"] = Brush(fill, 0.9);
        dict["AccentFillColorTertiaryBrush"] = Brush(fill, 0.8);
        dict["AccentTextFillColorPrimaryBrush"] = Brush(fill, 1);
        dict["AccentTextFillColorSecondaryBrush"] = Brush(fill, 1);
        dict["AccentTextFillColorTertiaryBrush"] = Brush(fill, 0.8);
    }

    static SolidColorBrush Brush(Rgb rgb, double opacity) => new(ToColor(rgb)) { Opacity = opacity };
}
