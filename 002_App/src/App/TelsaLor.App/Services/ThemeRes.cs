/*
 * Resolves a resource key against the light or dark theme the app has chosen, which can differ
 * from the system theme. Get hands the key to the normal lookup in System mode, in high contrast,
 * or for the accent text brush key. Otherwise Find searches the matching theme dictionaries, then
 * the merged dictionaries, and returns null on a miss so Get can fall back. The Lookup indexer
 * routes through Get, so Current can be indexed by key.
 */
using Microsoft.UI.Xaml;

namespace TelsaLor.App.Services;

public static class ThemeRes
{
    /// <summary>런타임 테마를 따르는 색을 읽는다.</summary>
    public sealed class Lookup
    {
        public object this[string key] => Get(key);
    }

    public static readonly Lookup Current = new();

    public static object Get(string key)
    {
        var res = Application.Current.Resources;
        if (key == "TextOnAccentFillColorPrimaryBrush" || ThemeService.Current == ThemeMode.System || IsHighContrast)
            return res[key];
        bool dark = ThemeService.Current == ThemeMode.Dark;
        // If no themed dictionary holds the key, the ordinary resource lookup is used instead.
        return Find(res, dark, key) ?? res[key];
    }

    /// <summary>
    /// Dark mode tries "Dark" and then "Default", so a "Default" theme dictionary serves dark;
    /// light mode tries only "Light".
    /// </summary>
    static readonly string[] DarkKeys = ["Dark", "Default"];
    static readonly string[] LightKeys = ["Light"];

    /// <summary>
    /// A new AccessibilitySettings is created on each read.
    /// </summary>
    static bool IsHighContrast => new Windows.UI.ViewManagement.AccessibilitySettings().HighContrast;

    /// <summary>
    /// 지정한 테마의 딕셔너리를 직접 찾아 같은 키를 조회한다.
    /// 병합된 딕셔너리는 뒤에서부터 확인한다.
    /// </summary>
    internal static object? FindThemed(string key, bool dark)
        => Find(Application.Current.Resources, dark, key);

    static object? Find(ResourceDictionary dict, bool dark, string key)
    {
        foreach (var themed in (dark ? DarkKeys : LightKeys))
        {
            // Within a theme dictionary, the key is checked directly and then in that dictionary's
            // own merged dictionaries, one level deep.
            if (dict.ThemeDictionaries.TryGetValue(themed, out var inner)
                && inner is ResourceDictionary theme
                && (theme.TryGetValue(key, out var value) || TryMerged(theme, key, out value)))
                return value;
        }
        for (int i = dict.MergedDictionaries.Count - 1; i >= 0; i--)
        {
            // Recursion repeats the themed search inside each merged dictionary.
            var found = Find(dict.MergedDictionaries[i], dark, key);
            if (found is not null) return found;
        }
        return null;
    }

    static bool TryMerged(ResourceDictionary dict, string key, out object value)
    {
        for (int i = dict.MergedDictionaries.Count - 1; i >= 0; i--)
            if (dict.MergedDictionaries[i].TryGetValue(key, out value!))
                return true;
        value = null!;
        return false;
    }
}
