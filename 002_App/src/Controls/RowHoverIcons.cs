using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using TelsaLor.App.Pages;

namespace TelsaLor.App.Controls;

/// <summary>
/// 행 오른쪽의 편집·삭제 단추 묶음. 평소엔 숨어 있다가 행에 포인터가 올라가면
/// <see cref="RowHover.SetVisible"/>가 보이게 한다(Tag = "actions").
/// 두 단추의 Tag에는 <see cref="DeleteTag"/>(항목 id)를 달아, 처리기가 sender의 Tag로 항목을 찾는다.
/// </summary>
public sealed class RowHoverIcons : StackPanel
{
    public static readonly DependencyProperty DeleteTagProperty = DependencyProperty.Register(
        nameof(DeleteTag), typeof(object), typeof(RowHoverIcons),
        new PropertyMetadata(null, (d, e) => ((RowHoverIcons)d).SyncTag(e.NewValue)));

    private readonly Button _edit;
    private readonly Button _remove;

    /// <summary>편집 단추를 눌렀을 때. sender는 Tag에 항목 id를 단 단추다.</summary>
    public event RoutedEventHandler? OnEdit;

    /// <summary>삭제 단추를 눌렀을 때. sender는 Tag에 항목 id를 단 단추다.</summary>
    public event RoutedEventHandler? OnRemove;

    /// <summary>단추에 달 항목 id.</summary>
    public object? DeleteTag
    {
        get => GetValue(DeleteTagProperty);
        set => SetValue(DeleteTagProperty, value);
    }

    public RowHoverIcons()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 4;
        VerticalAlignment = VerticalAlignment.Center;
        Tag = RowHover.ActionsTag;
        Opacity = 0;

        _edit = Make("편집", "\uE70F");
        _edit.Click += (s, e) => OnEdit?.Invoke(s, e);
        _remove = Make("삭제", "\uE74D");
        _remove.Click += (s, e) => OnRemove?.Invoke(s, e);
        Children.Add(_edit);
        Children.Add(_remove);
    }

    private static Button Make(string name, string glyph)
    {
        var button = new Button { Content = new FontIcon { FontSize = 14, Glyph = glyph } };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(button, name);
        ToolTipService.SetToolTip(button, name);
        return button;
    }

    private void SyncTag(object? tag)
    {
        _edit.Tag = tag;
        _remove.Tag = tag;
    }
}
