using System.Text;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using static TelsaLor.Core.Tests.StandIn;

namespace TelsaLor.Core.Tests;

/// <summary>운영자(콘솔)의 일들 — 앱이 묶는 그대로의 Core 객체로, 필요하면 구독자 기기와 함께.</summary>
public class OperatorJobsTests
{
    private const string Email = "teacher@example.com";

    private static SendDraft Draft(SendTarget to, string kind, string body, params string[] choices) =>
        new(to, kind, null, body, choices.Length == 0 ? null : choices, null, null);

    /// <summary>운영자가 채널을 열고, 기기들이 그 코드로 구독한 상태.</summary>
    private static async Task<(StandIn S, Operator Op, string AppId, Subscriber[] Devices)> ChannelWithMembersAsync(int devices)
    {
        var s = await StartAsync();
        var op = s.Operator();
        var appId = await op.OpenNewChannelAsync(s.State, Email, "3학년 2반");
        var list = new Subscriber[devices];
        for (var i = 0; i < devices; i++)
        {
            list[i] = s.Device($"학생 PC {i + 1}");
            await list[i].SubscribeAsync(op.Channel.Channel!.SubscribeCode);
        }
        await op.Channel.LoadAsync(appId);
        return (s, op, appId, list);
    }

    private static string SubOf(Subscriber d, string appId) => d.SubscriptionTo(appId).SubscriptionId;

    private static async Task<string> SendAskAsync(Operator op, SendTarget to, params string[] choices)
    {
        Assert.Null(await op.Channel.SendAsync(Draft(to, "ask", "체험학습 참석하나요?", choices)));
        return op.Channel.History.First(h => h.Kind == "ask").MessageId;
    }

    [Fact]
    public async Task Sign_up_log_out_log_in_and_bootstrap_from_a_stored_session()
    {
        await using var s = await StartAsync();
        var op = s.Operator();

        await op.SignUpAsync(s.State, Email);
        Assert.True(op.Account.LoggedIn);
        Assert.Equal(("starter", false, 0), (op.Account.Me!.Plan, op.Account.Me.Features.ScheduledSend, op.Account.Me.Features.ImageUpload.Quota));
        var stale = op.Session.Session;
        await op.Account.LogoutAsync();
        Assert.False(op.Account.LoggedIn);

        Assert.False(await op.Account.LoginAsync(Email, "wrong-password"));
        Assert.Equal("이메일 또는 비밀번호가 올바르지 않습니다.", op.Account.ErrorMessage);
        Assert.True(await op.Account.LoginAsync(Email, "password1"));

        var restarted = s.Operator();
        restarted.Session.Session = op.Session.Session;
        await restarted.Account.BootstrapAsync();
        Assert.Equal(Email, restarted.Account.Me?.Email);
        var old = s.Operator();
        old.Session.Session = stale;   // 로그아웃으로 서버에서 끝난 세션
        await old.Account.BootstrapAsync();
        Assert.False(old.Account.LoggedIn);
        Assert.Null(old.Session.Session);
    }

    [Fact]
    public async Task A_stale_sign_up_code_is_refused()
    {
        await using var s = await StartAsync();
        var op = s.Operator();
        Assert.True(await op.Account.SendSignupCodeAsync(Email));
        var first = Operator.LastCode(s.State, Email);

        Assert.False(await op.Account.ResendSignupCodeAsync(Email));
        Assert.Equal("잠시 후에 다시 요청해 주세요.", op.Account.ErrorMessage);
        s.State.Advance(TimeSpan.FromSeconds(61));
        Assert.True(await op.Account.ResendSignupCodeAsync(Email));
        var second = Operator.LastCode(s.State, Email);

        Assert.False(await op.Account.VerifySignupAsync(Email, first, "password1"));
        Assert.Equal("코드가 올바르지 않습니다.", op.Account.ErrorMessage);
        s.State.Advance(TimeSpan.FromMinutes(11));
        Assert.False(await op.Account.VerifySignupAsync(Email, second, "password1"));
        Assert.Equal("코드가 만료되었습니다. 다시 받아 주세요.", op.Account.ErrorMessage);
        Assert.False(op.Account.LoggedIn);
    }

