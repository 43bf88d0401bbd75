using TelsaLor.Core.Notifications;
using TelsaLor.Core.Update;

namespace TelsaLor.Core.Tests;

/// <summary>업데이트 확인(배포 정보 읽기, 안내 여부, 수동 확인 문구)과 토스트 클릭 인수의 왕복.</summary>
public sealed class UpdateAndToastTests
{
    /// <summary>"k=v;k=v" → 토스트 인수 사전.</summary>
    private static Dictionary<string, string> Args(string pairs) =>
        pairs.Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0], p => p[1]);

    [Theory]
    [InlineData(11, null, true)]    // 새 빌드
    [InlineData(10, null, false)]   // 설치된 빌드와 같음
    [InlineData(11, 11, false)]     // 「나중에」로 넘긴 빌드
    [InlineData(12, 11, true)]      // 넘긴 것보다 더 새 빌드
    public void Offers_only_a_newer_build_that_was_not_dismissed(int build, int? dismissed, bool offered) =>
        Assert.Equal(offered, UpdateDecision.ShouldOffer(new AppRelease("1.0", build, "https://example.com/a"), 10, dismissed));

    [Fact]
    public void Manual_check_reports_each_kind_with_its_message()
    {
        var newer = new AppRelease("1.5.0", 230, "https://example.com/a");
        var same = newer with { Version = "1.4.0", Build = 217 };

        Assert.Equal(ManualCheckKind.Available, UpdateDecision.ManualCheck(newer, 217));
        Assert.Equal("새 버전 1.5.0(빌드 230)이(가) 있습니다. 지금 버전은 1.4.0(빌드 217)입니다.",
            UpdateDecision.ManualCheckMessage(ManualCheckKind.Available, newer, "1.4.0", 217));

        Assert.Equal(ManualCheckKind.UpToDate, UpdateDecision.ManualCheck(same, 217));
        Assert.Equal("최신 버전입니다. (1.4.0, 빌드 217)",
            UpdateDecision.ManualCheckMessage(ManualCheckKind.UpToDate, same, "1.4.0", 217));

        // 배포 정보를 받지 못함(서버에 없음·읽을 수 없음).
        Assert.Equal(ManualCheckKind.Failed, UpdateDecision.ManualCheck(null, 217));
        Assert.Equal("업데이트를 확인하지 못했습니다. 잠시 뒤 다시 시도해 주세요.",
            UpdateDecision.ManualCheckMessage(ManualCheckKind.Failed, null, "1.4.0", 217));
    }

    [Theory]
    [InlineData("""{"version":"1.4.0","build":"217","url":"https://e.com/a"}""")]    // build가 숫자가 아님
    [InlineData("""[]""")]
    [InlineData("<html>not found</html>")]
    public void Unreadable_release_is_refused(string json) => Assert.Null(UpdateDecision.Parse(json));

    [Theory]
    [InlineData(ToastAction.Open, null)]
    [InlineData(ToastAction.Reply, "참석")]
    [InlineData(ToastAction.ReplyText, null)]
    public void Message_toast_args_round_trip(ToastAction action, string? choice)
    {
        var args = new ToastArgs(action, "m1", "app1", choice);
        Assert.True(ToastArgs.TryParse(args.ToArguments(), out var parsed));
        Assert.Equal(args, parsed);
    }

    [Theory]
    [InlineData("action=reply;mid=m1;app=app1")]             // 선택지 없는 답
    [InlineData("action=delete;mid=m1;app=app1")]            // 모르는 action
    [InlineData("action=open;mid=m1")]                       // app 없음
    [InlineData("kind=todo;todo=t1")]                        // 리마인더 클릭
    public void Message_toast_args_refuse_incomplete_clicks(string pairs) =>
        Assert.False(ToastArgs.TryParse(Args(pairs), out _));

    [Theory]
    [InlineData("kind=todo;todo=t1", ReminderKind.Todo, "t1")]
    [InlineData("kind=dday;dday=d1", ReminderKind.DDay, "d1")]
    public void Reminder_toast_args_read_the_reminder_payload(string pairs, ReminderKind kind, string itemId)
    {
        Assert.True(ReminderToastArgs.TryParse(Args(pairs), out var parsed));
        Assert.Equal(new ReminderToastArgs(kind, itemId), parsed);
    }

    [Theory]
    [InlineData("kind=todo;dday=d1")]                        // 다른 종류 이름의 항목
    [InlineData("kind=memo;memo=x")]                         // 모르는 종류
    [InlineData("action=open;mid=m1;app=app1")]              // 메시지 클릭
    public void Reminder_toast_args_refuse_other_clicks(string pairs) =>
        Assert.False(ReminderToastArgs.TryParse(Args(pairs), out _));
}
