using System;
using System.Linq;
using TelsaLor.App.Controls;
using TelsaLor.App.Pages;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Local;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using Windows.UI.Text;

namespace TelsaLor.App.Resources;

/// <summary>
/// RowTemplates — 디데이 / 할 일 행 템플릿의 이벤트 처리와 {x:Bind} 계산자/변환기.
/// </summary>
public sealed partial class RowTemplates : ResourceDictionary
{
    public RowTemplates()
    {
        // Loads the XAML half of the dictionary; the templates and the handlers they reference
        // come from it.
        InitializeComponent();
    }

    // ─── 디데이 행 ───
    /// <summary>하이라이트된 행을 뷰에 스크롤로 드러낸다.</summary>
    private void OnDDayRowLoaded(object sender, RoutedEventArgs e)
    {
        // The property pattern also rejects senders whose DataContext is not a DDayRow, so only
        // highlighted D-day rows ask their scroll host to bring them into view.
        if (sender is FrameworkElement { DataContext: DDayRow { IsHighlighted: true } })
        {
            ((FrameworkElement)sender).StartBringIntoView();
        }
    }

    /// <summary>
    /// A string Tag wins over the row's Id, and any other Tag falls back to the DataContext. The
    /// record is fetched fresh from DDayService.All(), so a missing id or a record that no longer
    /// exists yields null. For example, Tag "a1" returns the first D-day whose Id is "a1".
    /// </summary>
    private static LocalDDay? FindDDay(object sender)
    {
        string? id = (sender as FrameworkElement)?.Tag as string
            ?? ((sender as FrameworkElement)?.DataContext as DDayRow)?.Id;
        return id == null ? null : DDayService.All().FirstOrDefault(d => d.Id == id);
    }

