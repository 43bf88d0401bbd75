/*
 * Shows a channel's sent-message history and its scheduled messages, all read from the
 * MyChannelStore given to Bind, which must run before Enter or Render because _store starts as
 * null. Enter loads the scheduled list and, if the history pager is empty and idle, its current
 * page. Render redraws from store state, but rebuilds the history rows and the scheduled rows only
 * when the store returns a different collection instance than last time. Taps, right-taps, pager
 * buttons and scheduled-row buttons pass straight to store calls.
 */
using System;
using System.Linq;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using TelsaLor.App.Icons;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;

namespace TelsaLor.App.Controls;

public sealed partial class ChannelHistoryView : UserControl
{
    private const string AskIconPath = "M17.2742 6.7847C18.2005 8.0324 18.75 9.5766 18.75 11.25C18.75 12.5269 18.4262 13.7282 17.8626 14.7815L18.728 17.9602C18.7886 18.1825 18.722 18.4207 18.5547 18.5791C18.3872 18.7374 18.1459 18.7911 17.9273 18.7183L14.9976 17.7405C13.8944 18.379 12.6159 18.75 11.25 18.75C9.5776 18.75 8.0332 18.2021 6.7859 17.2766C7.4176 17.4221 8.0749 17.5 8.75 17.5C9.2118 17.5 9.665 17.4627 10.1075 17.3937C10.478 17.4622 10.8597 17.5 11.25 17.5C12.4801 17.5 13.6254 17.1441 14.5922 16.5308C14.7625 16.4229 14.9371 16.4244 15.1245 16.4649L17.2156 17.1619L16.5906 14.8706C16.5466 14.709 16.5697 14.5356 16.6541 14.3909C17.1916 13.4682 17.5 12.396 17.5 11.25C17.5 10.8596 17.4622 10.478 17.3939 10.1074C17.4627 9.665 17.5 9.2118 17.5 8.75C17.5 8.0739 17.4194 7.4167 17.2742 6.7847ZM8.75 1.25C12.8921 1.25 16.25 4.6079 16.25 8.75C16.25 12.8921 12.8921 16.25 8.75 16.25C7.3842 16.25 6.1056 15.879 5.0025 15.2405L2.0728 16.2183C1.8542 16.2911 1.6128 16.2374 1.4453 16.0791C1.278 15.9207 1.2115 15.6825 1.272 15.4603L2.1375 12.2815C1.5738 11.2283 1.25 10.0269 1.25 8.75C1.25 4.6079 4.6079 1.2501 8.75 1.25Z";
    private const string NoticeIconPath = "M10 2.5C6.8934 2.5 4.375 5.0184 4.375 8.125V11.1268L3.1696 14.1431C3.0927 14.3356 3.1162 14.5538 3.2325 14.7255C3.3488 14.8971 3.5427 15 3.75 15H16.25C16.4574 15 16.6513 14.8971 16.7675 14.7255C16.8837 14.5538 16.9074 14.3356 16.8304 14.1431L15.625 11.1268V8.125C15.625 5.0184 13.1066 2.5 10 2.5ZM10 18.125C8.8351 18.125 7.8563 17.3283 7.5787 16.25H12.4212C12.1437 17.3283 11.1649 18.125 10 18.125Z";

    /// <summary>
    /// Assigned only by Bind; every other member dereferences it.
    /// </summary>
    private MyChannelStore _store = null!;
    /// <summary>
    /// These hold the collection instances drawn last, compared by reference, so a rebuild happens
    /// only when the store supplies a new instance.
    /// </summary>
    private object? _renderedItems;
    private object? _renderedScheduled;        // 예약 목록 재구성 가드
    private object? _renderedUnseen;

    public ChannelHistoryView() => InitializeComponent();

    public void Bind(MyChannelStore store) => _store = store;

    public async void Enter()
    {
        // Started before the pager fetch so both requests run at once, then awaited last.
        var scheduledLoad = _store.LoadScheduledAsync();
        // Skips the fetch if rows already exist or a load is in flight, so re-entering keeps the
        // current page.
        if (_store.HistoryPager.Items.Count == 0 && !_store.HistoryPager.Loading)
            await _store.PagerGoAsync(_store.HistoryPager, PagerDirection.Current);
        await scheduledLoad;
    }

