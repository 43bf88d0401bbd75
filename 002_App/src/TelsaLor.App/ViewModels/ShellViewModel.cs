using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using TelsaLor.App.Services;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using TelsaLor.Core.Update;

namespace TelsaLor.App.ViewModels;

/// <summary>
/// 메인 창과 좌측 네비의 상태: 선택, 채널 목록과 배지, D-day·할 일·캘린더 줄, 계정·요금제, 업데이트 막대.
/// </summary>
public partial class ShellViewModel : ObservableObject
{
    public event EventHandler<NavSelection>? SelectionChanged;

    public ObservableCollection<ChannelItem> MyChannels { get; } = [];
    public ObservableCollection<ChannelItem> Subscriptions { get; } = [];

    [ObservableProperty]
    public partial NavSelection Selection { get; set; } = new(NavKind.Dday);

    [ObservableProperty]
    public partial bool IsPaneOpen { get; set; } = true;

    [ObservableProperty]
    public partial bool ShowDeveloper { get; set; } = DeveloperSettings.ShowSection;

    [ObservableProperty] public partial bool LoggedIn { get; set; }
    [ObservableProperty] public partial bool HasPlan { get; set; }
    [ObservableProperty] public partial string PlanLabel { get; set; } = "";

    [ObservableProperty] public partial string DDayNavLabel { get; set; } = "D-day";
    [ObservableProperty] public partial string DDaySubtitle { get; set; } = "";
    [ObservableProperty] public partial int DDayTodayCount { get; set; }
    [ObservableProperty] public partial string DDayTodayText { get; set; } = "";
    [ObservableProperty] public partial string DDayLabel { get; set; } = "";
    [ObservableProperty] public partial string TodoLabel { get; set; } = "할 일";
    [ObservableProperty] public partial string TodoSubtitle { get; set; } = "";
    [ObservableProperty] public partial int TodoTodayCount { get; set; }
    [ObservableProperty] public partial int TodoCount { get; set; }
    [ObservableProperty] public partial string CalendarLabel { get; set; } = "캘린더";
    [ObservableProperty] public partial string CalendarSubtitle { get; set; } = "";
    public string DeveloperSubtitle => "API 키 · 연동 코드";

    // ── 업데이트 막대 (UpdateChecker가 채운다) ──
    [ObservableProperty] public partial bool UpdateAvailable { get; set; }
    [ObservableProperty] public partial AppRelease? PendingRelease { get; set; }
    [ObservableProperty] public partial string UpdateMessage { get; set; } = "";
    [ObservableProperty] public partial string UpdateNotes { get; set; } = "";
    [ObservableProperty] public partial bool HasUpdateNotes { get; set; }
    [ObservableProperty] public partial string UpdateInstalledChip { get; set; } = "";
    [ObservableProperty] public partial bool HasUpdateInstalledChip { get; set; }

    partial void OnSelectionChanged(NavSelection value)
    {
        MarkSelected();
        SelectionChanged?.Invoke(this, value);
    }

    private void MarkSelected()
    {
        foreach (var item in MyChannels)
            item.IsSelected = Selection.Kind == NavKind.MyChannel && item.Id == Selection.ChannelId;
        foreach (var item in Subscriptions)
            item.IsSelected = Selection.Kind == NavKind.Subscription && item.Id == Selection.ChannelId;
    }

    /// <summary>두 채널 목록, 배지, 아이콘, 계정 상태, D-day·할 일·캘린더 줄을 다시 만든다.</summary>
    public void ReloadChannels()
    {
        var account = AppServices.Account;
        LoggedIn = account.LoggedIn;
        PlanLabel = LoggedIn ? Core.Operator.PlanLabel.Display(account.Me?.Plan) ?? "" : "";
        HasPlan = PlanLabel.Length > 0;

        Replace(MyChannels, LoggedIn
            ? account.Channels.Select(c => new ChannelItem
            {
                SubscriptionId = "",
                Id = c.Id,
                Name = c.Name,
                Description = c.Description ?? "",
                Initial = Avatar.InitialOf(c.Name),
                AvatarColor = Avatar.ColorFor(c.Id),
            }).ToList()
            : []);

        var subscriptions = EndedChannel.EndedLast(AppServices.Inbox.Subscriptions().Where(s => !s.LocallyRemoved));
        Replace(Subscriptions, subscriptions.Select(s => new ChannelItem
        {
            SubscriptionId = s.SubscriptionId,
            Id = s.AppId,
            Name = s.AppName,
            Description = s.AppDescription ?? "",
            Initial = Avatar.InitialOf(s.AppName),
            AvatarColor = Avatar.ColorFor(s.AppId),
            IsEnded = EndedChannel.IsEnded(s),
            EndedReasonText = EndedChannel.IsEnded(s) ? EndedChannel.ReasonText(s) : "",
        }).ToList());

        AvatarImages.Prime(subscriptions.Select(s => new AvatarRef(s.AppId, s.AppIcon))
            .Concat(account.Channels.Select(c => new AvatarRef(c.Id, c.DefaultIcon))));
        MarkSelected();
        RefreshBadges();
        ApplyIcons();
        FilterChannels(_query);
        ReloadLabels();
    }

