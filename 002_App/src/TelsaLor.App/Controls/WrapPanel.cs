/*
 * Lays children out left to right, starting a new line when the next child would pass the
 * available width, with each line as tall as its tallest child. Both measure and arrange split the
 * children into lines through Lines, which reads each child's DesiredSize, so children must be
 * measured first.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Controls;

/// <summary>
/// 넘치는 자식을 다음 줄로 보내는 패널 (WinUI3엔 WrapPanel이 없다).
/// </summary>
public sealed class WrapPanel : Panel
{
    public double HorizontalSpacing { get; set; } = 5;
    public double VerticalSpacing { get; set; } = 5;

    protected override Windows.Foundation.Size MeasureOverride(Windows.Foundation.Size availableSize)
    {
        // Unbounded height lets each child report its natural height for sizing its line.
        foreach (var child in Children)
            child.Measure(new Windows.Foundation.Size(availableSize.Width, double.PositiveInfinity));

        var lines = Lines(availableSize.Width);
        double width = 0, height = 0;
        foreach (var (_, _, lineWidth, lineHeight) in lines)
        {
            width = Math.Max(width, lineWidth);
            height += lineHeight;
        }
        // Spacing goes only between lines, none after the last.
        height += VerticalSpacing * Math.Max(0, lines.Count - 1);

        return new Windows.Foundation.Size(
            double.IsInfinity(availableSize.Width) ? width : Math.Min(width, availableSize.Width), height);
    }

    protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
    {
        double y = 0;
        foreach (var (start, count, _, lineHeight) in Lines(finalSize.Width))
        {
            double x = 0;
            for (int i = start; i < start + count; i++)
            {
                var size = Children[i].DesiredSize;
                Children[i].Arrange(new Windows.Foundation.Rect(
                    x, y + (lineHeight - size.Height) / 2, size.Width, size.Height));
                if (size.Width > 0) x += size.Width + HorizontalSpacing;
            }
            y += lineHeight + VerticalSpacing;
        }
        return finalSize;
    }

    private List<(int start, int count, double width, double height)> Lines(double width)
    {
        var lines = new List<(int, int, double, double)>();
        int start = 0, count = 0;
        double lineWidth = 0, lineHeight = 0;

        for (int i = 0; i < Children.Count; i++)
        {
            var size = Children[i].DesiredSize;
            // lineWidth already includes the spacing after each child. With width 100, spacing 5
            // and three 40-wide children: 45+45 = 90, and 90+40 > 100, so the third child starts a
            // new line. The first child on a line never breaks, and zero-width children neither
            // break nor add spacing.
            if (count > 0 && size.Width > 0 && lineWidth + size.Width > width)
            {
                // Drops the trailing spacing, so 90 becomes 85.
                lines.Add((start, count, lineWidth - HorizontalSpacing, lineHeight));
                start = i;
                count = 0;
                lineWidth = 0;
                lineHeight = 0;
            }
            count++;
            if (size.Width > 0) lineWidth += size.Width + HorizontalSpacing;
            lineHeight = Math.Max(lineHeight, size.Height);
        }
        if (count > 0) lines.Add((start, count, Math.Max(0, lineWidth - HorizontalSpacing), lineHeight));
        return lines;
    }
}
