using TelsaLor.App.Controls;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Local;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Windows.System;
using System.Globalization;
using ColumnDefinition = Microsoft.UI.Xaml.Controls.ColumnDefinition;
using RowDefinition = Microsoft.UI.Xaml.Controls.RowDefinition;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;
using DispatcherQueueTimer = Microsoft.UI.Dispatching.DispatcherQueueTimer;
using FontWeights = Microsoft.UI.Text.FontWeights;
using HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment;
using Thickness = Microsoft.UI.Xaml.Thickness;
using VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment;
using Visibility = Microsoft.UI.Xaml.Visibility;

namespace TelsaLor.App.Pages;

public sealed partial class CalendarPage : Page
{
    /// <summary>
    /// Korean culture used for every localized date and weekday format here, so month and dddd
    /// patterns come out in Korean whatever the system culture is.
    /// </summary>
    private static readonly CultureInfo Ko = CultureInfo.GetCultureInfo("ko-KR");
    /// <summary>
    /// Pixel height of one hour in the week time grid, so a full day column is 24 × 44 = 1056
    /// pixels tall.
    /// </summary>
    private const double HourHeight = 44;
    /// <summary>
    /// Fixed height of a timed to-do block; LayoutDayColumn caps block tops at 1016, which is 1056
    /// − 40, so a late block still ends inside the column.
    /// </summary>
    private const double BlockHeight = 40;
    /// <summary>
    /// Width of the hour-label column that Columns puts before the seven day columns in every
    /// week-view grid.
    /// </summary>
    private const double Gutter = 44;
    /// <summary>
    /// Number of chips a month cell shows before the rest are summed up in a "+N개" link.
    /// </summary>
    private const int MaxChips = 3;
    /// <summary>
    /// Title width the header must keep beside HeaderTools; when it can't, OnHeaderSizeChanged
    /// moves the tools to a second row.
    /// </summary>
    private const double HeaderTitleMinWidth = 150;
    /// <summary>
    /// Upper and lower bounds for the side panel column width in month view.
    /// </summary>
    private const double PanelWidth = 272;
    private const double PanelMinWidth = 228;
    /// <summary>
    /// Below this cell width a month cell switches to tighter padding.
    /// </summary>
    private const double MonthCellMinWidth = 36;
    /// <summary>
    /// Chip width thresholds: the repeat and lunar marks go below 96, the flag and wide padding
    /// below 60, and the text below 30.
    /// </summary>
    private const double ChipMarksMinWidth = 96;
    private const double ChipFlagMinWidth = 60;
    private const double ChipTextMinWidth = 30;

    /// <summary>
    /// Selected day as a local midnight; every assignment comes from a .Date or a first-of-month
    /// value. It drives the selection outline, the side panel and the week the week view shows.
    /// </summary>
    private DateTime _selected;
    /// <summary>
    /// First day of the month shown in month view; Shift, OnToday and OnViewMonth keep it on day 1.
    /// </summary>
    private DateTime _visibleMonth;
    /// <summary>
    /// True only while Render writes toggle states, so the toggles' handlers return early instead
    /// of writing those same values back into CalendarSettings.
    /// </summary>
    private bool _syncing;
    /// <summary>
    /// Minute timer whose tick rebuilds the page, so the today marker and the now line keep up with
    /// the clock.
    /// </summary>
    private DispatcherQueueTimer? _timer;
    /// <summary>
    /// RenderWeek compares the shown week against this and auto-scrolls only when it differs, so
    /// redraws within the same week keep the user's scroll position.
    /// </summary>
    private DateTime? _scrolledWeekStart;   // 주간 시작
    /// <summary>
    /// Kept in a field because an anonymous handler can only be removed by passing the same
    /// delegate instance in OnNavigatedFrom.
    /// </summary>
    private EventHandler? _settingsHandler;
    /// <summary>
    /// Trimmed search text; empty means every item matches. Items that miss are dimmed, never
    /// hidden.
    /// </summary>
    private string _query = "";
    /// <summary>
    /// Month cell borders keyed by local midnight date and rebuilt on each RenderMonth; SelectDay
    /// uses it to restyle two cells without a full redraw.
    /// </summary>
    private readonly Dictionary<DateTime, Border> _cellBorders = new();

    public CalendarPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Each navigation to the page starts on today with the month anchored to its first day;
        // Render runs once before any event is subscribed, so the first frame doesn't wait for
        // one.
        var today = DateTime.Now.Date;
        _selected = today;
        _visibleMonth = new DateTime(today.Year, today.Month, 1);
        Render();

        // Both handlers enqueue Render on the dispatcher instead of calling it, so a change raised
        // on another thread still draws on the UI thread.
        AppServices.Store.Changed += OnStoreChanged;
        _settingsHandler = (_, _) => DispatcherQueue.TryEnqueue(Render);
        CalendarSettings.Changed += _settingsHandler;

