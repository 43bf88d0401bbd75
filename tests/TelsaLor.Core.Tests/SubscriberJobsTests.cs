using TelsaLor.Core.Api;
using TelsaLor.Core.Backup;
using TelsaLor.Core.Inquiry;
using TelsaLor.Core.Local;
using TelsaLor.Core.Sync;
using static TelsaLor.Core.Tests.StandIn;

namespace TelsaLor.Core.Tests;

/// <summary>구독자의 일들 — 앱이 묶는 그대로의 Core 객체를 로컬 서버 대역에 붙여 돌린다.</summary>
public class SubscriberJobsTests
{
    [Fact]
    public async Task Subscribe_by_code_then_sync_shows_channel_and_its_messages()
    {
        await using var s = await StartAsync();
        var (ch, _) = s.Channel("3반 공지");
        using var d = s.Device();

        await d.SubscribeAsync(ch.Code);
        s.State.Post(ch.Id, Notice("내일은 소풍입니다"));
        await d.Sync.SyncAsync();

        Assert.Equal(("3반 공지", ch.Code), (d.SubscriptionTo(ch.Id).AppName, d.SubscriptionTo(ch.Id).SubscribeCode));
        Assert.Equal("내일은 소풍입니다", Assert.Single(d.Inbox.Feed(ch.Id)).Body);
        Assert.Equal(1, d.Inbox.UnreadByApp()[ch.Id]);

        var unknown = await Assert.ThrowsAsync<ApiException>(() => d.Api.SubscribeAsync("NOPE2345", null!));
        Assert.Equal((404, "not_found"), (unknown.StatusCode, unknown.Code));
        var (gone, _) = s.Channel("닫힌 채널");
        s.State.DeleteChannel(gone.Id);
        Assert.Equal("gone", (await Assert.ThrowsAsync<ApiException>(() => d.Api.SubscribeAsync(gone.Code, null!))).Code);
    }

    [Fact]
    public async Task External_id_required_rebind_and_duplicate_confirmed()
    {
        await using var s = await StartAsync();
        var (ch, owner) = s.Channel("수학 학원", mode: "required", prompt: "학번을 입력해 주세요");
        using var a = s.Device();
        using var b = s.Device();
        using var c = s.Device();

        var required = await Assert.ThrowsAsync<ApiException>(() => a.Api.SubscribeAsync(ch.Code, null!));
        Assert.Equal(("external_id_required", "학번을 입력해 주세요"), (required.Code, required.Prompt));
        await a.SubscribeAsync(ch.Code, "S1");

        var bound = await Assert.ThrowsAsync<ApiException>(() => a.Api.SubscribeAsync(ch.Code, "S2"));
        Assert.Equal(("device_bound_to_other", "S1"), (bound.Code, bound.BoundAccount));
        await a.Api.SubscribeAsync(ch.Code, "S2", confirmRebind: true);

        // 필수 모드: 확인해도 넘겨받지 못하고 운영자의 해제 승인을 기다린다.
        var dup = await Assert.ThrowsAsync<ApiException>(() => b.Api.SubscribeAsync(ch.Code, "S2"));
        Assert.Equal(("external_id_duplicate", "required"), (dup.Code, dup.Mode));
        await b.Api.SubscribeAsync(ch.Code, "S2", confirmDuplicate: true);
        await b.Sync.SyncAsync();
        Assert.False(b.SubscriptionTo(ch.Id).ExternalBound);

        // 선택 모드: 확인하면 아이디가 이 기기로 옮겨 온다.
        s.State.PatchApplication(owner, ch.Id, new() { ["external_id_mode"] = "optional" });
        Assert.Equal("optional", (await Assert.ThrowsAsync<ApiException>(() => c.Api.SubscribeAsync(ch.Code, "S2"))).Mode);
        await c.Api.SubscribeAsync(ch.Code, "S2", confirmDuplicate: true);
        await a.Sync.SyncAsync();
        await c.Sync.SyncAsync();
        Assert.Null(a.SubscriptionTo(ch.Id).ExternalId);
        Assert.Equal("S2", c.SubscriptionTo(ch.Id).ExternalId);
    }

    [Fact]
    public async Task Opening_a_channel_marks_it_read_locally_and_on_the_server()
    {
        await using var s = await StartAsync();
        var (ch, _) = s.Channel("동아리");
        using var d = s.Device();
        await d.SubscribeAsync(ch.Code);
        var first = s.State.Post(ch.Id, Notice("모임 공지"));
        s.State.Post(ch.Id, Notice("회비 안내"));
        await d.Sync.SyncAsync();
        Assert.Equal(2, d.Inbox.UnreadByApp()[ch.Id]);

        await d.Inbox.MarkAppReadAsync(ch.Id);
        await d.Sync.RefreshAppAsync(ch.Id);

        Assert.Empty(d.Store.PendingOps());
        Assert.False(d.Inbox.UnreadByApp().ContainsKey(ch.Id));
        Assert.NotNull(Assert.Single(s.State.FindMessage(first.MessageId)!.Deliveries).ReadAt);
        await d.Sync.SyncAsync();
        Assert.All(d.Inbox.Feed(ch.Id), m => Assert.NotNull(m.ReadAt));
    }

