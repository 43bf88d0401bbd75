using System.Text.RegularExpressions;
using TelsaLor.Core.Developer;
using static TelsaLor.Core.Tests.StandIn;

namespace TelsaLor.Core.Tests;

/// <summary>개발자 탭의 일들 — 화면이 부르는 그대로의 Core 조각(키 저장소, 코드 조각, 예시, 문서 주소).</summary>
public class DeveloperTabTests
{
    private const string ApiBase = "http://127.0.0.1:8080/";

    [Fact]
    public void Every_snippet_calls_the_api_base_with_the_key_from_the_environment()
    {
        foreach (var lang in SnippetLanguages.All)
        foreach (var step in IntegrationSteps.All)
        foreach (var uc in DevUseCase.All)
        {
            var code = DeveloperSnippets.Code(lang, step, uc, ApiBase);
            var where = $"{lang}/{step}/{uc.Id}";
            Assert.True(code.Contains("http://127.0.0.1:8080/v1/"), where);
            Assert.DoesNotContain("8080//", code);
            Assert.Contains("TELSALOR_API_KEY", code);
            Assert.DoesNotMatch(new Regex("@[A-Z]+@"), code);
            Assert.DoesNotContain('\r', code);
            // 답 받기 사례만 선택지를 보낸다.
            if (step == IntegrationStep.Send)
                Assert.True(uc.IsAsk == (code.Contains("승인") && code.Contains("반려")), where);
            // 탈퇴 단계는 Placement가 안내하는 외부 ID 엔드포인트를 부른다.
            if (step == IntegrationStep.Disconnect)
                Assert.True(code.Contains("http://127.0.0.1:8080/v1/subscriptions/external?external_id="), where);
        }
    }

    [Fact]
    public void Stored_choices_round_trip_and_unknown_values_fall_back()
    {
        foreach (var lang in SnippetLanguages.All) Assert.Equal(lang, SnippetLanguages.Parse(lang.Raw()));
        foreach (var step in IntegrationSteps.All) Assert.Equal(step, IntegrationSteps.Parse(step.Number()));
        foreach (var uc in DevUseCase.All) Assert.Same(uc, DevUseCase.ById(uc.Id));

        Assert.Equal(SnippetLanguage.Node, SnippetLanguages.Parse(null!));
        Assert.Equal(SnippetLanguage.Node, SnippetLanguages.Parse("cobol"));
        Assert.Equal(IntegrationStep.Send, IntegrationSteps.Parse(null));
        Assert.Equal(IntegrationStep.Send, IntegrationSteps.Parse(9));
        Assert.Same(DevUseCase.All[0], DevUseCase.ById(null!));
    }

    [Fact]
    public void Scenarios_list_each_flow_ending_at_the_receiver_with_filled_code_and_known_docs()
    {
        var all = DeveloperScenarios.All(ApiBase, SnippetLanguage.Python);

        Assert.Equal(DevScenarios.All, all.Select(s => s.Id));
        foreach (var s in all)
        {
            Assert.True(s.Flow.Count >= 3, s.Title);
            Assert.True(s.Flow[^1].Recv, s.Title);
            Assert.Single(s.Flow, b => b.Recv);
            Assert.NotEmpty(s.Tabs);
            foreach (var code in s.Tabs.Select(t => t.Code).Append(s.ExtraCode ?? ""))
                Assert.DoesNotContain("@BASE@", code);
            Assert.Contains(s.Tabs.Select(t => t.Code).Append(s.ExtraCode ?? ""), c => c.Contains("http://127.0.0.1:8080/v1/"));
            // 관련 문서 칸은 문서 목록에 있는 것만(슬러그 없음 = 빠른 시작).
            Assert.All(s.DocSlugs, slug => Assert.Contains(DeveloperLinks.Docs, d => d.Slug == slug));
        }
        // 웹 서비스 예시의 탭은 고른 언어의 코드 조각이다.
        var web = all[0];
        Assert.Equal(DeveloperSnippets.Code(SnippetLanguage.Python, IntegrationStep.Connect, DevUseCase.All[0], ApiBase),
            web.Tabs.Single(t => t.Id == "connect").Code);
    }

