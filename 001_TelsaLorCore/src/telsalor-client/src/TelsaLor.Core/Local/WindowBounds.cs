/*
 * Stores, checks and restores a window's position and size against a screen work area. Serialize
 * and Parse round-trip an invariant-culture "X,Y,Width,Height" text. Parse returns null for
 * malformed or too-small input, and Restore treats null as no saved placement and answers with a
 * centered default.
 */
using System;
using System.Globalization;

namespace TelsaLor.Core.Local;

public readonly record struct WindowBounds(int X, int Y, int Width, int Height)
{
    public int Right => X + Width;
    public int Bottom => Y + Height;
}

public static class WindowPlacement
{
    public const int MinWidth = 600;
    public const int MinHeight = 400;
    public const int MinVisible = 120;

    public static readonly WindowBounds Default = new(0, 0, 1024, 768);

    public static string Serialize(WindowBounds b) =>
        string.Create(CultureInfo.InvariantCulture, $"{b.X},{b.Y},{b.Width},{b.Height}");

    public static WindowBounds? Parse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Exactly four comma-separated integers are accepted, with surrounding spaces trimmed.
        var parts = text.Split(',');
        if (parts.Length != 4)
        {
            return null;
        }

        var values = new int[4];
        for (var i = 0; i < 4; i++)
        {
            if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
            {
                return null;
            }
        }

        var bounds = new WindowBounds(values[0], values[1], values[2], values[3]);
        if (bounds.Width < MinWidth || bounds.Height < MinHeight)
        {
            return null;
        }

        return bounds;
    }

    public static WindowBounds Restore(WindowBounds? saved, WindowBounds workArea)
    {
        if (saved is not { } value)
        {
            return Centered(Default, workArea);
        }

        // The size is shrunk to fit the work area first, so the shifts below can always bring the
        // whole window inside it.
        var width = Math.Min(value.Width, workArea.Width);
        var height = Math.Min(value.Height, workArea.Height);

        var x = value.X;
        var y = value.Y;

        // Example: with work area 0,0,1920,1080 and saved bounds 1800,100,1024,768, x becomes 1920
        // - 1024 = 896.
        if (x + width > workArea.Right) x = workArea.Right - width;
        if (y + height > workArea.Bottom) y = workArea.Bottom - height;
        if (x < workArea.X) x = workArea.X;
        if (y < workArea.Y) y = workArea.Y;

        return new WindowBounds(x, y, width, height);
    }

    public static bool Overlaps(WindowBounds b, WindowBounds workArea)
    {
        // These are the width and height of the intersection; each must reach MinVisible pixels,
        // so a 100-pixel sliver fails.
        var horizontal = Math.Min(b.Right, workArea.Right) - Math.Max(b.X, workArea.X);
        var vertical = Math.Min(b.Bottom, workArea.Bottom) - Math.Max(b.Y, workArea.Y);
        return horizontal >= MinVisible && vertical >= MinVisible;
    }

    private static WindowBounds Centered(WindowBounds size, WindowBounds workArea)
    {
        var width = Math.Min(size.Width, workArea.Width);
        var height = Math.Min(size.Height, workArea.Height);
        // Example: 1024x768 in a 1920x1080 area at the origin lands at 448,156.
        return new WindowBounds(
            workArea.X + (workArea.Width - width) / 2,
            workArea.Y + (workArea.Height - height) / 2,
            width,
            height);
    }
}