    private void ReloadLabels()
    {
        var now = DateTimeOffset.Now;
        var ddays = AppServices.Store.DDays();
        DDayTodayCount = DDayCalc.TodayCount(ddays, now);
        DDayTodayText = DDayTodayCount > 0 ? $"오늘 {DDayTodayCount}" : "";
        var nearest = DDayCalc.Nearest(ddays, now);
        DDayLabel = nearest is null ? "" : DDayCalc.Label(DDayCalc.Days(DDayCalc.NextOccurrence(nearest, now), now));
        DDaySubtitle = nearest?.Title ?? (ddays.Count == 0 ? "기념일을 추가하세요" : "");
        DDayNavLabel = nearest is null ? "D-day" : $"D-day, {nearest.Title} {DDayLabel}";

        var todos = AppServices.Store.Todos();
        TodoTodayCount = TodoCalc.TodayCount(todos, now);
        TodoCount = TodoCalc.OpenCount(todos);
        TodoSubtitle = TodoCount > 0 ? $"남은 할 일 {TodoCount}" : "모두 완료";
        TodoLabel = TodoTodayCount > 0 ? $"할 일, 오늘 {TodoTodayCount}" : $"할 일, 남은 {TodoCount}";

        CalendarSubtitle = now.ToString("M월 d일 dddd", new System.Globalization.CultureInfo("ko-KR"));
        CalendarLabel = $"캘린더, {CalendarSubtitle}";
    }

    /// <summary>선택한 채널이 사라졌으면 다른 곳을 고른다(없으면 빈 안내 화면).</summary>
    public void EnsureValidSelection()
    {
        var s = Selection;
        var valid = s.Kind switch
        {
            NavKind.MyChannel => MyChannels.Any(c => c.Id == s.ChannelId),
            NavKind.Subscription => Subscriptions.Any(c => c.Id == s.ChannelId),
            NavKind.Developer => ShowDeveloper,
            NavKind.None => false,
            _ => true,
        };
        if (valid) return;
        Selection = Subscriptions.FirstOrDefault() is { } first
            ? new NavSelection(NavKind.Subscription, first.Id)
            : MyChannels.FirstOrDefault() is { } mine
                ? new NavSelection(NavKind.MyChannel, mine.Id)
                : new NavSelection(NavKind.None);
    }

    /// <summary>구독 채널은 안 읽은 수, 내 채널은 운영자 미확인 응답 수.</summary>
    public void RefreshBadges()
    {
        var unread = AppServices.Inbox.UnreadByApp();
        foreach (var item in Subscriptions)
            item.Badge = unread.TryGetValue(item.Id, out var n) ? n : 0;
        var operatorCounts = OperatorAlert.Counts(AppServices.OperatorChannels);
        foreach (var item in MyChannels)
            item.Badge = operatorCounts.TryGetValue(item.Id, out var n) ? n : 0;
    }

    public void ApplyIcons()
    {
        foreach (var item in MyChannels.Concat(Subscriptions))
            item.Icon = AvatarImages.TryGet(item.Id);
    }

    public string? MyChannelName(string appId) => MyChannels.FirstOrDefault(c => c.Id == appId)?.Name;

    /// <summary>검색 상자의 검색어 — 목록을 다시 만든 뒤에도 다시 건다.</summary>
    private string _query = "";

    public void FilterChannels(string query)
    {
        _query = query;
        var q = query.Trim();
        foreach (var item in MyChannels.Concat(Subscriptions))
            item.IsShown = q.Length == 0 || item.Name.Contains(q, StringComparison.CurrentCultureIgnoreCase);
    }

    private static void Replace(ObservableCollection<ChannelItem> target, IReadOnlyList<ChannelItem> items)
    {
        target.Clear();
        foreach (var item in items) target.Add(item);
    }
}
