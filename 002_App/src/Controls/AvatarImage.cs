using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using TelsaLor.App.Icons;

namespace TelsaLor.App.Controls;

/// <summary>
/// 타일 안의 디데이 심볼 글리프. <see cref="Icon"/>은 심볼 이름(<see cref="TelsaLor.Core.Local.DDaySymbols"/>)이다.
/// </summary>
public sealed class AvatarImage : ContentControl
{
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(string), typeof(AvatarImage),
        new PropertyMetadata(null, (d, e) => ((AvatarImage)d).Render(e.NewValue as string)));

    public string? Icon
    {
        get => (string?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public AvatarImage()
    {
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        VerticalContentAlignment = VerticalAlignment.Stretch;
        IsTabStop = false;
        Render(null);
    }

    private void Render(string? symbol)
    {
        Content = new PathIcon { Data = DDayIcons.Geometry(symbol) };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(this, DDayIcons.LabelFor(symbol ?? TelsaLor.Core.Local.DDaySymbols.Default));
    }
}