    [Fact]
    public async Task Create_a_channel_that_devices_can_subscribe_to()
    {
        await using var s = await StartAsync();
        var op = s.Operator();
        await op.SignUpAsync(s.State, Email);

        var id = await op.Account.CreateChannelAsync("방과후 코딩", "매주 화요일");

        var ch = Assert.Single(op.Account.Channels);
        Assert.Equal((id, "방과후 코딩", "off"), (ch.Id, ch.Name, ch.ExternalIdMode));
        var d = s.Device();
        await d.SubscribeAsync(ch.SubscribeCode!);
        Assert.Equal("방과후 코딩", d.SubscriptionTo(id!).AppName);
    }

    [Fact]
    public async Task Dashboard_loads_members_week_stats_and_the_active_question()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(2);
        await using var _ = s;
        Assert.Null(await op.Channel.SendAsync(Draft(SendTarget.Broadcast, "notify", "준비물: 도시락")));
        var ask = await SendAskAsync(op, SendTarget.Broadcast, "참석", "불참");
        await d[0].Sync.SyncAsync();
        await d[0].Inbox.MarkAppReadAsync(appId);
        await d[0].Inbox.ReplyChoiceAsync(ask, "참석");

        await op.Channel.LoadAsync(appId);

        Assert.Equal(2, op.Channel.Subscribers.Count);
        Assert.Equal(2, op.Channel.Channel!.Subscribers);
        Assert.Equal(2, op.Channel.WeeklySent);
        Assert.Equal(50, op.Channel.AvgReadRate);   // 4건 중 2건 읽음
        Assert.Equal(ask, op.Channel.ActiveAskId);
        Assert.Equal([1, 0], op.Channel.AskStats[ask].Choices.Select(c => c.Count));
        Assert.Equal(2, op.Channel.DashboardPager.Items.Count);
    }

    [Fact]
    public async Task Rename_note_and_remove_a_member()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(1);
        await using var _ = s;

        await op.Channel.SaveMemberFieldsAsync(op.Channel.Subscribers[0], "김하늘", "반장");
        var member = Assert.Single(op.Channel.Subscribers);
        Assert.Equal(("김하늘", "반장"), (member.OwnerDisplayName, member.OwnerNote));

        await op.Channel.RemoveMemberAsync(member);
        await d[0].Sync.SyncAsync();
        Assert.Empty(op.Channel.Subscribers);
        Assert.Null(op.Channel.ErrorMessage);
        Assert.Equal("removed", d[0].SubscriptionTo(appId).EndedReason);
        await op.Channel.LoadAsync(appId);
        Assert.Empty(op.Channel.Subscribers);
    }

    [Fact]
    public async Task Send_a_notice_and_a_question_to_all_and_to_selected_members()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(2);
        await using var _ = s;

        Assert.Null(await op.Channel.SendAsync(Draft(SendTarget.Broadcast, "notify", "내일은 휴교입니다")));
        op.Channel.OpenComposer(op.Channel.Subscribers.Where(m => m.SubscriptionId == SubOf(d[1], appId)).ToList());
        Assert.Null(await op.Channel.SendAsync(Draft(op.Channel.CurrentTarget, "ask", "상담 가능한 요일은?", "월", "수")));
        await d[0].Sync.SyncAsync();
        await d[1].Sync.SyncAsync();

        Assert.Equal(["내일은 휴교입니다"], d[0].Inbox.Feed(appId).Select(m => m.Body));
        var ask = d[1].Inbox.Feed(appId).Single(m => m.Kind == "ask");
        Assert.Equal("none", ask.ReplyState);
        Assert.Equal(["월", "수"], ask.Choices!);
        Assert.Equal(2, op.Channel.History.Count);
    }

    [Fact]
    public async Task Answers_show_in_recipients_stats_filters_csv_and_unseen_counts_until_acked()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(2);
        await using var _ = s;
        var ask = await SendAskAsync(op, SendTarget.Broadcast, "참석", "불참");
        var alerts = new List<OperatorUnseenChannel>();
        var total = -1;
        op.Poller.Alerts += (_, list) => alerts.AddRange(list);
        op.Poller.Counts += (_, c) => total = c.Total;
        await op.Poller.RefreshNowAsync();   // 첫 조회는 기준만 잡는다
        await d[0].Sync.SyncAsync();
        await d[0].Inbox.ReplyChoiceAsync(ask, "불참");
        await op.Poller.RefreshNowAsync();
        Assert.Equal((appId, 1, 1), (Assert.Single(alerts).ApplicationId, alerts[0].Count, total));

        op.Channel.Screen = ChannelScreen.Response(ask);
        await op.Channel.LoadResponseAsync(ask);
        Assert.Equal(2, op.Channel.Recipients.Count);
        Assert.Equal([0, 1], op.Channel.ResponseStats!.Choices.Select(c => c.Count));
        Assert.Equal([SubOf(d[0], appId)], op.Channel.UnseenRecipients);
        await op.Channel.ApplyRecipientFilterAsync("choice:1");
        Assert.Equal("학생 PC 1", Assert.Single(op.Channel.Recipients).Device);
        await op.Channel.ApplyRecipientFilterAsync("none");
        Assert.Equal(SubOf(d[1], appId), Assert.Single(op.Channel.Recipients).SubscriptionId);
        var csv = Encoding.UTF8.GetString(await op.Channel.CsvAsync(ask) ?? []);
        Assert.Contains("\"학생 PC 1\"", csv);
        Assert.Contains("\"불참\"", csv);

        await op.Poller.RefreshNowAsync();   // 응답 화면을 읽으며 확인했다
        Assert.Equal(0, total);
        await d[0].Sync.SyncAsync();         // 기기는 델타로 "운영자가 봤다"를 받는다
        Assert.NotNull(d[0].Inbox.Feed(appId).Single(m => m.MessageId == ask).ReplySeenAt);
    }

    [Fact]
    public async Task Remind_non_responders()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(2);
        await using var _ = s;
        var ask = await SendAskAsync(op, SendTarget.Broadcast, "예", "아니오");
        await d[0].Sync.SyncAsync();
        await d[0].Inbox.ReplyChoiceAsync(ask, "예");

        op.Channel.OpenRemind(ask);
        await Until(() => !op.Channel.RemindLoading);
        Assert.Equal([SubOf(d[1], appId)], op.Channel.RemindTargets);
        Assert.Null(await op.Channel.SendRemindAsync("다시 알려드립니다", "아직 응답하지 않으셨습니다."));

        Assert.Empty(await d[0].Sync.SyncAsync());
        Assert.Equal("다시 알려드립니다", Assert.Single(await d[1].Sync.SyncAsync(), m => m.Kind == "notify").Title);
    }

    [Fact]
    public async Task Thread_follow_up_question_needs_a_paid_plan_and_then_reaches_that_device()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(2);
        await using var _ = s;
        var ask = await SendAskAsync(op, SendTarget.Broadcast, "예", "아니오");
        await d[0].Sync.SyncAsync();
        await d[0].Inbox.ReplyChoiceAsync(ask, "아니오");
        var sub = SubOf(d[0], appId);
        op.Channel.Screen = ChannelScreen.Thread(ask, sub);
        await op.Channel.LoadThreadAsync(ask, sub);
        Assert.False(op.Channel.ThreadCanContinue);

        Assert.Equal("답을 받는 후속 질문은 Standard 플랜 기능입니다. 답장 없는 안내는 보낼 수 있습니다.",
            await op.Channel.SendFollowUpAsync("ask", "이유를 알려 주세요", null));
        Assert.Null(await op.Channel.SendFollowUpAsync("notify", "확인했습니다", null));
        s.State.SetPlan(Email, "standard");
        Assert.Null(await op.Channel.SendFollowUpAsync("ask", "이유를 알려 주세요", null));

        Assert.True(op.Channel.ThreadCanContinue);
        Assert.Equal(3, op.Channel.ThreadTurns.Count);
        var turns = await d[0].Sync.SyncAsync();
        Assert.All(turns, t => Assert.Equal(ask, t.ThreadId));
        Assert.Equal([ask], (await d[1].Sync.SyncAsync()).Select(m => m.MessageId));   // 루트만, 후속은 없다
        var question = turns.Single(t => t.Kind == "ask");
        await d[0].Inbox.ReplyBodyAsync(question.MessageId, "가족 여행이 있어요");
        await op.Channel.LoadThreadAsync(ask, sub);
        Assert.Equal("가족 여행이 있어요", op.Channel.ThreadTurns[^1].Reply?.Body);
        Assert.Equal("mine", (await op.Api.ThreadSummariesAsync(ask)).Threads.Single().State);
    }

    [Fact]
    public async Task Scheduled_send_is_refused_on_the_unpaid_plan_then_listed_cancellable_and_delivered_when_due_with_its_image()
    {
        var (s, op, appId, d) = await ChannelWithMembersAsync(1);
        await using var _ = s;
        var at = DateTimeOffset.UtcNow.AddMinutes(10);

        Assert.False(op.Channel.CanScheduledSend);
        Assert.Equal("예약 발송은 Standard 요금제부터 쓸 수 있습니다.",
            await op.Channel.ScheduleAsync(Draft(SendTarget.Broadcast, "notify", "시험 범위 안내"), at));
        s.State.SetPlan(Email, "standard");
        await op.Account.BootstrapAsync();   // 요금제가 바뀐 뒤 앱이 프로필을 다시 읽는다
        await op.Channel.AttachPreparedAsync(new Prepared([0xFF, 0xD8, 0xFF, 0xD9], 1, 1, "범위.jpg"));
        Assert.Null(await op.Channel.ScheduleAsync(Draft(SendTarget.Broadcast, "notify", "시험 범위 안내"), at));
        Assert.Null(await op.Channel.ScheduleAsync(Draft(SendTarget.Broadcast, "notify", "취소할 안내"), at));
        Assert.Equal(2, op.Channel.Scheduled.Count);
        Assert.Null(await op.Channel.CancelScheduledAsync(op.Channel.Scheduled.Single(m => m.Body == "취소할 안내").Id));

        Assert.Empty(await d[0].Sync.SyncAsync());
        s.State.Advance(TimeSpan.FromMinutes(11));
        var due = Assert.Single(await d[0].Sync.SyncAsync());
        Assert.Equal("시험 범위 안내", due.Body);
        Assert.NotNull(due.Image);
        await op.Channel.LoadScheduledAsync();
        Assert.Empty(op.Channel.Scheduled);
    }

    [Fact]
    public async Task History_pages_through_the_pager()
    {
        var (s, op, appId, _) = await ChannelWithMembersAsync(1);
        await using var __ = s;
        for (var i = 1; i <= 45; i++) s.State.Post(appId, Notice($"알림 {i}"));
        var pager = op.Channel.HistoryPager;

        await op.Channel.PagerGoAsync(pager, PagerDirection.First);
        Assert.Equal(("알림 45", 45, 3), (pager.Items[0].BodyPreview, pager.Total, pager.PageCount));
        await op.Channel.PagerGoAsync(pager, PagerDirection.Next);
        var second = pager.Items;
        await op.Channel.PagerGoAsync(pager, PagerDirection.Next);
        Assert.Equal((3, 5, false), (pager.PageIndex, pager.Items.Count, pager.CanNext));
        await op.Channel.PagerGoAsync(pager, PagerDirection.Prev);
        Assert.Equal(2, pager.PageIndex);
        Assert.Equal(second.Select(i => i.MessageId), pager.Items.Select(i => i.MessageId));
        Assert.Equal("알림 25", pager.Items[0].BodyPreview);
    }

    [Fact]
    public async Task Approve_and_dismiss_external_id_release_requests()
    {
        var (s, op, appId, _) = await ChannelWithMembersAsync(0);
        await using var __ = s;
        Assert.True(await op.Channel.PatchChannelAsync(new Dictionary<string, string?> { ["external_id_mode"] = "required" }));
        var code = op.Channel.Channel!.SubscribeCode;
        var (holder, asker, other) = (s.Device(), s.Device(), s.Device());
        await holder.SubscribeAsync(code, "S1");
        foreach (var d in new[] { asker, other })
        {
            await d.Api.SubscribeAsync(code, "S1", confirmDuplicate: true);
            await d.Sync.SyncAsync();
        }
        await op.Channel.LoadAsync(appId);
        Assert.Equal(2, op.Channel.ReleaseRequests.Count);
        Assert.Equal(op.Channel.ReleaseRequests[0], op.Channel.ReleaseRequestFor(Assert.Single(op.Channel.Subscribers)));

        await op.Channel.ApproveReleaseAsync(op.Channel.ReleaseRequests[0]);
        await op.Channel.DismissReleaseAsync(Assert.Single(op.Channel.ReleaseRequests));
        foreach (var d in new[] { holder, asker, other }) await d.Sync.SyncAsync();

        Assert.Empty(op.Channel.ReleaseRequests);
        Assert.Equal(["S1"], op.Channel.Subscribers.Where(m => m.ExternalId is not null).Select(m => m.ExternalId));
        Assert.Null(holder.SubscriptionTo(appId).ExternalId);
        Assert.True(asker.SubscriptionTo(appId).ExternalBound);
        Assert.Empty(other.Inbox.Subscriptions());
    }

    [Fact]
    public async Task Channel_settings_patch_reaches_subscribers_with_welcome_and_icon()
    {
        var (s, op, appId, _) = await ChannelWithMembersAsync(0);
        await using var __ = s;
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        var icon = "data:image/png;base64," + Convert.ToBase64String(png);

        Assert.True(await op.Channel.PatchChannelAsync(ChannelSettingsPatch.Fields(op.Channel.Channel!,
            "2반 알림방", "학부모 공지", "환영합니다", "공지는 여기로 옵니다", "optional", "학생 이름", icon)!));
        Assert.Equal(("2반 알림방", "optional"), (op.Account.Channels[0].Name, op.Channel.Channel!.ExternalIdMode));
        Assert.False(await op.Channel.PatchChannelAsync(new Dictionary<string, string?> { ["external_id_mode"] = "sometimes" }));
        Assert.Equal("외부 ID 사용 방식은 off, optional, required 중 하나입니다.", op.Channel.ErrorMessage);

        var d = s.Device();
        await d.SubscribeAsync(op.Channel.Channel.SubscribeCode);
        Assert.Equal(("환영합니다", "공지는 여기로 옵니다"), (d.Inbox.Feed(appId)[0].Title, d.Inbox.Feed(appId)[0].Body));
        Assert.True(AvatarSource.CanFetch(d.SubscriptionTo(appId).AppIcon));
    }

    [Fact]
    public async Task A_deleted_channel_is_reported_gone()
    {
        var (s, op, appId, _) = await ChannelWithMembersAsync(0);
        await using var __ = s;
        string? gone = null;
        op.Channel.ChannelGone += (_, id) => gone = id;

        s.State.DeleteChannel(appId);
        await op.Channel.LoadAsync(appId);

        Assert.Equal(appId, gone);
        Assert.Null(op.Channel.Channel);
    }
}