    [Fact]
    public void Docs_sheet_keeps_its_own_pages_and_sends_other_links_out()
    {
        var web = DeveloperLinks.WebBase("http://127.0.0.1:5000/site");
        Assert.Equal(new Uri("https://www.telsalor.example"), DeveloperLinks.WebBase("ftp://files.example"));
        Assert.Equal(new Uri("https://www.telsalor.example"), DeveloperLinks.WebBase(null));

        foreach (var doc in DeveloperLinks.Docs)
            Assert.True(DeveloperLinks.IsInsideDocs(DeveloperLinks.DocUrl(web, doc.Slug), web), doc.Id);
        Assert.Equal("http://127.0.0.1:5000/docs?embed=1", DeveloperLinks.DocUrl(web, null).ToString());
        Assert.Equal("http://127.0.0.1:5000/docs/send", DeveloperLinks.DocUrl(web, "send", embed: false).ToString());

        foreach (var outside in new[]
                 {
                     "http://127.0.0.1:5000/docs-evil", "http://127.0.0.1:5000/pricing", "http://127.0.0.1:5001/docs/send",
                     "https://elsewhere.example/docs/send",
                 })
            Assert.False(DeveloperLinks.IsInsideDocs(new Uri(outside), web), outside);
    }

    [Fact]
    public async Task Key_card_shows_the_sample_then_masks_and_reveals_refuses_an_expired_plan_and_asks_for_login_when_the_session_ends()
    {
        await using var s = await StartAsync();
        var op = s.Operator();
        await op.OpenNewChannelAsync(s.State, "dev@example.com", "배포 알림");
        var dev = op.Developer;
        var loginRequests = 0;
        dev.LoginRequired += (_, _) => loginRequests++;

        dev.OnAppear();
        Assert.Equal(op.Account.Channels[0].Id, dev.SelectedChannelId);
        Assert.Equal(DeveloperSnippets.MaskedPlaceholder, dev.DisplayKey(reveal: true));

        // 응답이 오기 전에 화면을 떠났으면 키를 들고 있지 않는다.
        dev.IsViewing = () => false;
        await dev.EnsureKeyAsync();
        Assert.Equal((DevKeyState.NotLoaded, null), (dev.State, dev.Key));

        // 취소된 요청은 불러오는 중에 머물지 않는다 — 다음 요청이 키를 받는다.
        dev.IsViewing = () => true;
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => dev.EnsureKeyAsync(new CancellationToken(true)));
        Assert.Equal(DevKeyState.NotLoaded, dev.State);
        await dev.EnsureKeyAsync();
        var key = Assert.IsType<string>(dev.Key);
        Assert.Equal(DevKeyState.Loaded, dev.State);
        Assert.Equal(key, dev.DisplayKey(reveal: true));
        Assert.Equal("briraria_live_••••••" + key[^4..], dev.DisplayKey(reveal: false));
        Assert.Equal(op.Account.Channels[0].ApiKeyMasked, dev.DisplayKey(reveal: false));

        // 요금제가 끝났으면 키를 받지 못하고 요금제 안내를 보인다.
        s.State.SetPlan("dev@example.com", "expired");
        dev.DropKey();
        await dev.EnsureKeyAsync();
        Assert.Equal((DevKeyState.Failed, true), (dev.State, dev.NoticeIsPlan));

        // 서버 쪽 세션이 끝났으면 401 — 로그인을 다시 청한다.
        s.State.Logout(op.Session.Session);
        dev.DropKey();
        await dev.EnsureKeyAsync();
        Assert.Equal((DevKeyState.Failed, 1, null), (dev.State, loginRequests, dev.Key));

        // 로그아웃한 뒤(앱이 Reset을 부른다)에는 요청을 보내지 않고 표본만 보인다.
        await op.Account.LogoutAsync();
        dev.Reset();
        await dev.EnsureKeyAsync();
        Assert.Equal((DevKeyState.NotLoaded, 1, null), (dev.State, loginRequests, dev.ValidChannelId));
        Assert.Equal(DeveloperSnippets.MaskedPlaceholder, dev.DisplayKey(reveal: true));
    }
}
