using Windows.Foundation;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Controls;

/// <summary>
/// 가로 한 줄 정렬 패널 — StackPanel과 같되 남는 공간을 받아 줄어들 수 있다(ScrollViewer의
/// 무한 폭 안에서도 고정폭으로 넘치지 않음). 보이는 자식들을 Tag로 역할을 나눈다:
/// "fit" = 남는 공간을 전부 받는 가변폭(최대 하나), "optional" = 좁은 창에서 통째로 숨기는 요소.
/// </summary>
public sealed class FitPanel : Panel
{
    public const string FitTag = "fit";
    public const string OptionalTag = "optional";

    public double Spacing { get; set; }

    /// <summary>0이면 무시. "fit" 자식에게 남는 폭이 이보다 작으면 optional 요소들을 숨겨 공간을 만든다.</summary>
    public double FitMinWidth { get; set; }

    private readonly HashSet<UIElement> _dropped = new();

    protected override Size MeasureOverride(Size availableSize)
    {
        _dropped.Clear();
        var size = MeasureWith(availableSize, false, out var room);

        // fit 칸이 FitMinWidth 아래로 쪼그라들면 optional 요소를 치우고 다시 잰다.
        if (FitMinWidth > 0 && room < FitMinWidth && !double.IsInfinity(availableSize.Width))
            size = MeasureWith(availableSize, true, out _);
        return size;
    }

    private Size MeasureWith(Size availableSize, bool dropOptional, out double room)
    {
        UIElement? fit = null;
        double fixedWidth = 0, fixedHeight = 0;
        var visible = 0;
        foreach (var c in Children)
        {
            var optional = c is FrameworkElement { Tag: OptionalTag };
            if (c.Visibility != Visibility.Visible || dropOptional && optional)
            {
                c.Measure(new Size(0, 0));
                if (dropOptional && optional)
                    _dropped.Add(c);
                continue;
            }
            visible++;
            if (c is FrameworkElement { Tag: FitTag })
            {
                fit = c;
                continue;
            }
            c.Measure(new Size(double.PositiveInfinity, availableSize.Height));
            fixedWidth += c.DesiredSize.Width;
            fixedHeight = Math.Max(fixedHeight, c.DesiredSize.Height);
        }
        var spacing = Spacing * Math.Max(0, visible - 1);
        room = double.IsInfinity(availableSize.Width)
            ? double.PositiveInfinity
            : Math.Max(0, availableSize.Width - fixedWidth - spacing);
        if (fit != null)
        {
            fit.Measure(new Size(room, availableSize.Height));
            fixedWidth += fit.DesiredSize.Width;
            fixedHeight = Math.Max(fixedHeight, fit.DesiredSize.Height);
        }
        return new Size(fixedWidth + spacing, fixedHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var x = 0.0;
        foreach (var c in Children)
        {
            if (c.Visibility != Visibility.Visible || _dropped.Contains(c))
            {
                c.Arrange(new Rect(0, 0, 0, 0));
                continue;
            }
            var size = c.DesiredSize;
            c.Arrange(new Rect(x, (finalSize.Height - size.Height) / 2, size.Width, size.Height));
            x += size.Width + Spacing;
        }
        return finalSize;
    }
}