        // A dispatcher-queue timer ticks on the UI thread, so Tick can call Render directly.
        _timer = DispatcherQueue.CreateTimer();
        _timer.Interval = TimeSpan.FromMinutes(1);
        _timer.Tick += (_, _) => Render();
        _timer.Start();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        // Removes the same handlers and stops the timer so the page isn't redrawn while not shown;
        // the null check covers a settings handler that was never created.
        AppServices.Store.Changed -= OnStoreChanged;
        if (_settingsHandler is not null) CalendarSettings.Changed -= _settingsHandler;
        _timer?.Stop();
    }

    private void OnStoreChanged(object? sender, EventArgs e) => DispatcherQueue.TryEnqueue(Render);

    // ── 레이아웃 ───────────────────────────────────────────

    private void OnMonthRootSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Panel width follows the root width minus fixed amounts, clamped to [PanelMinWidth,
        // PanelWidth]. Example: a 400-pixel root gives 145, raised to 228; a 600-pixel root gives
        // 345, capped at 272.
        var width = Math.Clamp(e.NewSize.Width - 1 - 2 - 252, PanelMinWidth, PanelWidth);
        // The half-pixel tolerance skips reassigning an equal width, which would only start
        // another layout pass.
        if (Math.Abs(PanelColumn.Width.Value - width) > 0.5)
        {
            PanelColumn.Width = new GridLength(width);
        }
    }

    private void OnHeaderSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Measuring with infinite space gives the tools' natural one-line width, whatever column
        // they currently sit in.
        HeaderTools.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
        // Stacked when the content width can't hold the tools, the column gap and 150 pixels of
        // title. Example: width 500 with 12-pixel padding on each side leaves 476, while tools of
        // 320 plus spacing 8 plus 150 need 478, so the tools stack.
        var stacked = e.NewSize.Width - HeaderGrid.Padding.Left - HeaderGrid.Padding.Right
            < HeaderTools.DesiredSize.Width + HeaderGrid.ColumnSpacing + HeaderTitleMinWidth;
        // Stacked tools go to row 1, spanning both columns and left-aligned; otherwise they sit in
        // row 0, column 1, stretched.
        Grid.SetRow(HeaderTools, stacked ? 1 : 0);
        Grid.SetColumn(HeaderTools, stacked ? 0 : 1);
        Grid.SetColumnSpan(HeaderTools, stacked ? 2 : 1);
        HeaderTools.HorizontalAlignment = stacked ? HorizontalAlignment.Left : HorizontalAlignment.Stretch;
    }

    // ── 기간 ───────────────────────────────────────────────

    private bool IsWeek => CalendarSettings.View == "week";

    /// <summary>지금 표시할 기간 [시작, 끝). 달력은 앞뒤 주를 버리지 않고 그대로 가져온다.</summary>
    private (DateTimeOffset Start, DateTimeOffset End) Range()
    {
        // Returns a half-open range [Start, End). Week view uses the week containing _selected.
        // Month view spans the whole MonthGrid, including leading and trailing days of
        // neighbouring months, so those cells get chips too.
        if (IsWeek)
        {
            return CalendarCalc.WeekRange(Local(_selected), CalendarSettings.WeekStart);
        }
        var grid = CalendarCalc.MonthGrid(_visibleMonth.Year, _visibleMonth.Month, CalendarSettings.WeekStart);
        // End is the day after the last grid cell, so the half-open range still includes that last
        // cell.
        return (grid[0].Date, grid[^1].Date.AddDays(1));
    }

    /// <summary>
    /// Uses the offset in effect on that particular date, so days on either side of a
    /// daylight-saving change each get their own offset.
    /// </summary>
    private static DateTimeOffset Local(DateTime day) => new(day, TimeZoneInfo.Local.GetUtcOffset(day));

    private bool Matches(CalendarDayItem item)
    {
        // An empty query matches everything; otherwise matching is an ordinal, case-insensitive
        // substring test.
        if (_query.Length == 0) return true;
        // D-days are matched on title only; to-dos also on notes, where null notes count as no
        // match.
        if (item.DDay is { } d) return d.Item.Title.Contains(_query, StringComparison.OrdinalIgnoreCase);
        var todo = item.Todo!.Item;
        return todo.Title.Contains(_query, StringComparison.OrdinalIgnoreCase)
            || (todo.Notes?.Contains(_query, StringComparison.OrdinalIgnoreCase) ?? false);
    }

    // ── 그리기 ─────────────────────────────────────────────

    private void Render()
    {
        // now is captured once and passed down, so every chip, block and the now line in one
        // redraw agree on the same instant.
        var now = DateTimeOffset.Now;
        var today = now.Date;

        var (start, end) = Range();
        // A filter that is off gives an empty list, so the counts and the day lookups below work
        // unchanged.
        var ddays = CalendarSettings.ShowDDay
            ? CalendarCalc.DDayOccurrences(DDayService.All(), start, end)
            : Array.Empty<CalendarDDayOccurrence>();
        var todos = CalendarSettings.ShowTodo
            ? CalendarCalc.TodoEntries(TodoService.All(), start, end, CalendarSettings.ShowDone)
            : Array.Empty<CalendarTodoEntry>();

        // Setting IsChecked raises the toggles' handlers; _syncing makes them return so this sync
        // doesn't write back into CalendarSettings.
        _syncing = true;
        ViewMonthToggle.IsChecked = !IsWeek;
        ViewWeekToggle.IsChecked = IsWeek;
        FilterDDay.IsChecked = CalendarSettings.ShowDDay;
        FilterTodo.IsChecked = CalendarSettings.ShowTodo;
        FilterDone.IsChecked = CalendarSettings.ShowDone;
        _syncing = false;

        // The week title uses End minus one day because End is exclusive; a range from the 3rd up
        // to, not including, the 10th is titled with the 3rd and the 9th.
        var title = IsWeek
            ? $"{start.ToLocalTime():M월 d일}" + " – " + $"{end.AddDays(-1).ToLocalTime():M월 d일}"
            : _visibleMonth.ToString("yyyy년 M월", Ko);
        // These counts cover the whole fetched range, including out-of-month cells in month view,
        // and ignore the search query.
        SubtitleText.Text = $"{title} · 디데이 {ddays.Count} · 할 일 {todos.Count}";

        MonthRoot.Visibility = IsWeek ? Visibility.Collapsed : Visibility.Visible;
        WeekRoot.Visibility = IsWeek ? Visibility.Visible : Visibility.Collapsed;

        // The side panel is only filled in month view; week view has no selected-day panel.
        if (IsWeek)
        {
            RenderWeek(ddays, todos, today, now);
        }
        else
        {
            RenderMonth(ddays, todos, today, now);
            RenderPanel(ddays, todos, today, now);
        }
    }

    private IReadOnlyList<CalendarDayItem> ItemsOn(IReadOnlyList<CalendarDDayOccurrence> ddays,
        IReadOnlyList<CalendarTodoEntry> todos, DateTime day)
    {
        // Turns the local midnight into a DateTimeOffset with that day's offset before asking
        // CalendarCalc.DayItems for the day's items.
        return CalendarCalc.DayItems(ddays, todos, Local(day));
    }

    private static string[] WeekdayNames(CalendarWeekStart weekStart)
    {
        // Listed from Sunday at index 0; a non-zero week start shifts the list by one. Example:
        // with a non-zero start, i = 6 gives (1 + 6) % 7 = 0, so the Sunday name comes last.
        string[] names = ["일", "월", "화", "수", "목", "금", "토"];
        var startIdx = (int)weekStart != 0 ? 1 : 0;
        return Enumerable.Range(0, 7).Select(i => names[(startIdx + i) % 7]).ToArray();
    }

    private static Brush WeekdayBrush(DayOfWeek dow, string mutedKey)
    {
        // Saturday and Sunday get fixed attention and critical theme brushes; other days use the
        // key the caller passes, so headers and day numbers can use different tones.
        var key = dow switch
        {
            DayOfWeek.Saturday => "SystemFillColorAttentionBrush",
            DayOfWeek.Sunday => "SystemFillColorCriticalBrush",
            _ => mutedKey,
        };
        return (Brush)ThemeRes.Current[key];
    }

    // ── 월 ────────────────────────────────────────────────

    private void RenderMonth(IReadOnlyList<CalendarDDayOccurrence> ddays, IReadOnlyList<CalendarTodoEntry> todos, DateTime today, DateTimeOffset now)
    {
        // Rebuilds the whole month each call: the weekday header, the row and column definitions,
        // and one Border per grid cell placed at column i % 7, row i / 7. The row count comes from
        // the cell count, e.g. 35 cells give 5 rows and 42 give 6.
        var weekStart = CalendarSettings.WeekStart;
        var grid = CalendarCalc.MonthGrid(_visibleMonth.Year, _visibleMonth.Month, weekStart);
        var rows = grid.Count / 7;

        // 요일 머리
        WeekdayHeader.Children.Clear();
        // Columns are recreated along with the children so a changed week start can't leave stale
        // headers behind.
        WeekdayHeader.ColumnDefinitions.Clear();
        var names = WeekdayNames(weekStart);
        for (var i = 0; i < 7; i++)
        {
            WeekdayHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Same rotation as WeekdayNames, turned into a DayOfWeek for the weekend colors; it
            // must stay in step with that method's index so each name gets its own color.
            var dow = (DayOfWeek)((((int)weekStart != 0 ? 1 : 0) + i) % 7);
            var tb = new TextBlock
            {
                Text = names[i],
                FontSize = 11,
                FontWeight = FontWeights.SemiBold,
                Foreground = WeekdayBrush(dow, "TextFillColorSecondaryBrush"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0),
            };
            AutomationProperties.SetAutomationId(tb, $"CalendarHeader-{i}");
            Grid.SetColumn(tb, i);
            WeekdayHeader.Children.Add(tb);
        }

        // 격자
        MonthGrid.Children.Clear();
        // Cleared together with the grid so SelectDay never restyles a border from an earlier
        // render.
        _cellBorders.Clear();
        MonthGrid.RowDefinitions.Clear();
        MonthGrid.ColumnDefinitions.Clear();
        for (var c = 0; c < 7; c++)
        {
            MonthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }
        for (var r = 0; r < rows; r++)
        {
            MonthGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        }

        var divider = (Brush)ThemeRes.Current["DividerStrokeColorDefaultBrush"];

        for (var i = 0; i < grid.Count; i++)
        {
            var cell = grid[i];
            // Cells carry offsets; keys and comparisons use the local calendar date so they line
            // up with _selected and today.
            var day = cell.Date.ToLocalTime().Date;
            var items = ItemsOn(ddays, todos, day);

            var isToday = day == today;
            var isSelected = day == _selected;

            var inner = new StackPanel { Spacing = 3 };
            var number = new TextBlock
            {
                Text = day.Day.ToString(CultureInfo.InvariantCulture),
                FontSize = 12,
                FontWeight = isToday ? FontWeights.Bold : FontWeights.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            // Today's number sits on a filled accent pill; other days show a plain number, in the
            // tertiary color when outside the visible month.
            if (isToday)
            {
                number.Foreground = (Brush)ThemeRes.Current["TextOnAccentFillColorPrimaryBrush"];
                inner.Children.Add(new Border
                {
                    Width = 22, Height = 20, CornerRadius = new CornerRadius(10),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Background = (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"],
                    Child = number,
                });
            }
            else
            {
                number.HorizontalAlignment = HorizontalAlignment.Left;
                // Same 20-pixel height as the today pill, so chips start at the same height in
                // every cell.
                number.Height = 20;
                number.Foreground = cell.InMonth
                    ? WeekdayBrush(day.DayOfWeek, "TextFillColorPrimaryBrush")
                    : (Brush)ThemeRes.Current["TextFillColorTertiaryBrush"];
                inner.Children.Add(number);
            }

            // Items keep the order DayItems returns; only the first MaxChips become chips.
            foreach (var chip in items.Take(MaxChips))
            {
                inner.Children.Add(Chip(chip, today, now));
            }
            // Example: a day with 5 items shows 3 chips and "+2개".
            if (items.Count > MaxChips)
            {
                var more = new HyperlinkButton
                {
                    Content = $"+{items.Count - MaxChips}개",
                    FontSize = 10.5,
                    Padding = new Thickness(6, 0, 6, 0),
                    Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
                };
                AutomationProperties.SetAutomationId(more, $"CalendarMore-{day:yyyy-MM-dd}");
                // The link selects the day and does a full Render, so the side panel then lists
                // every item of that day.
                more.Click += (_, _) => { _selected = day; Render(); };
                inner.Children.Add(more);
            }

            // Only the right and bottom edges are drawn, so neighbouring cells share a single
            // divider line.
            var border = new Border
            {
                Padding = new Thickness(6, 6, 6, 4),
                BorderThickness = new Thickness(0, 0, 1, 1),
                BorderBrush = divider,
                Background = cell.InMonth
                    ? (Brush)ThemeRes.Current["CardBackgroundFillColorDefaultBrush"]
                    : new SolidColorBrush(Colors.Transparent),
                Child = inner,
            };
            // The selected cell gets a full accent outline; SelectDay restores exactly the
            // unselected thickness and brush set above, so the two places must match.
            if (isSelected)
            {
                border.BorderThickness = new Thickness(1.5);
                border.BorderBrush = (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"];
            }
            border.SizeChanged += (_, e) =>
            {
                // Narrow cells get smaller padding; comparing first avoids reassigning an equal
                // Thickness on every resize.
                var pad = e.NewSize.Width < MonthCellMinWidth ? new Thickness(2, 5, 2, 3) : new Thickness(6, 6, 6, 4);
                if (border.Padding != pad) border.Padding = pad;
            };
            AutomationProperties.SetAutomationId(border, $"CalendarCell-{day:yyyy-MM-dd}");
            // Screen-reader name is the Korean long date, followed by the item count when there is
            // at least one.
            AutomationProperties.SetName(border, day.ToString("M월 d일 dddd", Ko)
                + (items.Count > 0 ? $" · {items.Count}건" : ""));
            // Keyed in the same local-midnight form as _selected, so SelectDay can find both the
            // old and the new cell.
            _cellBorders[day] = border;

            // 한 번 누르면 그 날을 고르고, 두 번 누르면 그 날에 새 할 일.
            border.Tapped += (_, _) => SelectDay(day, ddays, todos, today, now);
            // Marked handled so the double tap doesn't travel further up; the returned task is
            // discarded, so the handler returns while the dialog is still open.
            border.DoubleTapped += (_, e) => { e.Handled = true; _ = AddTodo(day, null); };

            Grid.SetColumn(border, i % 7);
            Grid.SetRow(border, i / 7);
            MonthGrid.Children.Add(border);
        }
    }

    private void SelectDay(DateTime day, IReadOnlyList<CalendarDDayOccurrence> ddays,
        IReadOnlyList<CalendarTodoEntry> todos, DateTime today, DateTimeOffset now)
    {
        // A single tap restyles only the old and new cells and refreshes the panel, instead of a
        // full rebuild. It reuses the lists captured by the last RenderMonth.
        var divider = (Brush)ThemeRes.Current["DividerStrokeColorDefaultBrush"];
        // TryGetValue tolerates a selected day that has no cell in the current grid.
        if (_cellBorders.TryGetValue(_selected, out var prev))
        {
            prev.BorderThickness = new Thickness(0, 0, 1, 1);
            prev.BorderBrush = divider;
        }
        _selected = day;
        if (_cellBorders.TryGetValue(day, out var cur))
        {
            cur.BorderThickness = new Thickness(1.5);
            cur.BorderBrush = (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"];
        }
        RenderPanel(ddays, todos, today, now);
    }

    private void RenderPanel(IReadOnlyList<CalendarDDayOccurrence> ddays, IReadOnlyList<CalendarTodoEntry> todos, DateTime today, DateTimeOffset now)
    {
        // Splits the selected day's items into D-days and to-dos for the two lists; PanelEmpty
        // shows only when the day has no items at all.
        var items = ItemsOn(ddays, todos, _selected);
        PanelDay.Text = $"{_selected.Day}일";
        PanelWeekday.Text = _selected.ToString("dddd", Ko);
        PanelTodayBadge.Visibility = _selected == today ? Visibility.Visible : Visibility.Collapsed;

        var dayDDays = items.Where(i => i.DDay is not null).Select(i => i.DDay!).ToList();
        var dayTodos = items.Where(i => i.Todo is not null).Select(i => i.Todo!).ToList();

        PanelEmpty.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        PanelDDayLabel.Visibility = dayDDays.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // Each occurrence passes its own Date, so several occurrences of one D-day each carry
        // their own date.
        PanelDDays.ItemsSource = dayDDays.Select(o => DDayRow.From(o.Item, now, null, o.Date)).ToList();
        PanelTodoLabel.Visibility = dayTodos.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // The remaining count skips done to-dos; with ShowDone on, a day with 3 to-dos, 1 of them
        // done, reads "할 일 · 2 남음".
        PanelTodoLabel.Text = $"할 일 · {dayTodos.Count(e => !e.Item.Done)} 남음";
        PanelTodos.ItemsSource = dayTodos.Select(e => TodoRow.From(e.Item, now, null)).ToList();
    }

    // ── 칩(줄) ──────────────────────────────────────────────

    private Border Chip(CalendarDayItem item, DateTime today, DateTimeOffset now)
    {
        // Builds a 19-pixel row: column 0 holds the D-day flag or the to-do check button, column 1
        // the trimmed text, and columns 2 and 3 the optional repeat and lunar marks. Both kinds
        // get a context menu and a double-tap editor, and SizeChanged handlers drop parts as the
        // chip narrows.
        void Put(Grid grid, FrameworkElement el, int col) { Grid.SetColumn(el, col); grid.Children.Add(el); }

        Grid row = new()
        {
            ColumnSpacing = 4,
            VerticalAlignment = VerticalAlignment.Center,
        };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var border = new Border
        {
            Height = 19,
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(5, 0, 6, 0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Child = row,
        };
        var menu = new MenuFlyout();

        var text = new TextBlock { FontSize = 11, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };

        if (item.DDay is { } occ)
        {
            var d = occ.Item;
            // days is zero on the occurrence day. isToday uses that count while isPast compares
            // local dates, so accent styling and dimming are decided separately.
            var days = DDayCalc.Days(occ.Date, now);
            var isToday = days == 0;
            var isPast = occ.Date.ToLocalTime().Date < today; // 지난 날짜
            var fg = (Brush)ThemeRes.Current[isToday ? "TextOnAccentFillColorPrimaryBrush" : "AccentTextFillColorPrimaryBrush"];
            border.Background = isToday
                ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"]
                : (Brush)ThemeRes.Current["DDayHeroBackgroundBrush"];
            // Past occurrences drop to 0.55 opacity; a search miss further down multiplies again,
            // e.g. 0.55 × 0.3 = 0.165.
            border.Opacity = isPast ? 0.55 : 1;

            var flag = Glyph("M5 11.25V3.75H15.0355L12.6164 7.1367C12.4612 7.354 12.4612 7.646 12.6164 7.8633L15.0355 11.25H5ZM5 12.5H16.25C16.7584 12.5 17.054 11.9254 16.7586 11.5117L13.8931 7.5L16.7586 3.4883C17.054 3.0746 16.7584 2.5 16.25 2.5H4.375C4.0298 2.5 3.75 2.7798 3.75 3.125V16.875C3.75 17.2201 4.0298 17.5 4.375 17.5C4.7202 17.5 5 17.2201 5 16.875V12.5Z", 9, fg);
            Put(row, flag, 0);

            // Title, then the DDayCalc label, then " · N번째" only when the occurrence has an
            // ordinal.
            text.Text = d.Title + " " + DDayCalc.Label(days) + (occ.Ordinal is { } ord ? $" · {ord}번째" : "");
            text.Foreground = fg;
            if (isToday) text.FontWeight = FontWeights.SemiBold;
            Put(row, text, 1);

            // The marks are collected so one SizeChanged handler can hide them together.
            var displayItems = new List<FrameworkElement>();
            if (d.IsRepeating)
            {
                var rep = Glyph("M8.9331 0.8081C9.1771 0.564 9.5729 0.564 9.8169 0.8081L11.6919 2.6831C11.936 2.9271 11.936 3.3229 11.6919 3.5669L9.8169 5.4419C9.5729 5.686 9.1771 5.686 8.9331 5.4419C8.689 5.1979 8.689 4.8021 8.9331 4.5581L9.7356 3.7555C6.4065 3.894 3.75 6.6368 3.75 10C3.75 11.96 4.6515 13.709 6.0648 14.8559C6.3328 15.0734 6.3738 15.467 6.1563 15.735C5.9388 16.003 5.5452 16.044 5.2772 15.8265C3.5839 14.4524 2.5 12.3526 2.5 10C2.5 5.9431 5.7211 2.6385 9.7454 2.5042L8.9331 1.6919C8.689 1.4479 8.689 1.0521 8.9331 0.8081ZM13.8438 4.265C14.0613 3.997 14.4549 3.956 14.7229 4.1735C16.4161 5.5476 17.5 7.6474 17.5 10C17.5 14.0569 14.2789 17.3615 10.2546 17.4958L11.0669 18.308C11.311 18.5521 11.311 18.9479 11.0669 19.192C10.8229 19.436 10.4271 19.436 10.1831 19.192L8.3081 17.317C8.1908 17.1998 8.125 17.0407 8.125 16.875C8.125 16.7093 8.1908 16.5502 8.3081 16.433L10.1831 14.558C10.4271 14.314 10.8229 14.314 11.0669 14.558C11.311 14.8021 11.311 15.1979 11.0669 15.442L10.2644 16.2445C13.5935 16.106 16.25 13.3633 16.25 10C16.25 8.04 15.3485 6.291 13.9352 5.1441C13.6671 4.9266 13.6262 4.533 13.8438 4.265Z", 9, fg);
                displayItems.Add(rep);
                Put(row, rep, 2);
            }
            if (d.IsLunar)
            {
                var lunar = Glyph("M12.5 2.5C8.36 2.5 5 5.86 5 10C5 14.14 8.36 17.5 12.5 17.5C14.6 17.5 16.5 16.63 17.86 15.23C13.47 15.96 9.38 12.78 9.38 8.33C9.38 6.2 10.3 4.31 11.73 3.01C12 2.77 12.25 2.6 12.5 2.5Z", 9, fg);
                displayItems.Add(lunar);
                Put(row, lunar, 3);
            }
            // Below 96 pixels both marks go and below 60 the flag goes too; a 70-pixel chip keeps
            // the flag but drops the marks.
            border.SizeChanged += (_, e) =>
            {
                var w = e.NewSize.Width;
                foreach (var ele in displayItems) ele.Visibility = w >= ChipMarksMinWidth ? Visibility.Visible : Visibility.Collapsed;
                flag.Visibility = w >= ChipFlagMinWidth ? Visibility.Visible : Visibility.Collapsed;
            };

            AutomationProperties.SetAutomationId(border, "CalendarChip-" + d.Id);
            AutomationProperties.SetName(border, d.Title + " " + DDayCalc.Label(days));

            // The menu's edit and a double tap open the same dialog on the existing D-day; delete
            // goes through Confirm first.
            menu.Items.Add(MenuItem("편집", Pencil, () => _ = DDayEditDialog.ShowAsync(XamlRoot, d, false)));
            menu.Items.Add(MenuItem("삭제", Trash, () => _ = ConfirmDeleteDDay(d)));

            // Handled stops the event from bubbling to the month cell, whose own double tap would
            // otherwise open a new to-do for that day.
            border.DoubleTapped += async (_, e) =>
            {
                e.Handled = true;
                await DDayEditDialog.ShowAsync(XamlRoot, d, false);
            };
        }
        else
        {
            var entry = item.Todo!;
            var t = entry.Item;
            // Overdue turns the text and the check ring to the critical color; Done adds 0.5
            // opacity and a strikethrough.
            var overdue = TodoCalc.IsOverdue(t, now);
            var fg = (Brush)ThemeRes.Current[overdue ? "SystemFillColorCriticalBrush" : "TextFillColorPrimaryBrush"];
            border.Background = (Brush)ThemeRes.Current["SubtleFillColorSecondaryBrush"];
            border.Opacity = t.Done ? 0.5 : 1;

            Put(row, CheckButton(t, overdue), 0);

            // The time prefix appears only when the entry has a time and a due date, in invariant
            // H:mm, e.g. "9:05 ". An important open to-do adds "! ", giving "9:05 ! Title".
            var time = entry.HasTime && t.DueAt is { } dueAt ? dueAt.ToLocalTime().ToString("H:mm", CultureInfo.InvariantCulture) + " " : "";
            var bang = t.Important && !t.Done ? "! " : "";
            text.Text = time + bang + t.Title;
            text.Foreground = fg;
            if (t.Done) text.TextDecorations = Windows.UI.Text.TextDecorations.Strikethrough;
            Put(row, text, 1);

            AutomationProperties.SetAutomationId(border, "CalendarChip-" + t.Id);
            AutomationProperties.SetName(border, text.Text + (t.Done ? " (완료됨)" : ""));

            // The toggle item's label and icon reflect Done as it was when the chip was built.
            menu.Items.Add(MenuItem(t.Done ? "완료 취소" : "완료", t.Done ? UndoCheck : Check, () => TodoService.ToggleDone(t)));
            menu.Items.Add(MenuItem("편집", Pencil, () => _ = TodoEditDialog.ShowAsync(XamlRoot, t, false)));
            menu.Items.Add(MenuItem("삭제", Trash, () => _ = ConfirmDeleteTodo(t)));

            border.DoubleTapped += async (_, ev) =>
            {
                ev.Handled = true;
                await TodoEditDialog.ShowAsync(XamlRoot, t, false);
            };
        }

        // Width rules shared by both kinds: text disappears below 30 pixels and padding tightens
        // below 60, so a 40-pixel chip shows text with 3/2 padding.
        border.SizeChanged += (_, e) =>
        {
            var w = e.NewSize.Width;
            text.Visibility = w >= ChipTextMinWidth ? Visibility.Visible : Visibility.Collapsed;
            var pad = w < ChipFlagMinWidth ? new Thickness(3, 0, 2, 0) : new Thickness(5, 0, 6, 0);
            if (border.Padding != pad) border.Padding = pad;
        };

        // Search misses keep their place but drop to 30% of their current opacity; a done to-do
        // that misses ends at 0.15.
        if (!Matches(item)) border.Opacity *= 0.3;

        border.ContextFlyout = menu;
        return border;
    }

    private static Button CheckButton(LocalTodo t, bool overdue)
    {
        // A 14-pixel transparent button with no padding or border, so only its content shows.
        var button = new Button { Width = 14, Height = 14, Padding = new Thickness(0), BorderThickness = new Thickness(0), Background = new SolidColorBrush(Colors.Transparent), VerticalAlignment = VerticalAlignment.Center };

        object inner;
        // A done item shows the check glyph in the accent color; an open one shows a 10-pixel
        // ring, in the critical color when overdue.
        if (t.Done)
        {
            inner = Glyph("M1.25 10C1.25 5.1675 5.1675 1.25 10 1.25C14.8325 1.25 18.75 5.1675 18.75 10C18.75 14.8325 14.8325 18.75 10 18.75C5.1675 18.75 1.25 14.8325 1.25 10ZM13.567 8.5669C13.811 8.3229 13.811 7.9271 13.567 7.6831C13.3229 7.439 12.9271 7.439 12.683 7.6831L9.0625 11.3036L7.3169 9.5581C7.0729 9.314 6.6771 9.314 6.4331 9.5581C6.189 9.8021 6.189 10.1979 6.4331 10.4419L8.6206 12.6295C8.8646 12.8735 9.2604 12.8735 9.5044 12.6295L13.567 8.5669Z", 11,
                (Brush)ThemeRes.Current["AccentTextFillColorPrimaryBrush"]);
        }
        else
        {
            inner = new Microsoft.UI.Xaml.Shapes.Ellipse
            {
                Width = 10, Height = 10, StrokeThickness = 1.5,
                Stroke = (Brush)ThemeRes.Current[overdue ? "SystemFillColorCriticalBrush" : "TextFillColorSecondaryBrush"],
            };
        }
        button.Content = inner;
        AutomationProperties.SetName(button, t.Done ? t.Title + " 완료 취소" : t.Title + " 완료");
        ToolTipService.SetToolTip(button, t.Done ? "완료 취소" : "완료");
        button.Click += (_, _) => TodoService.ToggleDone(t);
        return button;
    }

    // ── 아이콘 ─────────────────────────────────────────────

    private const string Pencil = "M17.795 2.2051C16.5154 0.9255 14.4406 0.9255 13.1611 2.2051L3.3215 12.0446C2.8538 12.5124 2.5203 13.0971 2.3558 13.7378L1.2696 17.9696C1.2147 18.1836 1.2769 18.4108 1.4331 18.567C1.5893 18.7231 1.8164 18.7853 2.0304 18.7304L6.2622 17.6441C6.9029 17.4797 7.4877 17.1463 7.9554 16.6785L17.795 6.839C19.0745 5.5593 19.0745 3.4847 17.795 2.2051ZM14.045 3.089C14.8364 2.2975 16.1196 2.2975 16.911 3.089C17.7025 3.8804 17.7025 5.1636 16.911 5.9551L15.9375 6.9286L13.0714 4.0625L14.045 3.089ZM12.1875 4.9464L15.0536 7.8125L7.0715 15.7946C6.7621 16.104 6.3753 16.3246 5.9515 16.4334L2.7431 17.2569L3.5666 14.0485C3.6754 13.6248 3.896 13.2379 4.2054 12.9285L12.1875 4.9464Z";
    private const string Trash = "M8.75 3.75H11.25C11.25 3.0596 10.6903 2.5 10 2.5C9.3097 2.5 8.75 3.0596 8.75 3.75ZM7.5 3.75C7.5 2.3693 8.6193 1.25 10 1.25C11.3807 1.25 12.5 2.3693 12.5 3.75H17.5C17.8451 3.75 18.125 4.0298 18.125 4.375C18.125 4.7202 17.8451 5 17.5 5H16.7955L15.2891 16.0472C15.078 17.5956 13.7555 18.75 12.1928 18.75H7.8072C6.2445 18.75 4.922 17.5956 4.7109 16.0472L3.2044 5H2.5C2.1548 5 1.875 4.7202 1.875 4.375C1.875 4.0298 2.1548 3.75 2.5 3.75H7.5ZM8.75 8.125C8.75 7.7798 8.4702 7.5 8.125 7.5C7.7798 7.5 7.5 7.7798 7.5 8.125V14.375C7.5 14.7201 7.7798 15 8.125 15C8.4702 15 8.75 14.7201 8.75 14.375V8.125ZM11.875 7.5C12.2202 7.5 12.5 7.7798 12.5 8.125V14.375C12.5 14.7201 12.2202 15 11.875 15C11.5298 15 11.25 14.7201 11.25 14.375V8.125C11.25 7.7798 11.5298 7.5 11.875 7.5ZM5.9494 15.8784C6.0761 16.8074 6.8696 17.5 7.8072 17.5H12.1928C13.1304 17.5 13.9239 16.8074 14.0506 15.8784L15.534 5H4.466L5.9494 15.8784Z";
    private const string Check = "M17.3299 4.5689C17.5666 4.8201 17.5549 5.2156 17.3036 5.4524L7.3914 14.7948C7.0947 15.0744 6.6289 15.0657 6.3427 14.7754L2.9923 11.3749C2.75 11.1291 2.753 10.7333 2.9988 10.4911C3.2447 10.2488 3.6404 10.2517 3.8827 10.4976L6.8899 13.5497L16.4464 4.5427C16.6975 4.306 17.0931 4.3177 17.3299 4.5689Z";
    private const string UndoCheck = "M3.75 3.125C3.75 2.7798 4.0298 2.5 4.375 2.5C4.7202 2.5 5 2.7798 5 3.125V7.9283L8.9638 3.9645C10.9164 2.0118 14.0823 2.0118 16.0349 3.9645C17.9875 5.9171 17.9875 9.0829 16.0349 11.0355L9.7535 17.317C9.5094 17.561 9.1137 17.561 8.8696 17.317C8.6255 17.0729 8.6255 16.6771 8.8696 16.433L15.151 10.1517C16.6155 8.6872 16.6155 6.3128 15.151 4.8483C13.6865 3.3839 11.3122 3.3839 9.8477 4.8483L5.946 8.75H10.625C10.9702 8.75 11.25 9.0298 11.25 9.375C11.25 9.7202 10.9702 10 10.625 10H4.5C4.0858 10 3.75 9.6642 3.75 9.25V3.125Z";

    /// <summary>
    /// The path data is laid out on a 20 × 20 box, and the Viewbox scales it to size; 9 gives a
    /// 0.45 scale. The data string is parsed as XAML geometry markup at run time through
    /// XamlBindingHelper.
    /// </summary>
    private static Viewbox Glyph(string data, double size, Brush fg)
    {
        var box = new Viewbox { Width = size, Height = size, VerticalAlignment = VerticalAlignment.Center };
        box.Child = new PathIcon
        {
            Width = 20,
            Height = 20,
            Foreground = fg,
            Data = (Geometry)XamlBindingHelper.ConvertValue(typeof(Geometry), data),
        };
        return box;
    }

    /// <summary>
    /// Wraps an action in a menu item whose path icon is parsed the same way as Glyph, but left
    /// unscaled.
    /// </summary>
    private static MenuFlyoutItem MenuItem(string text, string icon, Action action)
    {
        var item = new MenuFlyoutItem
        {
            Text = text,
            Icon = new PathIcon { Data = (Geometry)XamlBindingHelper.ConvertValue(typeof(Geometry), icon) },
        };
        item.Click += (_, _) => action();
        return item;
    }

    // ── 시간표 ──────────────────────────────────────────────

    private void RenderWeek(IReadOnlyList<CalendarDDayOccurrence> ddays, IReadOnlyList<CalendarTodoEntry> todos, DateTime today, DateTimeOffset now)
    {
        // Rebuilds three aligned grids for the week containing _selected: DayStrip headers, the
        // AllDayBand of D-days and untimed to-dos, and the 24-hour TimeGrid. All use Columns, so
        // they share the Gutter column plus seven equal columns, with day i in column i + 1.
        var (start, _) = CalendarCalc.WeekRange(Local(_selected), CalendarSettings.WeekStart);
        // Local midnights counted from the week start, matching the form of today and of ItemsOn's
        // day argument.
        var days = Enumerable.Range(0, 7).Select(i => start.ToLocalTime().Date.AddDays(i)).ToArray();

        void Columns(Grid host)
        {
            host.ColumnDefinitions.Clear();
            host.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Gutter) });
            for (var i = 0; i < 7; i++) host.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }

        var divider = (Brush)ThemeRes.Current["DividerStrokeColorDefaultBrush"];
        var accent = (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"];
        var todayWash = (Brush)ThemeRes.Current["DDayHeroBackgroundBrush"];

        // 요일 머리
        DayStrip.Children.Clear();
        Columns(DayStrip);
        for (var i = 0; i < 7; i++)
        {
            var day = days[i];
            var isToday = day == today;
            var stack = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Spacing = 1 };
            stack.Children.Add(new TextBlock
            {
                Text = isToday ? day.ToString("ddd", Ko) + " · 오늘" : day.ToString("ddd", Ko),
                FontSize = 10.5,
                FontWeight = FontWeights.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
                Foreground = isToday ? (Brush)ThemeRes.Current["AccentTextFillColorPrimaryBrush"] : WeekdayBrush(day.DayOfWeek, "TextFillColorSecondaryBrush"),
            });
            var number = new TextBlock
            {
                Text = day.Day.ToString(CultureInfo.InvariantCulture),
                FontSize = 18,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                Foreground = isToday ? (Brush)ThemeRes.Current["TextOnAccentFillColorPrimaryBrush"] : WeekdayBrush(day.DayOfWeek, "TextFillColorPrimaryBrush"),
            };
            if (isToday)
            {
                stack.Children.Add(new Border
                {
                    MinWidth = 28, Height = 26, CornerRadius = new CornerRadius(13), Padding = new Thickness(4, 0, 4, 0),
                    Background = accent, Child = number, HorizontalAlignment = HorizontalAlignment.Center,
                });
            }
            else
            {
                stack.Children.Add(number);
            }
            var cell = new Border
            {
                BorderThickness = new Thickness(1, 0, 0, 0),
                BorderBrush = divider,
                Child = stack,
            };
            AutomationProperties.SetAutomationId(cell, $"CalendarWeekDay-{day:yyyy-MM-dd}");
            AutomationProperties.SetName(cell, day.ToString("M월 d일 dddd", Ko) + (isToday ? " · 오늘" : ""));
            Grid.SetColumn(cell, i + 1);
            DayStrip.Children.Add(cell);
        }

        // 종일 줄
        AllDayBand.Children.Clear();
        Columns(AllDayBand);
        // All-day means every D-day plus each to-do without a time; timed to-dos go to the time
        // grid instead.
        var allDay = days.Select(d => ItemsOn(ddays, todos, d).Where(i => i.DDay is not null || !i.Todo!.HasTime).ToList()).ToArray();
        // Band height follows the fullest day, clamped to 1–4 rows of 22 pixels plus 8. A day with
        // 6 items gives 4 × 22 + 8 = 96 and scrolls inside its cell with a hidden scrollbar; an
        // empty week still gets 30.
        var bandHeight = Math.Max(1, Math.Min(4, allDay.Max(l => l.Count)));
        AllDayBand.Height = bandHeight * 22 + 8;
        AllDayBand.Children.Add(new TextBlock
        {
            Text = "종일", FontSize = 10, Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
            HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 6, 0),
        });
        for (var i = 0; i < 7; i++)
        {
            var day = days[i];
            var stack = new StackPanel { Spacing = 3, Padding = new Thickness(4) };
            foreach (var item in allDay[i]) stack.Children.Add(Chip(item, today, now));
            var scroll = new ScrollViewer { Content = stack, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden, HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled };
            var cell = new Border
            {
                BorderThickness = new Thickness(1, 0, 0, 0), BorderBrush = divider,
                Child = scroll,
                Background = day == today ? todayWash : new SolidColorBrush(Colors.Transparent),
            };
            // Double tap on an all-day cell adds an untimed to-do for that day.
            cell.DoubleTapped += (_, e) => { e.Handled = true; _ = AddTodo(day, null); };
            Grid.SetColumn(cell, i + 1);
            AllDayBand.Children.Add(cell);
        }

        // 시간표
        TimeGrid.Children.Clear();
        Columns(TimeGrid);
        // 24 × 44 = 1056 pixels; each hour label sits 2 pixels below its hour line.
        TimeGrid.Height = HourHeight * 24;
        var gutter = new Canvas { Width = Gutter, Height = HourHeight * 24 };
        for (var h = 0; h < 24; h++)
        {
            var lb = new TextBlock { Text = $"{h:00}:00", FontSize = 10, Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"] };
            Canvas.SetTop(lb, h * HourHeight + 2);
            Canvas.SetLeft(lb, 6);
            gutter.Children.Add(lb);
        }
        TimeGrid.Children.Add(gutter);

        // Starts at hour 7, so a week with no timed to-do, or only later ones, scrolls to 7:00;
        // earlier items pull it up.
        var firstTimed = 7;
        for (var i = 0; i < 7; i++)
        {
            var day = days[i];
            var isToday = day == today;
            var canvas = new Canvas
            {
                Height = HourHeight * 24,
                Background = isToday ? todayWash : new SolidColorBrush(Colors.Transparent),
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            var column = new Border
            {
                BorderThickness = new Thickness(1, 0, 0, 0), BorderBrush = divider,
                Child = canvas,
            };
            // Block widths need the canvas's actual width, known only after layout, so
            // LayoutDayColumn runs from SizeChanged and runs again on every resize.
            canvas.SizeChanged += (_, _) => LayoutDayColumn(canvas, day, ddays, todos, today, now, divider, accent);
            // 두 번 누르면 그 자리의 시각을 물려받은 새 할 일
            canvas.DoubleTapped += (_, e) =>
            {
                e.Handled = true;
                // Tap Y divided by HourHeight, truncated and clamped to 0..23; Y = 400 gives 9, so
                // the new to-do starts at 9:00.
                var h = Math.Clamp((int)(e.GetPosition(canvas).Y / HourHeight), 0, 23);
                _ = AddTodo(day, TimeSpan.FromHours(h));
            };
            foreach (var item in ItemsOn(ddays, todos, day))
            {
                // Tracks the earliest local hour among the week's timed due dates.
                if (item.Todo is { HasTime: true } e && e.Item.DueAt is { } due)
                {
                    firstTimed = Math.Min(firstTimed, due.ToLocalTime().Hour);
                }
            }
            Grid.SetColumn(column, i + 1);
            TimeGrid.Children.Add(column);
        }

        var weekStart = days[0];
        // Scrolls only when the week changes; an earliest item at 6:30 gives hour 6 and an offset
        // of 264.
        if (_scrolledWeekStart != weekStart)
        {
            _scrolledWeekStart = weekStart;
            var target = firstTimed * HourHeight;
            // Enqueued at low priority so the rebuilt grid is laid out before ChangeView runs.
            DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
            {
                TimeScroll.ChangeView(null, target, null, disableAnimation: true);
            });
        }
    }

    private void LayoutDayColumn(Canvas canvas, DateTime day, IReadOnlyList<CalendarDDayOccurrence> ddays,
        IReadOnlyList<CalendarTodoEntry> todos, DateTime today, DateTimeOffset now, Brush divider, Brush accent)
    {
        // Redraws the column from scratch on every size change; at zero width there is nothing to
        // place yet.
        canvas.Children.Clear();
        var width = canvas.ActualWidth;
        if (width <= 0) return;

        for (var h = 0; h < 24; h++)
        {
            var line = new Microsoft.UI.Xaml.Shapes.Rectangle { Width = width, Height = 1, Fill = divider, Opacity = 0.6 };
            Canvas.SetTop(line, h * HourHeight);
            canvas.Children.Add(line);
        }

        // Only timed to-dos; D-days and untimed entries live in the all-day band.
        var items = ItemsOn(ddays, todos, day).Where(i => i.Todo is { HasTime: true }).Select(i => i.Todo!).ToList();
        // Items in one group from CalendarCalc.OverlapGroups share the column width side by side.
        foreach (var group in CalendarCalc.OverlapGroups(items, 55))
        {
            var shown = group.Take(3).ToList();
            // Up to three blocks per group, plus one slot for "+N" when there are more. Width 126
            // with 5 items gives 4 columns of (126 − 6) / 4 = 30, so blocks are 28 wide at x = 3,
            // 33 and 63, and "+2" sits at 95.
            var columns = shown.Count + (group.Count > 3 ? 1 : 0);
            var colWidth = (width - 6) / columns;
            for (var i = 0; i < shown.Count; i++)
            {
                var block = TimeBlock(shown[i], now);
                block.Width = Math.Max(10, colWidth - 2);
                Canvas.SetLeft(block, 3 + i * colWidth);
                // Top comes from DueAt, or from the entry Date when there is none, and is capped
                // at 1016 so the 40-pixel block ends inside the 1056-pixel column.
                Canvas.SetTop(block, Math.Min(1016, CalendarCalc.TimeSlot(shown[i].Item.DueAt ?? shown[i].Date, HourHeight)));
                canvas.Children.Add(block);
            }
            if (group.Count > 3)
            {
                var more = new TextBlock
                {
                    Text = $"+{group.Count - 3}",
                    FontSize = 10.5,
                    Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"],
                };
                Canvas.SetLeft(more, 3 + shown.Count * colWidth + 2);
                // The "+N" label sits 12 pixels below the slot of the group's first item.
                Canvas.SetTop(more, Math.Min(1016, CalendarCalc.TimeSlot(group[0].Item.DueAt ?? group[0].Date, HourHeight)) + 12);
                canvas.Children.Add(more);
            }
        }

        // Today's column gets a 2-pixel now line centered on the current time and a 9-pixel dot
        // centered on the column's left edge. Each timer Render rebuilds the canvases, so the line
        // moves with the clock.
        if (day == today)
        {
            var y = CalendarCalc.TimeSlot(now, HourHeight);
            var rule = new Microsoft.UI.Xaml.Shapes.Rectangle { Width = width, Height = 2, Fill = accent };
            AutomationProperties.SetAutomationId(rule, "CalendarNowLine");
            AutomationProperties.SetName(rule, "현재 시각 " + now.ToString("HH:mm", Ko));
            Canvas.SetTop(rule, y - 1);
            canvas.Children.Add(rule);

            var dot = new Microsoft.UI.Xaml.Shapes.Ellipse { Width = 9, Height = 9, Fill = accent };
            Canvas.SetLeft(dot, -4);
            Canvas.SetTop(dot, y - 4.5);
            canvas.Children.Add(dot);
        }
    }

    /// <summary>
    /// Timed block with a 3-pixel left edge and a background chosen by done first, then overdue,
    /// then normal. The title sits over a meta line of due time, source app, reminder and done
    /// marker joined by " · ", e.g. "9:30 · 알림 9:15".
    /// </summary>
    private Border TimeBlock(CalendarTodoEntry e, DateTimeOffset now)
    {
        var t = e.Item;
        var overdue = TodoCalc.IsOverdue(t, now);
        var accentKey = t.Done ? "TextFillColorSecondaryBrush" : overdue ? "SystemFillColorCriticalBrush" : "AccentFillColorDefaultBrush";
        var washKey = t.Done ? "SubtleFillColorSecondaryBrush" : overdue ? "SystemFillColorCriticalBackgroundBrush" : "DDayHeroBackgroundBrush";

        List<string> metaParts = [];
        if (t.DueAt is { } due) metaParts.Add(due.ToLocalTime().ToString("H:mm", CultureInfo.InvariantCulture));
        if (t.SourceAppName is { Length: > 0 }) metaParts.Add(t.SourceAppName!);
        if (t.ReminderAt is { } rem) metaParts.Add("알림 " + rem.ToLocalTime().ToString("H:mm", CultureInfo.InvariantCulture));
        if (t.Done) metaParts.Add("완료");

        var title = new TextBlock { Text = t.Title, FontSize = 11, FontWeight = FontWeights.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis, Foreground = (Brush)ThemeRes.Current[t.Done ? "TextFillColorSecondaryBrush" : overdue ? "SystemFillColorCriticalBrush" : "TextFillColorPrimaryBrush"] };
        if (t.Done) title.TextDecorations = Windows.UI.Text.TextDecorations.Strikethrough;
        var textStack = new StackPanel { Spacing = 1 };
        textStack.Children.Add(title);
        textStack.Children.Add(new TextBlock { Text = string.Join(" · ", metaParts), FontSize = 10, TextTrimming = TextTrimming.CharacterEllipsis, Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"] });

        var inner = new Grid { ColumnSpacing = 4, Padding = new Thickness(6, 3, 4, 3) };
        inner.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        var check = CheckButton(t, overdue);
        check.VerticalAlignment = VerticalAlignment.Top;
        check.Margin = new Thickness(0, 1, 0, 0);
        inner.Children.Add(check);
        Grid.SetColumn(textStack, 1);
        inner.Children.Add(textStack);

        var border = new Border
        {
            Height = BlockHeight,
            CornerRadius = new CornerRadius(6),
            Background = (Brush)ThemeRes.Current[washKey],
            BorderThickness = new Thickness(3, 0, 0, 0),
            BorderBrush = (Brush)ThemeRes.Current[accentKey],
            Opacity = t.Done ? 0.5 : 1,
            Child = inner,
        };
        // Wraps the entry as a day item so the same search rule as the chips applies.
        if (!Matches(new CalendarDayItem(null, e))) border.Opacity *= 0.3;
        AutomationProperties.SetAutomationId(border, "CalendarBlock-" + t.Id);
        AutomationProperties.SetName(border, t.Title + " " + string.Join(" · ", metaParts));

        var menu = new MenuFlyout();
        // Same menu and double-tap editor as a to-do chip, so both views offer the same actions.
        menu.Items.Add(MenuItem(t.Done ? "완료 취소" : "완료", t.Done ? UndoCheck : Check, () => TodoService.ToggleDone(t)));
        menu.Items.Add(MenuItem("편집", Pencil, () => _ = TodoEditDialog.ShowAsync(XamlRoot, t, false)));
        menu.Items.Add(MenuItem("삭제", Trash, () => _ = ConfirmDeleteTodo(t)));
        border.ContextFlyout = menu;
        border.DoubleTapped += async (_, ev) =>
        {
            ev.Handled = true;
            await TodoEditDialog.ShowAsync(XamlRoot, t, false);
        };
        return border;
    }

    // ── 추가/삭제/이동 ───────────────────────────────────────

    private async Task AddTodo(DateTime day, TimeSpan? time)
    {
        // The seed is the day's midnight plus the hour, so 9 hours gives 9:00; without a time it
        // stays midnight and the dialog is told no time was chosen. null is passed in place of an
        // existing item.
        var seed = day + (time ?? TimeSpan.Zero);
        await TodoEditDialog.ShowAsync(XamlRoot, null, false, Local(seed), time is not null, null);
    }

    private async Task AddDDay(DateTime day)
    {
        // Passes the chosen day as a local DateTimeOffset, with null in place of an existing
        // D-day.
        await DDayEditDialog.ShowAsync(XamlRoot, null, false, Local(day));
    }

    private async Task ConfirmDeleteDDay(LocalDDay d)
    {
        // Deletes only when Confirm returns true; closing or cancelling leaves the item.
        if (!await Confirm("디데이를 지울까요?", d.Title)) return;
        DDayService.Delete(d.Id);
    }

    private async Task ConfirmDeleteTodo(LocalTodo t)
    {
        if (!await Confirm("할 일을 지울까요?", t.Title)) return;
        TodoService.Delete(t.Id);
    }

    private async Task<bool> Confirm(string title, string name)
    {
        // Close is the default button, so Enter cancels; only the primary "삭제" button makes the
        // result true.
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = title,
            Content = "«" + name + "»을(를) 목록에서 지웁니다. 되돌릴 수 없습니다.",
            PrimaryButtonText = "삭제",
            CloseButtonText = "취소",
            DefaultButton = ContentDialogButton.Close,
        };
        return await DialogHost.ShowAsync(dialog) == ContentDialogResult.Primary;
    }

    // ── 컨트롤 ────────────────────────────────────────────

    private void OnPanelAddTodo(object sender, RoutedEventArgs e) => _ = AddTodo(_selected, null);
    /// <summary>
    /// Panel and menu commands all add to _selected, the day the panel currently shows.
    /// </summary>
    private void OnPanelAddDDay(object sender, RoutedEventArgs e) => _ = AddDDay(_selected);
    private void OnAddTodoMenu(object sender, RoutedEventArgs e) => _ = AddTodo(_selected, null);
    private void OnAddDDayMenu(object sender, RoutedEventArgs e) => _ = AddDDay(_selected);

    private void Shift(int n)
    {
        // Week view moves _selected by n weeks and keeps the month in step. Month view moves the
        // month and resets the selection to its first day, so n = 1 selects day 1 of the next
        // month.
        if (IsWeek)
        {
            _selected = _selected.AddDays(7 * n);
            _visibleMonth = new DateTime(_selected.Year, _selected.Month, 1);
        }
        else
        {
            _visibleMonth = _visibleMonth.AddMonths(n);
            _selected = _visibleMonth;
        }
        Render();
    }

    private void OnPrev(object sender, RoutedEventArgs e) => Shift(-1);
    private void OnNext(object sender, RoutedEventArgs e) => Shift(1);

    private void OnToday(object sender, RoutedEventArgs e)
    {
        // Jumps both the selection and the month to today, then redraws.
        _selected = DateTime.Now.Date;
        _visibleMonth = new DateTime(_selected.Year, _selected.Month, 1);
        Render();
    }

    private void OnViewMonth(object sender, RoutedEventArgs e)
    {
        // Skipped during sync. The month is taken from _selected so month view opens on the
        // selected day; Render is not called here.
        if (_syncing) return;
        _visibleMonth = new DateTime(_selected.Year, _selected.Month, 1);
        CalendarSettings.View = "month";
    }

    private void OnViewWeek(object sender, RoutedEventArgs e)
    {
        if (_syncing) return;
        // Week view derives its week from _selected, so only the view setting changes here.
        CalendarSettings.View = "week";
    }

    private void OnFilterChanged(object sender, RoutedEventArgs e)
    {
        if (_syncing) return;
        // Each toggle writes its own setting; any sender that isn't FilterDDay or FilterTodo is
        // taken as FilterDone.
        if (sender == FilterDDay) CalendarSettings.ShowDDay = FilterDDay.IsChecked == true;
        else if (sender == FilterTodo) CalendarSettings.ShowTodo = FilterTodo.IsChecked == true;
        else CalendarSettings.ShowDone = FilterDone.IsChecked == true;
    }

    private void OnSearchChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Text changes from picking a suggestion are ignored; typed and programmatic changes
        // update the query.
        if (args.Reason == AutoSuggestionBoxTextChangeReason.SuggestionChosen) return;
        _query = sender.Text.Trim();
        // A full redraw re-runs Matches on every chip and block, so dimming follows the new query.
        Render();
    }

    // ── 키보드 ────────────────────────────────────────────

    private static bool IsDown(VirtualKey key)
        => InputKeyboardSource.GetKeyStateForCurrentThread(key).HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);

    /// <summary>
    /// Page shortcuts: Left and Right call Shift, and T jumps to today.
    /// </summary>
    private void OnPageKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // 입력칸에서 화살표/T를 빼앗지 않는다.
        if (FocusManager.GetFocusedElement(XamlRoot) is TextBox or AutoSuggestBox) return;
        // With Control, Shift or Alt (Menu) held, the key passes through, so combinations stay
        // with other handlers.
        if (IsDown(VirtualKey.Control) || IsDown(VirtualKey.Shift) || IsDown(VirtualKey.Menu)) return;
        switch (e.Key)
        {
            case VirtualKey.Left: Shift(-1); e.Handled = true; break;
            case VirtualKey.Right: Shift(1); e.Handled = true; break;
            // Reuses the Today button handler, passing the key event's sender and args through.
            case VirtualKey.T: OnToday(sender, e); e.Handled = true; break;
        }
    }
}
