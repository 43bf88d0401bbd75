using System;

namespace TelsaLor.Core.Tray;

/// <summary>A point in the desktop's logical (DIP) coordinate space.</summary>
public readonly record struct TrayPoint(int X, int Y);

/// <summary>A rectangle in the same space: the monitor's work area.</summary>
public readonly record struct TrayRect(int X, int Y, int Width, int Height)
{
    /// <summary>
    /// One past the last column, and Bottom one past the last row, so subtracting the window length
    /// gives its last valid origin.
    /// </summary>
    public int Right => X + Width;
    public int Bottom => Y + Height;
}

/// <summary>The flyout window's size in DIPs.</summary>
public readonly record struct TraySize(int Width, int Height);

/// <summary>
/// Where to put the flyout so it opens next to the tray icon while staying
/// fully on the screen. Pure arithmetic: the caller supplies the work area and the
/// cursor position, and the work area already excludes the taskbar.
///
/// Both coordinates are computed independently and pinned into the margins-shrunk
/// work area. When the work area is smaller than the window plus both margins (a
/// phone-sized monitor, a 4-inch tablet), the lower bound passes the upper one and
/// we fall back to the work area's own origin. That fallback is load-bearing: a
/// bare <see cref="Math.Clamp(int,int,int)"/> throws there and the flyout stops
/// opening at all.
/// </summary>
public static class TrayFlyoutPlacement
{
    /// <summary>The gap, in DIPs, kept between the flyout's edges and the work area's.</summary>
    public const int DefaultMargin = 12;

    public static TrayPoint For(
        TrayRect workArea,
        TrayPoint cursor,
        TraySize window,
        int margin = DefaultMargin)
    {
        // Centres the flyout on the cursor before fitting; integer division rounds half of an odd
        // width down.
        var x = Fit(cursor.X - window.Width / 2, workArea.X, workArea.Right, window.Width, margin);

        // With the cursor in the upper half of the work area the flyout hangs from
        // its top edge; otherwise it sits on its bottom edge.
        var preferredY = cursor.Y < workArea.Y + workArea.Height / 2
            ? workArea.Y + margin
            : workArea.Bottom - window.Height - margin;
        var y = Fit(preferredY, workArea.Y, workArea.Bottom, window.Height, margin);

        return new TrayPoint(x, y);
    }

    private static int Fit(int value, int start, int end, int length, int margin)
    {
        var low = start + margin;
        // Example: a 1920-wide area at X 0 with a 360-wide window and margin 12 gives low 12 and
        // high 1548, so a cursor at 1900 (preferred 1720) lands at 1548, ending 12 short of the
        // edge.
        var high = end - length - margin;

        // Window wider/taller than what the margins leave: pin it to the leading edge.
        if (high < low) return start;
        return Math.Clamp(value, low, high);
    }
}
