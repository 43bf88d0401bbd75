/*
 * Maps a plan label and theme to badge fill and text brushes, drawing both from one per-label
 * colour pair with a shared fallback pair for any other label.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace TelsaLor.App.Services;

public static class PlanBadgePalette
{
    public static Brush Background(string label, ElementTheme theme) =>
        new SolidColorBrush(Pair(label, theme).Fill);

    public static Brush Foreground(string label, ElementTheme theme) =>
        new SolidColorBrush(Pair(label, theme).Text);

    /// <summary>
    /// "Expired" has no case of its own in Pair, so it gets the fallback colours.
    /// </summary>
    public static bool IsExpired(string label) => label == "Expired";

    static (Color Fill, Color Text) Pair(string label, ElementTheme theme)
    {
        bool isDark = theme == ElementTheme.Dark;
        // Only the dark fallback fill is translucent; every other colour is opaque through Hex.
        return label switch
        {
            "Standard" => isDark ? (Hex(0x2E2618U), Hex(0xD8B77EU)) : (Hex(0xF3EADAU), Hex(0x7C5A24U)),
            "Professional" => isDark ? (Hex(0x3A2419U), Hex(0xFF9271U)) : (Hex(0xFFE8DFU), Hex(0xB4451DU)),
            "Max" => isDark ? (Hex(0x2C1B2FU), Hex(0xD9A6E0U)) : (Hex(0xEFE3F2U), Hex(0x6B2E70U)),
            _ => isDark ? (Color.FromArgb(0x17, 0xFF, 0xFF, 0xFF), Hex(0xB4BAC1U)) : (Hex(0xF1F1F2U), Hex(0x666670U)),
        };
    }

    /// <summary>
    /// Splits 0xRRGGBB into bytes with alpha 0xFF, so 0x123456 gives R 0x12, G 0x34, B 0x56 and any
    /// bits above 24 are dropped.
    /// </summary>
    static Color Hex(uint v) =>
        Color.FromArgb(0xFF, (byte)(v >> 16 & 0xFF), (byte)(v >> 8 & 0xFF), (byte)(v & 0xFF));
}
