/*
 * Shows a channel manager's dashboard from a bound MyChannelStore. Render reads the store's error,
 * subscriber count, weekly sends, read rate, active question, to-do items and dashboard pager, and
 * sets the XAML elements' text, visibility and widths from them. Bind must run before Render or
 * any handler, because every path dereferences the store with the null-forgiving operator. The
 * handlers never redraw here; they hand work back to the store: approving or dismissing release
 * requests, opening response, remind or member screens, and paging. The recent-messages list is
 * rebuilt only when the pager's item list or the shared OperatorChannels object changes by
 * reference.
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;

namespace TelsaLor.App.Controls;

/// <summary>채널관리자 대시보드 — 통계, 진행 중 질문, 해야 할 일, 최근 보낸 메시지 카드.
/// 데이터는 채널관리자 스토어(MyChannelStore)를 그대로 표시한다.</summary>
public sealed partial class ChannelDashboardView : UserControl
{
    /// <summary>
    /// Null until Bind is called; Render and every handler assume it has been set.
    /// </summary>
    private MyChannelStore? _store;

    // 재조회는 됐지만 표시할 말이 그대로인 경우 그리기를 생략한다.
    private object? _renderedItems;
    /// <summary>
    /// Holds the AppServices.OperatorChannels reference seen at the last rebuild, although the
    /// per-row counts are read from OperatorUnseenByMessage.
    /// </summary>
    private object? _renderedUnseen;

    public ChannelDashboardView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only keeps the reference and draws nothing, so the caller must call Render after binding and
    /// after each store change.
    /// </summary>
    public void Bind(MyChannelStore store) => _store = store;

    public void Render()
    {
        var s = _store!;
        var now = DateTimeOffset.Now;

        ErrorText.Text = s.ErrorMessage ?? "";
        ErrorText.Visibility = s.ErrorMessage is null ? Visibility.Collapsed : Visibility.Visible;

        // The empty state needs a known channel, zero subscribers and finished loading; while
        // loading, or with no channel yet, the body panel stays visible instead.
        var empty = s.Channel is not null && s.Subscribers.Count == 0 && !s.Loading;
        EmptyPanel.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
        BodyPanel.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;
        EmptyCodeText.Text = s.Channel?.SubscribeCode ?? "";

        StatsMembers.Text = s.Subscribers.Count.ToString();
        StatsWeekly.Text = s.WeeklySent.ToString();
        // A null average shows a dash; a value of 73 shows as "73%".
        StatsReadRate.Text = s.AvgReadRate is { } r ? $"{r}%" : "—";

        RenderHero(s);
        RenderTodo(s);
        RenderRecent(s, now);
    }

    /// <summary>HERO 카드 — 진행중 질문과 선택지 집계, 반응 바.</summary>
    private void RenderHero(MyChannelStore s)
    {
        var askId = s.ActiveAskId;
        // The hero card hides both when no question is active and when its details have not yet
        // arrived in AskDetails.
        if (askId is null || !s.AskDetails.TryGetValue(askId, out var ask))
        {
            HeroCard.Visibility = Visibility.Collapsed;
            return;
        }

        HeroCard.Visibility = Visibility.Visible;
        HeroTitle.Text = "진행 중 · " + (ask.Title ?? ask.Body);
        // The deadline is shown in local time; a question without ExpiresAt gets an empty deadline
        // line.
        HeroDeadline.Text = ask.ExpiresAt is { } x ? $"{x.LocalDateTime:M월 d일 HH:mm} 마감" : "";

        if (s.AskStats.TryGetValue(askId, out var st))
        {
            var total = MyChannelLogic.Total(st.Deliveries);
            var responded = MyChannelLogic.Responded(st);
            // Clamped at zero so more responses than deliveries cannot give a negative star width.
            var pending = Math.Max(0, total - responded);
            var first = st.Choices.Count > 0 ? st.Choices[0].Count : 0;
            // Responses not for the first choice; with 6 responded and 4 on the first choice, rest
            // is 2.
            var rest = Math.Max(0, responded - first);

            // The three star widths split the bar in proportion: 10 recipients, 6 responded, 4 on
            // the first choice give 4*, 2* and 4*.
            BarFirst.Width = new GridLength(first, GridUnitType.Star);
            BarRest.Width = new GridLength(rest, GridUnitType.Star);
            // 대상자가 0명이어도 바의 폭은 남겨 둔다.
            BarPending.Width = new GridLength(Math.Max(pending, total == 0 ? 1 : 0), GridUnitType.Star);

            HeroChoices.Text = string.Join(" · ", st.Choices.Select(c => $"{c.Label} {c.Count}"));
            HeroPending.Text = pending > 0 ? $"· 아직 {pending}명이 답하지 않았습니다" : "";
            // Reminding needs someone still pending and a deadline that is absent or still in the
            // future, checked against the clock at this call.
            HeroRemindButton.IsEnabled =
                pending > 0 && (ask.ExpiresAt is not { } exp || exp > DateTimeOffset.Now);
        }
        else
        {
            // Only the texts are cleared here; the bar widths and the remind button keep what an
            // earlier Render gave them.
            HeroChoices.Text = "";
            HeroPending.Text = "";
        }
    }

    /// <summary>해야 할 일 카드 — 새 구성원 · 해제 요청.</summary>
    private void RenderTodo(MyChannelStore s)
    {
        bool hasMembers = s.NewMemberCount > 0;
        bool hasReleases = s.ReleaseRequests.Count > 0;
        TodoCard.Visibility = hasMembers || hasReleases ? Visibility.Visible : Visibility.Collapsed;
        NewMembersRow.Visibility = hasMembers ? Visibility.Visible : Visibility.Collapsed;
        // The text is filled even when the row is collapsed, so it is already right when new
        // members appear.
        NewMembersText.Text = $"새 구성원 {s.NewMemberCount}명이 들어왔습니다";

        // Rows are rebuilt from scratch on each Render, dropping the old buttons together with
        // their Click handlers.
        ReleasePanel.Children.Clear();
        foreach (var r in s.ReleaseRequests)
        {
            var row = new Grid { ColumnSpacing = 10 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var label = new TextBlock
            {
                Text = $"'{r.ExternalId}' 아이디 해제 요청이 있습니다",
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Tag = "fit",
            };
            AutomationProperties.SetAutomationId(label, "ReleaseRequestText");

            // Each button carries its request in Tag, so one shared handler knows which request
            // was clicked.
            var approve = new Button { Content = "승인", Padding = new Thickness(10, 4, 10, 4), Tag = r };
            AutomationProperties.SetAutomationId(approve, "ApproveRelease");
            approve.Click += OnApproveRelease;
            var dismiss = new Button { Content = "기각", Padding = new Thickness(10, 4, 10, 4), Tag = r };
            AutomationProperties.SetAutomationId(dismiss, "DismissRelease");
            dismiss.Click += OnDismissRelease;
            Grid.SetColumn(approve, 1);
            Grid.SetColumn(dismiss, 2);

            var labelRow = new FitPanel { Spacing = 8, VerticalAlignment = VerticalAlignment.Center };
            // A 15-unit icon painted with the theme's secondary text brush sits before the label.
            labelRow.Children.Add(Icons.IconLabel.Icon(
                "M14.725 1.3499C15.0125 1.5499 15.0875 1.9375 14.9 2.2249L11.5125 7.3125L10.75 6.1749L13.85 1.525C14.05 1.2374 14.4375 1.1624 14.725 1.3499ZM13.5363 12.615C13.8037 12.5412 14.085 12.5 14.375 12.5V12.5012C16.0987 12.5012 17.5 13.9037 17.5 15.6262C17.5 17.3487 16.0987 18.7512 14.375 18.7512C12.6513 18.7512 11.25 17.3487 11.25 15.6262C11.25 14.6438 11.7063 13.7662 12.4175 13.1925L10.0012 9.5676L7.5862 13.195C8.295 13.7675 8.75 14.6438 8.75 15.625C8.75 17.3475 7.3487 18.75 5.625 18.75C3.9013 18.75 2.5 17.3475 2.5 15.625C2.5 13.9025 3.9013 12.5 5.625 12.5C5.9138 12.5 6.1925 12.54 6.4575 12.6137L9.2437 8.4288L5.105 2.2213C4.9138 1.9338 4.9925 1.5463 5.2787 1.3551C5.5625 1.1638 5.9525 1.2401 6.145 1.5288L13.5363 12.615ZM3.75 15.625C3.75 16.6588 4.5913 17.5 5.625 17.5C6.6587 17.5 7.5 16.6588 7.5 15.625C7.5 14.5913 6.6587 13.75 5.625 13.75C4.5913 13.75 3.75 14.5913 3.75 15.625ZM12.5 15.625C12.5 16.6588 13.3413 17.5 14.375 17.5C15.4087 17.5 16.25 16.6588 16.25 15.625C16.25 14.5913 15.4087 13.75 14.375 13.75C13.3413 13.75 12.5 14.5913 12.5 15.625Z",
                15,
                (Microsoft.UI.Xaml.Media.Brush)Services.ThemeRes.Current["TextFillColorSecondaryBrush"]));
            labelRow.Children.Add(label);

            row.Children.Add(labelRow);
            row.Children.Add(approve);
            row.Children.Add(dismiss);
            ReleasePanel.Children.Add(row);
        }
    }

    /// <summary>최근 보낸 메시지 카드 — 페이저가 비어 있으면 카드째 숨긴다.
    /// 각 행에는 미열람 인원을 함께 표시한다.</summary>
    private void RenderRecent(MyChannelStore s, DateTimeOffset now)
    {
        var pager = s.DashboardPager;
        // An empty current page hides the whole card, title and pager included.
        if (pager.Items.Count == 0)
        {
            RecentCard.Visibility = Visibility.Collapsed;
            return;
        }

        RecentCard.Visibility = Visibility.Visible;
        RecentTitle.Text = pager.Total is { } n ? $"최근 보낸 메시지 · 총 {n}건" : "최근 보낸 메시지";

        var unseen = Services.AppServices.OperatorUnseenByMessage;
        // Skipping the rebuild keeps the existing row list when a refetch returns the same list
        // object.
        if (!ReferenceEquals(_renderedItems, pager.Items)
            || !ReferenceEquals(_renderedUnseen, Services.AppServices.OperatorChannels))
        {
            _renderedItems = pager.Items;
            _renderedUnseen = Services.AppServices.OperatorChannels;
            // A message missing from the unread map counts as 0 unread; the rows are materialized
            // once with the current time.
            RecentRows.ItemsSource = pager.Items.Select(i => ViewModels.HistoryRowVm.From(
                i, now, unseen.TryGetValue(i.MessageId, out var c) ? c : 0)).ToList();
        }

        // An unknown PageCount counts as one page, so the pager still shows whenever a previous or
        // next page exists.
        bool many = (pager.PageCount ?? 1) > 1 || pager.CanNext || pager.CanPrev;
        PagerBar.Visibility = many ? Visibility.Visible : Visibility.Collapsed;
        PagerPrev.IsEnabled = pager.CanPrev;
        PagerNext.IsEnabled = pager.CanNext;
        // While the page count is unknown the label reads like "2 / …".
        PagerLabel.Text = $"{pager.PageIndex} / " + (pager.PageCount is { } n2 ? n2.ToString() : "…");
    }

    private void OnCopyCode(object sender, RoutedEventArgs e)
    {
        var code = _store!.Channel?.SubscribeCode;
        // Nothing is copied and no toast is shown when the channel or its code is missing or
        // empty.
        if (!string.IsNullOrEmpty(code))
        {
            var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
            package.SetText(code);
            Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
            _store.ShowToast("구독 코드를 복사했습니다");
        }
    }

    private void OnViewMembers(object sender, RoutedEventArgs e)
    {
        // Members are marked seen before the screen switches to the member list.
        _store!.MarkMembersSeen();
        _store.Screen = ChannelScreen.Members;
    }

    private async void OnApproveRelease(object sender, RoutedEventArgs e)
    {
        // The request comes from the Tag set in RenderTodo; any other sender is ignored.
        if ((sender as FrameworkElement)?.Tag is ReleaseRequest r)
        {
            await _store!.ApproveReleaseAsync(r);
        }
    }

    private async void OnDismissRelease(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is ReleaseRequest r)
        {
            await _store!.DismissReleaseAsync(r);
        }
    }

    // ── 최근 보낸 메시지 상호작용 — 항목 탭은 응답 확인, 우클릭은 재편집 발송.
    private void OnRowsTapped(object sender, TappedRoutedEventArgs e)
    {
        // Taps outside any row find no view model and do nothing.
        if (RowOf(e.OriginalSource) is { } row)
        {
            _store!.OpenResponse(row.MessageId);
        }
    }

    private void OnRowsRightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        // Both a row and a UIElement source are needed to anchor the menu at the pointer.
        if (RowOf(e.OriginalSource) is not { } row || e.OriginalSource is not UIElement source)
        {
            return;
        }
        // The menu action starts the resend composer without awaiting it.
        HistoryRowMenu.Show(source, e.GetPosition(source),
            () => _ = _store!.OpenComposerResendingAsync(row.MessageId));
        // Marked handled so the right tap does not go on to other handlers.
        e.Handled = true;
    }

    private static ViewModels.HistoryRowVm? RowOf(object? source)
    {
        // Walks up the Parent chain from the tapped element and returns the first HistoryRowVm
        // found as a DataContext.
        for (var element = source as FrameworkElement; element is not null;
             element = element.Parent as FrameworkElement)
        {
            if (element.DataContext is ViewModels.HistoryRowVm row)
            {
                return row;
            }
        }
        return null;
    }

    private void OnHeroDetail(object sender, RoutedEventArgs e)
    {
        if (_store!.ActiveAskId is { } id)
        {
            _store.OpenResponse(id);
        }
    }

    private void OnHeroRemind(object sender, RoutedEventArgs e)
    {
        if (_store!.ActiveAskId is { } id)
        {
            _store.OpenRemind(id);
        }
    }

    /// <summary>
    /// Paging only asks the store to move; this view redraws only on the next Render call.
    /// </summary>
    private async void OnPagerPrev(object sender, RoutedEventArgs e) =>
        await _store!.PagerGoAsync(_store.DashboardPager, PagerDirection.Prev);

    private async void OnPagerNext(object sender, RoutedEventArgs e) =>
        await _store!.PagerGoAsync(_store.DashboardPager, PagerDirection.Next);

    private void OnScrollerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The content width follows the scroller but is capped at 760 and never negative: 1000
        // gives 760, 500 gives 500.
        RootPanel.Width = Math.Max(0, Math.Min(e.NewSize.Width, 760));
    }
}