    public void Render()
    {
        var p = _store.HistoryPager;
        // Captured once so every row is built against the same reference time.
        var now = DateTimeOffset.Now;
        RenderScheduled();
        // The empty panel needs history and scheduled lists both empty and no load running, so it
        // does not appear during the first fetch.
        var empty = p.Items.Count == 0 && _store.Scheduled.Count == 0 && !p.Loading;
        EmptyPanel.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
        // The history card hides whenever there are no history rows, even if scheduled items are
        // shown.
        ListCard.Visibility = empty || p.Items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        TotalText.Text = p.Total is { } t ? $"보낸 메시지 · 총 {t}건" : "보낸 메시지";
        var unseen = AppServices.OperatorUnseenByMessage;
        // Rows are also rebuilt when the OperatorChannels instance changes; each row takes its
        // unseen count from OperatorUnseenByMessage by message id, or 0 if absent.
        if (!ReferenceEquals(_renderedItems, p.Items) || !ReferenceEquals(_renderedUnseen, AppServices.OperatorChannels))
        {
            _renderedItems = p.Items;
            _renderedUnseen = AppServices.OperatorChannels;
            Rows.ItemsSource = p.Items.Select(i => HistoryRowVm.From(i, now,
                unseen.TryGetValue(i.MessageId, out var n) ? n : 0)).ToList();
        }

        // The bar can appear with an unknown page count: PageCount null with CanNext true still
        // shows it.
        var pagerShow = p.PageCount > 1 || p.CanNext || p.CanPrev;
        PagerBar.Visibility = pagerShow ? Visibility.Visible : Visibility.Collapsed;
        PagerPrev.IsEnabled = p.CanPrev;
        PagerNext.IsEnabled = p.CanNext;
        // For example, page 2 with no known count reads "2 / …".
        PagerLabel.Text = $"{p.PageIndex} / {(p.PageCount?.ToString() ?? "…")}";
    }

