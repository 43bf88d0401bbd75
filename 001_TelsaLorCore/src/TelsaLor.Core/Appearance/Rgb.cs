/*
 * Parses "#RRGGBB" strings into colours, blends them and measures contrast through relative
 * luminance. AccentPalette turns a stored string into an accent choice: a matching preset key
 * wins, then a valid hex colour becomes a custom choice, and anything else falls back to the
 * system choice. OnAccent picks white or dark ink text for a fill.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelsaLor.Core.Appearance
{
    public readonly record struct Rgb(byte R, byte G, byte B)
    {
        public string Hex => $"#{R:X2}{G:X2}{B:X2}";

        public static bool TryParse(string s, out Rgb rgb)
        {
            rgb = default;
            // Only '#' followed by six characters gets past this check, so a short form like
            // "#FFF" is rejected.
            if (s == null || s.Length != 7 || s[0] != '#') return false;
            if (!uint.TryParse(s.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value)) return false;
            // Shifts and byte casts split the 24-bit value, e.g. "#FF8059" gives 0xFF8059, so
            // R=0xFF, G=0x80, B=0x59.
            rgb = new Rgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }

        public Rgb Mix(Rgb other, double t)
            => new(Lerp(R, other.R, t), Lerp(G, other.G, t), Lerp(B, other.B, t));

        /// <summary>
        /// The weights sum to 1, so the result runs from 0 for black to 1 for white.
        /// </summary>
        public double RelativeLuminance => 0.2126 * Lin(R) + 0.7152 * Lin(G) + 0.0722 * Lin(B);

        public static double Contrast(Rgb a, Rgb b)
        {
            var la = a.RelativeLuminance;
            var lb = b.RelativeLuminance;
            // The ratio runs from 1 to 21; white against black gives 1.05 / 0.05 = 21.
            return (Math.Max(la, lb) + 0.05) / (Math.Min(la, lb) + 0.05);
        }

        public static readonly Rgb White = new(0xFF, 0xFF, 0xFF);
        public static readonly Rgb Ink = new(0x1A, 0x0F, 0x0A);

        /// <summary>
        /// At t=0.25, 128 toward 255 gives 128 + 127 * 0.25 = 159.75, which rounds to 160.
        /// </summary>
        private static byte Lerp(byte a, byte b, double t) => (byte)Math.Round(a + (b - a) * t);

        private static double Lin(byte c)
        {
            var v = c / 255.0;
            return v <= 0.03928 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
        }
    }

    public sealed record AccentPreset(string Key, string Name, Rgb Light, Rgb Dark);

    public sealed record AccentChoice(AccentKind Kind, string Stored, string Name, Rgb Light, Rgb Dark);

    public static class AccentPalette
    {
        public const string SystemKey = "system";

        public static readonly IReadOnlyList<AccentPreset> Presets =
        [
            P("coral",    "코랄",       "#FF8059", "#FF8059"),
            P("red",      "레드",       "#DC3545", "#F2636F"),
            P("orange",   "오렌지",     "#E8780C", "#F59A3C"),
            P("green",    "그린",       "#1F9D55", "#3CC27A"),
            P("teal",     "틸",         "#0F8C8C", "#2EC4C4"),
            P("blue",     "블루",       "#2563EB", "#5B8DF6"),
            P("indigo",   "인디고",     "#4F46E5", "#8077F2"),
            P("purple",   "퍼플",       "#8B3FD9", "#B07CEB"),
            P("pink",     "핑크",       "#D63A77", "#EE6FA0"),
            P("graphite", "그래파이트", "#5F6B7A", "#9AA5B1"),
        ];

        /// <summary>
        /// Light and Dark stay default (black) here, so callers must tell the system choice apart
        /// by Kind.
        /// </summary>
        public static AccentChoice System { get; } = new(
            AccentKind.System, SystemKey, "시스템 강조색", default, default);

        /// <summary>
        /// Keys are compared exactly and case-sensitively; null or unmatched non-hex input yields
        /// System.
        /// </summary>
        public static AccentChoice Parse(string stored)
        {
            foreach (var preset in Presets)
                if (preset.Key == stored) return new AccentChoice(
                    AccentKind.Preset, preset.Key, preset.Name, preset.Light, preset.Dark);

            return Rgb.TryParse(stored, out var rgb) ? Custom(rgb) : System;
        }

        /// <summary>
        /// Stored holds the hex, so Parse turns it back into the same custom choice; the dark
        /// variant is the colour mixed 25% toward white.
        /// </summary>
        public static AccentChoice Custom(Rgb rgb)
            => new(AccentKind.Custom, rgb.Hex, $"사용자 지정 ({rgb.Hex})", rgb, rgb.Mix(Rgb.White, 0.25));

        /// <summary>
        /// On equal contrast, white wins.
        /// </summary>
        public static Rgb OnAccent(Rgb fill)
            => Rgb.Contrast(fill, Rgb.White) >= Rgb.Contrast(fill, Rgb.Ink)
                ? Rgb.White : Rgb.Ink;

        private static AccentPreset P(string key, string name, string light, string dark)
        {
            Rgb.TryParse(light, out var l);
            Rgb.TryParse(dark, out var d);
            return new AccentPreset(key, name, l, d);
        }
    }
}
