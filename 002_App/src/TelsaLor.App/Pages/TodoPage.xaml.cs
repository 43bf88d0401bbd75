using System;
using System.Collections.Generic;
using System.Linq;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Local;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Windows.UI.Text;

namespace TelsaLor.App.Pages;

/// <summary>
/// 할 일 목록. 오늘·예정·완료 그룹과 검색, 빠른 편집.
/// </summary>
public sealed partial class TodoPage : Page
{
    private string _query = "";

    public TodoPage() => InitializeComponent();

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        _highlightId = e.Parameter as string;
        Reload();
        AppServices.Store.Changed += OnStoreChanged;
    }

    /// <summary>추가·완료·삭제 어느 경로든 다시 그립니다.</summary>
    private void OnStoreChanged(object? sender, EventArgs e)
    {
        // Store.Changed 는 다른 스레드에서 올 수 있으므로
        // 목록 갱신은 UI 스레드로 넘겨서 합니다.
        DispatcherQueue.TryEnqueue(Reload);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        _highlightId = null;
        AppServices.Store.Changed -= OnStoreChanged;
    }

    private string? _highlightId;

    /// <summary>
    /// 검색어로 거른 할 일을 오늘·예정·완료로 나눠 다시 그립니다.
    /// 화면을 열 때 넘겨받은 할 일은 행에 강조 표시됩니다.
    /// </summary>
    private void Reload()
    {
        var now = DateTimeOffset.UtcNow;
        var todos = TodoService.All();

        IReadOnlyList<LocalTodo> shown = _query.Length == 0
            ? todos
            : todos.Where(t =>
                t.Title.Contains(_query, StringComparison.OrdinalIgnoreCase) ||
                (t.Notes?.Contains(_query, StringComparison.OrdinalIgnoreCase) ?? false)).ToList();

        var parts = TodoCalc.Partition(shown, now);

        var groups = new List<TodoGroup>();
        Add(groups, "오늘", parts.Today, now, _highlightId);
        Add(groups, "예정", parts.Upcoming, now, _highlightId);
        Add(groups, "완료", parts.Done, now, _highlightId);
        Groups.ItemsSource = groups;

        var open = TodoCalc.OpenCount(todos);
        SubtitleText.Text = open > 0 ? $"남은 할 일 {open}" : "모두 완료 · 이 기기에 저장";

        EmptyPanel.Visibility = groups.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        EmptyText.Text = todos.Count == 0
            ? "할 일이 없습니다. 「할 일 추가」로 시작하세요."
            : "검색과 맞는 할 일이 없습니다.";
    }

    private static void Add(List<TodoGroup> into, string label,
        IReadOnlyList<LocalTodo> items, DateTimeOffset now, string? highlightId)
    {
        if (items.Count == 0) return;
        into.Add(new TodoGroup
        {
            Label = label,
            Rows = items.Select(t => TodoRow.From(t, now, highlightId)).ToList(),
        });
    }

    /// <summary>
    /// 캘린더에서 온 할 일로 화면이 열릴 때 그 행을 보이게 합니다.
    /// 강조된 행만 화면 안으로 가져옵니다.
    /// </summary>
    private void OnRowLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: { } context } fe && IsHighlightedRow(context))
            fe.StartBringIntoView();
    }

    private static bool IsHighlightedRow(object context)
        => context is TodoRow { IsHighlighted: true };

    private static LocalTodo? Find(object sender)
    {
        if (sender is not FrameworkElement { Tag: string id }) return null;
        return TodoService.All().FirstOrDefault(t => t.Id == id);
    }

    /// <summary>
    /// 더블탭으로 빠른 편집 — 목록을 떠나지 않고 편집 창을 엽니다.
    /// </summary>
    private async void OnRowDoubleTapped(object sender, Microsoft.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement { DataContext: TodoRow row }) return;
        var todo = TodoService.All().FirstOrDefault(t => t.Id == row.Id);
        if (todo == null) return;
        await TodoEditDialog.ShowAsync(XamlRoot, todo);
    }

    /// <summary>커서가 행에 올라가거나 벗어나면 행의 덧붙임 표시를 켜고 끕니다.</summary>
    private void OnRowPointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        => RowHover.SetVisible(sender, true);

    private void OnRowPointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        => RowHover.SetVisible(sender, false);

    private async void OnAdd(object sender, RoutedEventArgs e)
        => await TodoEditDialog.ShowAsync(XamlRoot);

    private async void OnEdit(object sender, RoutedEventArgs e)
    {
        var todo = Find(sender);
        if (todo != null) await TodoEditDialog.ShowAsync(XamlRoot, todo);
    }

    /// <summary>
    /// 완료·미완료를 뒤집습니다. 대상 할 일을 찾지 못하면
    /// 체크 상태를 되돌려 실제와 갈리지 않게 합니다.
    /// </summary>
    private void OnToggleDone(object sender, RoutedEventArgs e)
    {
        var todo = Find(sender);
        if (todo != null) TodoService.ToggleDone(todo);
        else if (sender is ToggleButton tb) tb.IsChecked = !tb.IsChecked;
    }

    private async void OnDelete(object sender, RoutedEventArgs e)
    {
        var todo = Find(sender);
        if (todo == null) return;

        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "할 일을 지울까요?",
            Content = $"«{todo.Title}»을(를) 목록에서 지웁니다. 되돌릴 수 없습니다.",
            PrimaryButtonText = "삭제",
            CloseButtonText = "취소",
            DefaultButton = ContentDialogButton.Close,
        };
        if (await DialogHost.ShowAsync(dialog) == ContentDialogResult.Primary)
            TodoService.Delete(todo.Id);
    }

    private void OnSearchChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        if (args.Reason == AutoSuggestionBoxTextChangeReason.SuggestionChosen) return;
        _query = sender.Text.Trim();
        Reload();
    }

    public static Visibility Vis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>바인딩에서 오는 불리언의 역방향 표시.</summary>
    public static Visibility VisNot(bool value) => value ? Visibility.Collapsed : Visibility.Visible;

    public static Visibility VisText(string? text)
        => string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// 완료된 할 일은 흐리게 보입니다. 목록엔 계속 남아 있되
    /// 진행 중인 것보다 눈에 덜 띄게 합니다.
    /// </summary>
    public static double RowOpacity(bool done) => done ? 0.62 : 1.0;

    public static TextDecorations TitleDecorations(bool done)
        => done ? TextDecorations.Strikethrough : TextDecorations.None;

    /// <summary>
    /// 완료 여부에 따라 토글 메뉴 아이콘을 고릅니다 — 완료된 할 일은
    /// 되돌리기 화살표, 남은 할 일은 체크 표시입니다.
    /// </summary>
    public static Geometry ToggleMenuIcon(bool done)
        => (Geometry)Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(Geometry),
            done
            ? "M3.75 3.125C3.75 2.7798 4.0298 2.5 4.375 2.5C4.7202 2.5 5 2.7798 5 3.125V7.9283L8.9638 3.9645C10.9164 2.0118 14.0823 2.0118 16.0349 3.9645C17.9875 5.9171 17.9875 9.0829 16.0349 11.0355L9.7535 17.317C9.5094 17.561 9.1137 17.561 8.8696 17.317C8.6255 17.0729 8.6255 16.6771 8.8696 16.433L15.151 10.1517C16.6155 8.6872 16.6155 6.3128 15.151 4.8483C13.6865 3.3839 11.3122 3.3839 9.8477 4.8483L5.946 8.75H10.625C10.9702 8.75 11.25 9.0298 11.25 9.375C11.25 9.7202 10.9702 10 10.625 10H4.5C4.0858 10 3.75 9.6642 3.75 9.25V3.125Z"
            : "M17.3299 4.5689C17.5666 4.8201 17.5549 5.2156 17.3036 5.4524L7.3914 14.7948C7.0947 15.0744 6.6289 15.0657 6.3427 14.7754L2.9923 11.3749C2.75 11.1291 2.753 10.7333 2.9988 10.4911C3.2447 10.2488 3.6404 10.2517 3.8827 10.4976L6.8899 13.5497L16.4464 4.5427C16.6975 4.306 17.0931 4.3177 17.3299 4.5689Z");

    /// <summary>앱 id 에서 정해지는 파스텔 색 브러시.</summary>
    public static Brush PastelBrush(string appId)
        => AvatarBrushes.Pastel(Avatar.ColorFor(appId));

    /// <summary>완료된 할 일의 제목은 보조 글씨 색으로 표시합니다.</summary>
    public static Brush TitleBrush(bool done)
        => (Brush)ThemeRes.Current[done ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"];

    public static Brush SublineBrush(bool overdue)
        => (Brush)ThemeRes.Current[overdue ? "AccentTextFillColorPrimaryBrush" : "TextFillColorSecondaryBrush"];

    public static Brush RowBorder(bool highlighted)
        => (Brush)ThemeRes.Current[highlighted ? "AccentFillColorDefaultBrush" : "CardStrokeColorDefaultBrush"];
}