    [Fact]
    public async Task Reply_by_choice_and_by_text_with_already_answered_and_expired()
    {
        await using var s = await StartAsync();
        var (ch, _) = s.Channel("학부모회");
        using var d = s.Device();
        await d.SubscribeAsync(ch.Code);
        var vote = s.State.Post(ch.Id, Ask("총회 참석하시나요?", null, "참석", "불참")).MessageId;
        var text = s.State.Post(ch.Id, Ask("건의 사항을 적어 주세요")).MessageId;
        var late = s.State.Post(ch.Id, Ask("설문 마감 임박", s.State.Now.AddMinutes(1), "예", "아니오")).MessageId;
        await d.Sync.SyncAsync();

        Assert.Equal(ReplyOutcome.Answered, await d.Inbox.ReplyChoiceAsync(vote, "참석"));
        Assert.Equal(ReplyOutcome.Answered, await d.Inbox.ReplyBodyAsync(text, "주차 공간이 부족해요"));
        Assert.Equal(ReplyOutcome.AlreadyAnswered, await d.Inbox.ReplyChoiceAsync(vote, "불참"));
        s.State.Advance(TimeSpan.FromMinutes(2));
        Assert.Equal(ReplyOutcome.Expired, await d.Inbox.ReplyChoiceAsync(late, "예"));

        var served = s.State.FindMessage(vote)!.Deliveries.Single();
        Assert.Equal("참석", served.Choice);
        Assert.Equal("주차 공간이 부족해요", s.State.FindMessage(text)!.Deliveries.Single().ReplyBody);
        await d.Sync.SyncAsync();   // 서버 사본이 덮어써도 답한 상태가 유지된다
        var feed = d.Inbox.Feed(ch.Id).ToDictionary(m => m.MessageId);
        Assert.Equal(("answered", "answered", "expired"), (feed[vote].ReplyState, feed[text].ReplyState, feed[late].ReplyState));
        Assert.Equal("주차 공간이 부족해요", feed[text].MyReply);
    }

    [Fact]
    public async Task Unsubscribe_removes_the_channel_and_a_deleted_channel_stays_listed_as_ended()
    {
        await using var s = await StartAsync();
        var (left, _) = s.Channel("그만 볼 채널");
        var (closed, _) = s.Channel("닫힐 채널");
        using var d = s.Device();
        await d.SubscribeAsync(left.Code);
        await d.SubscribeAsync(closed.Code);

        await d.Inbox.UnsubscribeAsync(d.SubscriptionTo(left.Id).SubscriptionId);
        s.State.DeleteChannel(closed.Id);
        await d.Sync.SyncAsync();

        Assert.Empty(d.Store.PendingOps());
        var remaining = Assert.Single(d.Inbox.Subscriptions());
        Assert.Equal((closed.Id, "deleted"), (remaining.AppId, remaining.EndedReason));
        Assert.Equal(0, s.State.Post(left.Id, Notice("아무도 받지 않는다")).QueuedDeliveries);
    }

    [Fact]
    public async Task New_messages_are_announced_once_and_the_first_pull_only_primes()
    {
        await using var s = await StartAsync();
        var (ch, _) = s.Channel("택배 알림");
        using var d = s.Device();
        await d.Api.SubscribeAsync(ch.Code, null!);
        s.State.Post(ch.Id, Notice("지난 소식"));
        var announced = new List<IReadOnlyList<LocalMessage>>();
        d.Poller.NewMessages += (_, list) => announced.Add(list);

        await d.Poller.RefreshNowAsync();
        Assert.Empty(announced);
        s.State.Post(ch.Id, Notice("택배가 도착했습니다"));
        await d.Poller.RefreshNowAsync();
        await d.Poller.RefreshNowAsync();

        Assert.Equal("택배가 도착했습니다", Assert.Single(Assert.Single(announced)).Body);

        // 보고 있는 채널에 온 소식은 알리지 않고 읽음으로 두며, 다음 당기기에서 서버에도 알린다.
        (d.Poller.WindowVisible, d.Poller.ViewingApp) = (() => true, () => ch.Id);
        var seen = s.State.Post(ch.Id, Notice("보는 중에 온 소식"));
        await d.Poller.RefreshNowAsync();
        await d.Poller.RefreshNowAsync();
        Assert.Single(announced);
        Assert.NotNull(Assert.Single(s.State.FindMessage(seen.MessageId)!.Deliveries).ReadAt);
    }