    /// <summary>예약 목록을 그린다. 비면 섹션 숨김.</summary>
    private void RenderScheduled()
    {
        var scheduled = _store.Scheduled;
        // Visibility and count update on every call, even when the rows themselves are reused.
        ScheduledCard.Visibility = scheduled.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        ScheduledTitle.Text = $"예약됨 {scheduled.Count}";
        if (ReferenceEquals(_renderedScheduled, scheduled)) return;
        _renderedScheduled = scheduled;
        ScheduledRows.Children.Clear();
        foreach (var item in scheduled)
        {
            // Four columns: a 22-pixel kind icon, the stretching text, an optional failure badge
            // and the action button.
            var row = new Grid { ColumnSpacing = 10, Padding = new Thickness(0, 4, 0, 4) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            AutomationProperties.SetAutomationId(row, item.Id);
            // Only Kind "ask" gets the ask icon; any other value, null included, gets the notice
            // icon.
            var kindIcon = IconLabel.Icon(item.Kind == "ask"
                    ? AskIconPath : NoticeIconPath, 15,
                (Brush)ThemeRes.Current["AccentTextFillColorPrimaryBrush"]);
            AutomationProperties.SetName(kindIcon, item.Kind == "ask" ? "의견" : "공지");
            row.Children.Add(kindIcon);
            var info = new StackPanel { Spacing = 1 };
            Grid.SetColumn(info, 1);
            // Falls back to Body when Title is null.
            info.Children.Add(new TextBlock { Text = item.Title ?? item.Body, FontWeight = FontWeights.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis });
            info.Children.Add(new TextBlock { Text = $"{item.ScheduledAt.LocalDateTime:M월 d일 HH:mm}", FontSize = 12,
                Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"] });
            row.Children.Add(info);
            // Only status "failed" adds the badge in column 2 and switches the button from cancel
            // to delete wording.
            var failed = item.Status == "failed";
            if (failed)
            {
                var badge = new Border
                {
                    CornerRadius = new CornerRadius(9), Padding = new Thickness(7, 1, 7, 1),
                    VerticalAlignment = VerticalAlignment.Center,
                    Background = (Brush)ThemeRes.Current["SystemFillColorCriticalBackgroundBrush"],
                    Child = new TextBlock
                    {
                        Text = MyChannelLogic.ScheduleFailLabel(item.FailReason),
                        FontSize = 11, FontWeight = FontWeights.SemiBold,
                        Foreground = (Brush)ThemeRes.Current["SystemFillColorCriticalBrush"],
                    },
                };
                Grid.SetColumn(badge, 2);
                row.Children.Add(badge);
            }
            // Tag carries the item so the shared click handler can recover which schedule was
            // clicked.
            var action = new Button
            {
                Content = failed ? "삭제" : "취소",
                Padding = new Thickness(10, 3, 10, 3), Tag = item, VerticalAlignment = VerticalAlignment.Center,
            };
            // Every action button gets the same automation id; the row's id, set from item.Id,
            // tells them apart.
            AutomationProperties.SetAutomationId(action, "CancelScheduledButton");
            action.Click += OnCancelScheduled;
            Grid.SetColumn(action, 3);
            row.Children.Add(action);
            ScheduledRows.Children.Add(row);
        }
    }

    private async void OnCancelScheduled(object sender, RoutedEventArgs e)
    {
        // Clicks from anything not tagged with a ScheduledMessage are ignored.
        if ((sender as FrameworkElement)?.Tag is not ScheduledMessage item) return;
        var failed = item.Status == "failed";
        // The Close button is the default so pressing Enter dismisses rather than cancels the
        // schedule.
        var dlg = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = failed ? "실패한 예약을 삭제할까요?" : "예약을 취소할까요?",
            Content = item.Title ?? item.Body,
            PrimaryButtonText = failed ? "삭제" : "예약 취소",
            CloseButtonText = "닫기",
            DefaultButton = ContentDialogButton.Close,
        };
        if (await DialogHost.ShowAsync(dlg) != ContentDialogResult.Primary) return;
        // A null result means success and nothing more is done here; on an error the toast is
        // shown and the scheduled list is reloaded from the store.
        var error = await _store.CancelScheduledAsync(item.Id);
        if (error is null) return;
        _store.ShowToast(error);
        await _store.LoadScheduledAsync();
    }

    private void OnRowsTapped(object sender, TappedRoutedEventArgs e)
    {
        // A tap on any element inside a row opens that row's response.
        if (RowOf(e.OriginalSource) is { } row) _store.OpenResponse(row.MessageId);
    }

    private void OnRowsRightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        // The menu is anchored at the pointer position within the tapped element; its action
        // starts a resend without awaiting it.
        if (RowOf(e.OriginalSource) is not { } row || e.OriginalSource is not UIElement anchor) return;
        HistoryRowMenu.Show(anchor, e.GetPosition(anchor), () => _ = _store.OpenComposerResendingAsync(row.MessageId));
        // Marked handled so the right-tap is not routed further up.
        e.Handled = true;
    }

    private static HistoryRowVm? RowOf(object source)
    {
        // Walks the Parent chain up from the tapped element to the first one whose DataContext is
        // a HistoryRowVm, returning null if none is found.
        for (var fe = source as FrameworkElement; fe is not null; fe = fe.Parent as FrameworkElement)
            if (fe.DataContext is HistoryRowVm row) return row;
        return null;
    }

    private async void OnPagerPrev(object sender, RoutedEventArgs e) =>
        await _store.PagerGoAsync(_store.HistoryPager, PagerDirection.Prev);

    private async void OnPagerNext(object sender, RoutedEventArgs e) =>
        await _store.PagerGoAsync(_store.HistoryPager, PagerDirection.Next);

    private void OnScrollerSizeChanged(object sender, SizeChangedEventArgs e) =>
        RootPanel.Width = Math.Max(0, Math.Min(e.NewSize.Width, 820));
}
