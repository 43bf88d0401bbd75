/*
 * Lets the user create or edit a D-day entry, picking a solar or lunar date, an optional repeat
 * rule, a reminder with lead days, and an icon. ShowAsync creates the dialog, calls Load to fill
 * the controls from an existing entry or from defaults, and on the primary button passes the
 * result of Build to DDayService.Save. While Load runs, the _loading flag stops the change
 * handlers. After that, every input change goes through Sync or UpdatePreview. UpdatePreview uses
 * the same Build as saving, so the preview reflects the values that would be stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelsaLor.App.Icons;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Local;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Dialogs;

public sealed partial class DDayEditDialog : ContentDialog
{
    /// <summary>
    /// Entry being edited, or null for a new one; Build copies its Id, source app fields and
    /// CreatedAt so the rebuilt entry keeps them.
    /// </summary>
    private LocalDDay? _editing;
    /// <summary>
    /// True only while Load fills the controls, so handlers fired by those assignments return early
    /// instead of syncing half-filled state.
    /// </summary>
    private bool _loading;

    public DDayEditDialog()
    {
        InitializeComponent();
        SymbolGrid.ItemsSource = DDaySymbolChoice.All;
        // Months are listed 1 to 12, so a month's selected index is always the month minus one.
        LunarMonthBox.ItemsSource = Enumerable.Range(1, 12).ToList();
    }

    /// <summary>
    /// 편집할 디데이(없으면 새 디데이)로 입력 칸을 채운다. 채우는 동안에는 변경 처리기가 돌지 않게 막는다.
    /// </summary>
    private void Load(LocalDDay? dday, bool isDraft)
    {
        _loading = true;
        _editing = dday;
        Title = dday == null ? "새 디데이" : isDraft ? "디데이로 저장" : "디데이 편집";

        var now = DateTimeOffset.Now;
        // A new entry starts from the current moment; either way the date is shown in local time.
        var date = (dday?.Date ?? now).ToLocalTime();

        TitleBox.Text = dday?.Title ?? "";
        CalendarBox.SelectedIndex = dday?.IsLunar == true ? 1 : 0;
        RepeatBox.SelectedIndex = dday?.RepeatRule switch
        {
            DDayRepeatRule.Weekly => 1,
            DDayRepeatRule.Monthly => 2,
            DDayRepeatRule.Yearly => 3,
            _ => 0,
        };
        SolarDate.Date = date;
        LastDaySwitch.IsOn = dday?.IsMonthlyLastDay ?? false;

        // 음력 칸: 저장된 음력 날짜, 없으면 기준일을 음력으로 바꾼 값.
        var converted = KoreanLunarTable.SolarToLunar(date.Year, date.Month, date.Day);
        // Each lunar field falls back from the stored value, to the converted base date, to the
        // base date's year or 1, so a failed conversion still yields a usable date.
        var lunarYear = dday?.LunarYear ?? converted?.Year ?? date.Year;
        var lunarMonth = dday?.LunarMonth ?? converted?.Month ?? 1;
        var lunarDay = dday?.LunarDay ?? converted?.Day ?? 1;
        LunarYearBox.Value = lunarYear;
        // An out-of-range stored month is clamped before indexing, so 13 selects index 11 (month
        // 12) and 0 selects index 0.
        LunarMonthBox.SelectedIndex = Math.Clamp(lunarMonth, 1, 12) - 1;
        LeapSwitch.IsOn = dday?.IsLeapMonth ?? converted?.IsLeap ?? false;

        var reminder = dday?.ReminderAt?.ToLocalTime();
        ReminderSwitch.IsOn = reminder != null;
        // With no stored reminder the time picker defaults to 09:00.
        ReminderTime.Time = reminder?.TimeOfDay ?? TimeSpan.FromHours(9);
        // Without stored lead days only the same-day box starts checked.
        var leads = dday?.EffectiveLeadDays ?? [0];
        Lead0.IsChecked = leads.Contains(0);
        Lead1.IsChecked = leads.Contains(1);
        Lead2.IsChecked = leads.Contains(2);
        Lead3.IsChecked = leads.Contains(3);
        Lead7.IsChecked = leads.Contains(7);

        // IndexOf returns -1 for an unknown symbol, and Math.Max turns that into the first choice.
        SymbolGrid.SelectedIndex = Math.Max(0, Array.IndexOf(DDaySymbols.All, dday?.DisplaySymbol ?? DDaySymbols.Default));

        // Runs after the year, month and leap switch are set because the number of days depends on
        // all three; lunarDay is clamped into the rebuilt list.
        RebuildLunarDays(lunarDay);
        _loading = false;
        Sync();
        // The save button is enabled only when the title is not blank; OnTitleChanged keeps this
        // up to date afterwards.
        IsPrimaryButtonEnabled = TitleBox.Text.Trim().Length > 0;
    }

    private bool IsLunar => CalendarBox.SelectedIndex == 1;

    private DDayRepeatRule? Repeat => RepeatBox.SelectedIndex switch
    {
        1 => DDayRepeatRule.Weekly,
        2 => DDayRepeatRule.Monthly,
        3 => DDayRepeatRule.Yearly,
        _ => null,
    };

    /// <summary>
    /// An empty NumberBox reports NaN, which falls back to this year; other values are clamped, so
    /// 2100 becomes 2050.
    /// </summary>
    private int LunarYear => (int)Math.Clamp(
        double.IsNaN(LunarYearBox.Value) ? DateTime.Today.Year : LunarYearBox.Value,
        1000, 2050);

    /// <summary>
    /// With no selection the index is -1, which Math.Max maps to month 1.
    /// </summary>
    private int LunarMonth => Math.Max(0, LunarMonthBox.SelectedIndex) + 1;

    private int LunarDay => Math.Max(0, LunarDayBox.SelectedIndex) + 1;

    // 화면 가시성·선택지 상태를 한꺼번에 맞춘다.
    private void Sync()
    {
        var lunar = IsLunar;

        SolarPanel.Visibility = lunar ? Visibility.Collapsed : Visibility.Visible;
        LunarPanel.Visibility = lunar ? Visibility.Visible : Visibility.Collapsed;

        // 음력에는 매주·매월 반복을 고를 수 없으므로 선택지를 흐림 처리한다. 마지막 날 토글도 음력에는 없다.
        RepeatWeekly.IsEnabled = !lunar;
        RepeatMonthly.IsEnabled = !lunar;
        // The last-day switch only applies to solar monthly repeats.
        LastDaySwitch.Visibility = !lunar && Repeat == DDayRepeatRule.Monthly
            ? Visibility.Visible : Visibility.Collapsed;

        // 윤달을 둘 수 없는 달은 토글을 눌러도 의미가 없으므로 숨기고 끈다.
        var leap = lunar && DDayCalc.HasLeapMonth(LunarYear, LunarMonth);
        LeapSwitch.Visibility = leap ? Visibility.Visible : Visibility.Collapsed;
        if (!leap)
        {
            LeapSwitch.IsOn = false;
        }

        // 달마다 마지막 날로 반복하면 날짜 칸이 필요 없으므로 숨긴다.
        SolarDate.Visibility = Repeat == DDayRepeatRule.Monthly && LastDaySwitch.IsOn
            ? Visibility.Collapsed : Visibility.Visible;

        SolarHint.Text = Repeat switch
        {
            DDayRepeatRule.Weekly => "고른 날짜의 요일로 매주 반복합니다.",
            DDayRepeatRule.Monthly when LastDaySwitch.IsOn => "달마다 마지막 날에 반복합니다.",
            DDayRepeatRule.Monthly => "고른 날짜의 일자로 매월 반복합니다. 그 일자가 없는 달은 건너뜁니다.",
            DDayRepeatRule.Yearly => "고른 날짜의 월·일로 매년 반복합니다.",
            _ => "",
        };
        // The hint line is hidden for the no-repeat case, whose text is empty.
        SolarHint.Visibility = SolarHint.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

        ReminderPanel.Visibility = ReminderSwitch.IsOn ? Visibility.Visible : Visibility.Collapsed;

        UpdatePreview();
    }

    /// <summary>
    /// 저장 전 미리보기. 다음 날짜까지 남은 일수와 그 날짜를, 음력이면 음력 표기까지 함께 보여 준다.
    /// </summary>
    private void UpdatePreview()
    {
        var now = DateTimeOffset.Now;
        // The preview builds a full candidate entry so the shown next date and day count come from
        // the same values a save would store.
        var candidate = Build(now);
        var next = DDayCalc.NextOccurrence(candidate, now);
        var days = DDayCalc.Days(next, now);

        var text = $"{DDayCalc.Label(days)} · {DDayCalc.DateLine(next, days)}";
        // The lunar label is added only for lunar entries and only when DDayCalc returns non-empty
        // text.
        if (candidate.IsLunar && DDayCalc.LunarLabel(next) is { Length: > 0 } lunar)
        {
            text += $" · {lunar}";
        }

        PreviewText.Text = text;
    }

    private void RebuildLunarDays(int keep)
    {
        var count = DDayCalc.LunarDaysInMonth(LunarYear, LunarMonth, LeapSwitch.IsOn);
        LunarDayBox.ItemsSource = Enumerable.Range(1, count).ToList();
        // Clamps the kept day into the new month, so day 30 in a 29-day month becomes index 28
        // (day 29).
        LunarDayBox.SelectedIndex = Math.Clamp(keep, 1, count) - 1;
    }

    private void OnTitleChanged(object sender, TextChangedEventArgs e)
    {
        IsPrimaryButtonEnabled = TitleBox.Text.Trim().Length > 0;
    }

    private void OnCalendarChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_loading)
        {
            return;
        }

        // 음력으로 바꿀 때 매주·매월이 골라져 있으면 매년으로 바꾼다.
        if (IsLunar && (RepeatBox.SelectedIndex is 1 or 2))
        {
            RepeatBox.SelectedIndex = 3;
        }

        Sync();
    }

    private void OnRepeatChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!_loading)
        {
            Sync();
        }
    }

    private void OnLunarYearChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        if (_loading)
        {
            return;
        }

        // The current day is passed as keep, so the selected day survives rebuilding whenever it
        // still exists in the new month.
        RebuildLunarDays(LunarDay);
        Sync();
    }

    private void OnLunarMonthChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_loading)
        {
            return;
        }

        RebuildLunarDays(LunarDay);
        Sync();
    }

    private void OnLeapToggled(object sender, RoutedEventArgs e)
    {
        if (_loading)
        {
            return;
        }

        RebuildLunarDays(LunarDay);
        Sync();
    }

    private void OnReminderToggled(object sender, RoutedEventArgs e)
    {
        if (!_loading)
        {
            Sync();
        }
    }

    private void OnInputToggled(object sender, RoutedEventArgs e)
    {
        if (!_loading)
        {
            Sync();
        }
    }

    /// <summary>
    /// Refreshes only the preview, without changing visibility, for inputs that don't affect
    /// layout.
    /// </summary>
    private void OnInputChanged(object sender, object e)
    {
        if (!_loading)
        {
            UpdatePreview();
        }
    }

    /// <summary>
    /// 입력값을 디디데이로 만든다. 음력 날짜는 그에 대응하는 양력 날짜를 기준일로 삼고, 원래의 음력
    /// 연·월·일과 윤달 여부도 따로 담아 둔다.
    /// </summary>
    private LocalDDay Build(DateTimeOffset now)
    {
        var lunar = IsLunar;
        var repeat = Repeat;
        // lastDay is true only for a solar monthly repeat with the switch on, matching when the
        // switch is shown.
        var lastDay = !lunar && repeat == DDayRepeatRule.Monthly && LastDaySwitch.IsOn;
        var picked = SolarDate.Date ?? now;

        DateTimeOffset anchor;
        if (lunar)
        {
            // If the lunar date can't be converted, the solar date picker's value is used as the
            // anchor.
            anchor = DDayCalc.SolarDate(LunarYear, LunarMonth, LunarDay, LeapSwitch.IsOn) ?? picked;
        }
        else
        {
            // Weekly and monthly anchors are derived from the picked weekday or day of month
            // relative to now; a last-day monthly repeat anchors to now because the picked date is
            // hidden.
            anchor = repeat switch
            {
                DDayRepeatRule.Weekly => DDayCalc.WeeklyAnchor(picked.LocalDateTime.DayOfWeek, now),
                DDayRepeatRule.Monthly when lastDay => now,
                DDayRepeatRule.Monthly => DDayCalc.MonthlyAnchor(picked.LocalDateTime.Day, now),
                _ => picked,
            };
        }

        DateTimeOffset? reminder = null;
        if (ReminderSwitch.IsOn)
        {
            // 고른 날짜에 고른 시각을 합친다.
            reminder = anchor.LocalDateTime.Date + ReminderTime.Time;
        }

        // An empty title is saved as a placeholder, lunar fields are filled only for lunar
        // entries, lead days only when the reminder is on, and the last-day flag only for solar
        // monthly repeats.
        return new LocalDDay
        {
            Id = _editing?.Id ?? Guid.NewGuid().ToString(),
            Title = TitleBox.Text.Trim() is { Length: > 0 } t ? t : "제목 없음",
            Date = anchor,
            ReminderAt = reminder,
            ReminderLeadDays = ReminderSwitch.IsOn ? SelectedLeads() : null,
            Symbol = (SymbolGrid.SelectedItem as DDaySymbolChoice)?.Symbol ?? "calendar",
            CalendarKind = lunar ? DDayCalendarKind.Lunar : null,
            RepeatRule = repeat,
            LunarYear = lunar ? LunarYear : null,
            LunarMonth = lunar ? LunarMonth : null,
            LunarDay = lunar ? LunarDay : null,
            IsLeapMonth = lunar ? LeapSwitch.IsOn : null,
            MonthlyLastDay = !lunar && repeat == DDayRepeatRule.Monthly ? LastDaySwitch.IsOn : null,
            SourceAppId = _editing?.SourceAppId,
            SourceAppName = _editing?.SourceAppName,
            SourceAppIcon = _editing?.SourceAppIcon,
            CreatedAt = _editing?.CreatedAt ?? now,
        };
    }

    /// <summary>
    /// Lead days are returned in the fixed order 0, 1, 2, 3, 7; if nothing is checked the list is
    /// empty, not null.
    /// </summary>
    private List<int> SelectedLeads()
    {
        var result = new List<int>(5);
        if (Lead0.IsChecked == true) result.Add(0);
        if (Lead1.IsChecked == true) result.Add(1);
        if (Lead2.IsChecked == true) result.Add(2);
        if (Lead3.IsChecked == true) result.Add(3);
        if (Lead7.IsChecked == true) result.Add(7);
        return result;
    }

    /// <summary>
    /// 디디데이 편집창을 띄우고 결과를 저장한다. <paramref name="initialDate"/>는 새 디디데이를 만들 때
    /// 날짜 칸에 넣을 초깃값이다.
    /// </summary>
    public static async System.Threading.Tasks.Task ShowAsync(XamlRoot? root, LocalDDay? editing = null, bool isDraft = false, DateTimeOffset? initialDate = null)
    {
        var dialog = new DDayEditDialog { XamlRoot = root };
        dialog.Load(editing, isDraft);
        // The initial date applies only to new entries and is set after Load so it replaces the
        // default of today.
        if (editing is null && initialDate is { } d)
        {
            dialog.SolarDate.Date = d.ToLocalTime();
        }

        if (await DialogHost.ShowAsync(dialog) == ContentDialogResult.Primary)
        {
            // Build runs with the time of closing, and the entry is saved only when the primary
            // button was chosen.
            DDayService.Save(dialog.Build(DateTimeOffset.Now));
        }
    }

    /// <summary>
    /// 아이콘 목록 항목에서 기호 이름을 아이콘 도형으로 바꾼다.
    /// </summary>
    public static Geometry? SymbolIcon(string symbol) => DDayIcons.Geometry(symbol);
}