    [Fact]
    public async Task Delta_sync_picks_up_a_message_posted_after_the_first_sync()
    {
        await using var s = await StartAsync();
        var (ch, _) = s.Channel("날씨");
        using var d = s.Device();
        await d.SubscribeAsync(ch.Code);
        s.State.Post(ch.Id, Notice("맑음"));
        await d.Sync.SyncAsync();
        var cursor = d.Store.SyncMeta().LastCursor;
        Assert.NotNull(cursor);

        Assert.Empty(await d.Sync.SyncAsync());   // 바뀐 것이 없으면 커서를 그대로 둔다
        Assert.Equal(cursor, d.Store.SyncMeta().LastCursor);
        s.State.Post(ch.Id, Notice("오후에 비"));
        var fresh = await d.Sync.SyncAsync();

        Assert.Equal("오후에 비", Assert.Single(fresh).Body);
        Assert.NotEqual(cursor, d.Store.SyncMeta().LastCursor);
        Assert.Equal(2, d.Inbox.Feed(ch.Id).Count);
    }

    [Fact]
    public async Task Inquiry_is_sent_and_a_bad_email_is_refused()
    {
        await using var s = await StartAsync();
        using var d = s.Device();
        var info = new InquiryAppInfo("Windows", "1.0.0", "1", "11 (빌드 26100)");

        await d.Api.SubmitInquiryAsync("me@example.com", "알림이 안 와요", InquiryForm.ComposedBody("어제부터요", info), "windows");
        var bad = await Assert.ThrowsAsync<ApiException>(() =>
            d.Api.SubmitInquiryAsync("not-an-email", "제목", InquiryForm.ComposedBody("내용", info), "windows"));

        Assert.Equal(1, s.State.InquiriesFrom("me@example.com"));
        Assert.Equal("이메일 주소를 확인해 주세요.", InquiryForm.ErrorMessage(bad.Code));
    }

    [Fact]
    public async Task Backup_import_resubscribes_channels_on_another_device()
    {
        await using var s = await StartAsync();
        var (piano, _) = s.Channel("피아노");
        var (club, _) = s.Channel("태권도", mode: "optional");
        using var oldPc = s.Device();
        await oldPc.SubscribeAsync(piano.Code);
        await oldPc.SubscribeAsync(club.Code, "kim");
        var file = oldPc.Inbox.Subscriptions().Select(BackupSubscription.From).ToList();
        file.Add(new BackupSubscription { ApplicationId = "app_old", Name = "없어진 채널", SubscribeCode = "ZZZZ9999" });
        file.Add(file.Single(x => x.ApplicationId == piano.Id));

        using var newPc = s.Device();
        var rows = await BackupSubscriptionImport.RunAsync(
            BackupSubscriptionImport.Build(file, newPc.Inbox.Subscriptions().Select(x => x.AppId).ToHashSet()),
            x => newPc.Api.SubscribeAsync(x.SubscribeCode, x.ExternalId!));
        var outcome = rows.ToLookup(r => r.ApplicationId, r => r.Outcome);
        Assert.Equal([SubscriptionImportOutcome.Subscribed, SubscriptionImportOutcome.DuplicateInFile], outcome[piano.Id].Order());
        Assert.Equal(SubscriptionImportOutcome.CodeGone, Assert.Single(outcome["app_old"]));
        var confirm = rows.Single(r => r.ApplicationId == club.Id);
        Assert.Equal(SubscriptionImportOutcome.DuplicateConfirmable, confirm.Outcome);

        await newPc.Api.SubscribeAsync(confirm.SubscribeCode, confirm.ExternalId!, confirmDuplicate: true);
        await newPc.Sync.SyncAsync();
        Assert.Equal(new[] { club.Id, piano.Id }.Order(), newPc.Inbox.Subscriptions().Select(x => x.AppId).Order());
        Assert.Equal("kim", newPc.SubscriptionTo(club.Id).ExternalId);
    }

    [Fact]
    public async Task Unknown_token_reregisters_and_wipes_the_cache_for_the_new_owner()
    {
        await using var s = await StartAsync();
        var (ch, _) = s.Channel("회사 공지");
        using var d = s.Device();
        await d.SubscribeAsync(ch.Code);
        s.State.Post(ch.Id, Notice("전 기기의 메시지"));
        await d.Sync.SyncAsync();
        var old = d.Tokens.DeviceToken!;

        s.State.RevokeDevice(old);
        await d.Sync.SyncAsync();   // 401 → 한 번 다시 등록하고 같은 요청을 되풀이한다
        await d.Sync.SyncAsync();   // 캐시 주인이 바뀌었다 → 비운다

        Assert.NotEqual(old, d.Tokens.DeviceToken);
        Assert.Equal(d.Tokens.DeviceToken, d.Store.SyncMeta().DeviceToken);
        Assert.Empty(d.Inbox.Feed(null));
        Assert.Empty(d.Inbox.Subscriptions());
    }
}