    /// <summary>더블클릭 → 수정.</summary>
    private async void OnDDayRowDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // Both the record and the element's XamlRoot are required because the dialog is placed on
        // that root; without either, the double tap does nothing.
        if (FindDDay(sender) is { } d && ((FrameworkElement)sender).XamlRoot is { } root)
        {
            await Dialogs.DDayEditDialog.ShowAsync(root, d);
        }
    }

    /// <summary>행 메뉴/버튼의 "수정"(투두와 동일 패턴).</summary>
    private async void OnDDayEdit(object sender, RoutedEventArgs e)
    {
        // Same lookup and dialog as the double-tap handler, reached from the row menu or button
        // instead.
        if (FindDDay(sender) is { } d && ((FrameworkElement)sender).XamlRoot is { } root)
        {
            await Dialogs.DDayEditDialog.ShowAsync(root, d);
        }
    }

    private async void OnDDayDelete(object sender, RoutedEventArgs e)
    {
        // Stops early when the record is gone or the element has no XamlRoot to host the
        // confirmation.
        if (FindDDay(sender) is not { } dday || ((FrameworkElement)sender).XamlRoot is not { } root)
        {
            return;
        }

        // Deletion happens only when the user picks the primary "삭제" button; cancel or any other
        // dismissal keeps the D-day.
        if (await ConfirmDelete(root, "디데이를 지울까요?", dday.Title))
        {
            DDayService.Delete(dday.Id);
        }
    }

    // ─── 할 일 행 ───
    private void OnTodoRowLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: TodoRow { IsHighlighted: true } })
        {
            ((FrameworkElement)sender).StartBringIntoView();
        }
    }

    /// <summary>Tag의 id(없으면 DataContext 행의 id) → 데이터.</summary>
    private static LocalTodo? FindTodo(object sender)
    {
        string? id = (sender as FrameworkElement)?.Tag as string
            ?? ((sender as FrameworkElement)?.DataContext as TodoRow)?.Id;
        return id == null ? null : TodoService.All().FirstOrDefault(t => t.Id == id);
    }

    private async void OnTodoRowDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // Double tap opens the to-do editor only when both the record and a XamlRoot are found.
        if (FindTodo(sender) is { } t && ((FrameworkElement)sender).XamlRoot is { } root)
        {
            await Dialogs.TodoEditDialog.ShowAsync(root, t);
        }
    }

    private async void OnTodoEdit(object sender, RoutedEventArgs e)
    {
        if (FindTodo(sender) is { } t && ((FrameworkElement)sender).XamlRoot is { } root)
        {
            await Dialogs.TodoEditDialog.ShowAsync(root, t);
        }
    }

    /// <summary>
    /// No dialog is shown here, so unlike the edit and delete handlers this one needs no XamlRoot.
    /// </summary>
    private void OnTodoToggleDone(object sender, RoutedEventArgs e)
    {
        if (FindTodo(sender) is { } t)
        {
            // Passes the stored record, not the row view model, to the service.
            TodoService.ToggleDone(t);
        }
        else if (sender is ToggleButton tb)
        {
            // 항목을 찾지 못하면 누른 체크 박스의 상태를 뒤집는다.
            tb.IsChecked = !tb.IsChecked;
        }
    }

    private async void OnTodoDelete(object sender, RoutedEventArgs e)
    {
        // Same guard as the D-day delete: a record and a XamlRoot for the dialog are both
        // required.
        if (FindTodo(sender) is not { } todo || ((FrameworkElement)sender).XamlRoot is not { } root)
        {
            return;
        }

        if (await ConfirmDelete(root, "할 일을 지울까요?", todo.Title))
        {
            TodoService.Delete(todo.Id);
        }
    }

    /// <summary>행에 포인터가 올라가면 우측 버튼(☑/✎/🗑)을 보이고, 벗어나면 숨긴다.</summary>
    private void OnRowPointerEntered(object sender, PointerRoutedEventArgs e)
    {
        // Entered and exited pass the same sender, so the buttons shown here are the ones hidden
        // again on exit.
        RowHover.SetVisible(sender, true);
    }

    private void OnRowPointerExited(object sender, PointerRoutedEventArgs e)
    {
        RowHover.SetVisible(sender, false);
    }

    /// <summary>행 삭제 확인(항목 XamlRoot에 올린다).</summary>
    private static async System.Threading.Tasks.Task<bool> ConfirmDelete(XamlRoot root, string title, string name)
    {
        // DefaultButton is Close, so pressing Enter in the dialog chooses "취소" rather than
        // deleting.
        var dialog = new ContentDialog
        {
            XamlRoot = root,
            Title = title,
            Content = $"«{name}»을(를) 목록에서 지웁니다. 되돌릴 수 없습니다.",
            PrimaryButtonText = "삭제",
            CloseButtonText = "취소",
            DefaultButton = ContentDialogButton.Close
        };

        // Only a Primary result counts as confirmation; every other result returns false.
        return await Services.DialogHost.ShowAsync(dialog) == ContentDialogResult.Primary;
    }

    // ─── {x:Bind} 계산자/변환기 ───
    public static Visibility Vis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Inverse of Vis: true collapses, false shows.
    /// </summary>
    public static Visibility VisNot(bool value) => value ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Both null and "" collapse; a whitespace-only string such as " " stays visible.
    /// </summary>
    public static Visibility VisText(string? text) =>
        string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// 출처 배지 색 — id의 색(Core.Avatar.ColorFor)을 파스텔 브러시로 만든다.
    /// </summary>
    public static Brush PastelBrush(string appId) =>
        AvatarBrushes.Pastel(Core.Local.Avatar.ColorFor(appId));

    // ─── 디데이 행 ───
    public static Brush DDayRowBorder(bool today, bool highlighted) =>
        (Brush)ThemeRes.Current[highlighted ? "AccentFillColorDefaultBrush"
            : today ? "DDayHeroBorderBrush" : "CardStrokeColorDefaultBrush"];

    /// <summary>
    /// Unlike the border above, the background depends only on today, so a highlighted row keeps
    /// its normal or hero background.
    /// </summary>
    public static Brush DDayRowBackground(bool today) =>
        (Brush)ThemeRes.Current[today ? "DDayHeroBackgroundBrush" : "CardBackgroundFillColorDefaultBrush"];

    /// <summary>
    /// Past D-days are dimmed to 0.6 opacity; every other row is fully opaque.
    /// </summary>
    public static double DDayRowOpacity(bool past) => past ? 0.6 : 1;

    /// <summary>
    /// Other rows get a transparent brush, so the accent pill behind the count appears only on
    /// today's row.
    /// </summary>
    public static Brush CountBackground(bool today) => today
        ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"]
        : new SolidColorBrush(Microsoft.UI.Colors.Transparent);

    /// <summary>
    /// 8 horizontal and 4 vertical padding give today's count room inside its accent pill; other
    /// rows get zero.
    /// </summary>
    public static Thickness CountPadding(bool today) =>
        today ? new Thickness(8, 4, 8, 4) : new Thickness(0);

    public static Brush SymbolBrush(bool past) =>
        (Brush)ThemeRes.Current[past ? "TextFillColorSecondaryBrush" : "AccentTextFillColorPrimaryBrush"];

    /// <summary>
    /// Delegates to Icons.DDayIcons.Geometry for the row's symbol name.
    /// </summary>
    public static Geometry SymbolIcon(string symbol) => Icons.DDayIcons.Geometry(symbol);

    public static Brush DDayTitleBrush(bool past) =>
        (Brush)ThemeRes.Current[past ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"];

    /// <summary>
    /// Today is checked before past, so today=true with past=true still gives TextOnAccent, which
    /// matches the accent background from CountBackground.
    /// </summary>
    public static Brush DayBrush(bool today, bool past) => (Brush)ThemeRes.Current[today
        ? "TextOnAccentFillColorPrimaryBrush"
        : past ? "TextFillColorSecondaryBrush" : "AccentTextFillColorPrimaryBrush"];

    // ─── 할 일 행 ───
    public static Brush TodoRowBorder(bool highlighted) =>
        (Brush)ThemeRes.Current[highlighted ? "AccentFillColorDefaultBrush" : "CardStrokeColorDefaultBrush"];

    /// <summary>완료한 행은 연하게(opacity .62).</summary>
    public static double TodoRowOpacity(bool done) => done ? 0.62 : 1;

    /// <summary>
    /// A done to-do title is struck through; an open one has no decoration.
    /// </summary>
    public static TextDecorations TitleDecorations(bool done) => done ? TextDecorations.Strikethrough : TextDecorations.None;

    /// <summary>우클릭 메뉴 토글 항목의 아이콘 — 완료 해제(역화살표) / 완료(체크).</summary>
    public static Geometry ToggleMenuIcon(bool done) => (Geometry)XamlBindingHelper.ConvertValue(
        typeof(Geometry), done
            ? "M3.75 3.125C3.75 2.7798 4.0298 2.5 4.375 2.5C4.7202 2.5 5 2.7798 5 3.125V7.9283L8.9638 3.9645C10.9164 2.0118 14.0823 2.0118 16.0349 3.9645C17.9875 5.9171 17.9875 9.0829 16.0349 11.0355L9.7535 17.317C9.5094 17.561 9.1137 17.561 8.8696 17.317C8.6255 17.0729 8.6255 16.6771 8.8696 16.433L15.151 10.1517C16.6155 8.6872 16.6155 6.3128 15.151 4.8483C13.6865 3.3839 11.3122 3.3839 9.8477 4.8483L5.946 8.75H10.625C10.9702 8.75 11.25 9.0298 11.25 9.375C11.25 9.7202 10.9702 10 10.625 10H4.5C4.0858 10 3.75 9.6642 3.75 9.25V3.125Z"
            : "M17.3299 4.5689C17.5666 4.8201 17.5549 5.2156 17.3036 5.4524L7.3914 14.7948C7.0947 15.0744 6.6289 15.0657 6.3427 14.7754L2.9923 11.3749C2.75 11.1291 2.753 10.7333 2.9988 10.4911C3.2447 10.2488 3.6404 10.2517 3.8827 10.4976L6.8899 13.5497L16.4464 4.5427C16.6975 4.306 17.0931 4.3177 17.3299 4.5689Z")!;

    public static Brush TodoTitleBrush(bool done) =>
        (Brush)ThemeRes.Current[done ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"];

    /// <summary>
    /// Overdue sublines are drawn in the accent text color to stand out; all others use the
    /// secondary text color.
    /// </summary>
    public static Brush SublineBrush(bool overdue) =>
        (Brush)ThemeRes.Current[overdue ? "AccentTextFillColorPrimaryBrush" : "TextFillColorSecondaryBrush"];
}
