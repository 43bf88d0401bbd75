/*
 * Builds the four example scenarios of the developer "browse examples" screen (web service,
 * Mac/Windows app, monitoring and scripts) as DevScenario records, in the order DevScenarios.All
 * gives. Scenario turns the server address into a versioned prefix and dispatches on the id. Each
 * builder writes its code samples as string templates passed through Fill, which swaps @BASE@ for
 * that prefix, then hands texts, flow boxes, tabs and preview notifications to the DevScenario
 * constructor. Only the web builder uses the chosen snippet language, through
 * DeveloperSnippets.Code. Nothing is cached: every call builds fresh strings and records, and only
 * the empty NoChoices list is shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaLor.Core.Developer;

/// <summary>
/// "예시 둘러보기"의 네 가지 묶음. 묶음마다 설명·준비 단계·코드 탭·미리보기 알림을 담는다.
/// </summary>
public static class DeveloperScenarios
{
    /// <param name="apiBase">서버 주소. '/v1'을 붙여 쓴다.</param>
    public static IReadOnlyList<DevScenario> All(string apiBase, SnippetLanguage webLanguage)
        => DevScenarios.All.Select(id => Scenario(id, apiBase, webLanguage)).ToList();

    /// <summary>
    /// Derives the versioned prefix once and passes it to every builder, so all embedded samples
    /// call the same /v1 endpoints. The web builder also receives the raw apiBase, because its tab
    /// code comes from DeveloperSnippets.Code rather than from Fill. The language argument reaches
    /// only that builder and has no effect on the other three. Any id other than Web, Desktop or
    /// Monitoring, Script included, falls to the discard arm and gets the script builder.
    /// </summary>
    public static DevScenario Scenario(DevScenarioId id, string apiBase, SnippetLanguage webLanguage)
    {
        var b = apiBase.TrimEnd('/') + "/v1";
        return id switch
        {
            DevScenarioId.Web => Web(b, apiBase, webLanguage),
            DevScenarioId.Desktop => Desktop(b),
            DevScenarioId.Monitoring => Monitoring(b),
            _ => Script(b),
        };
    }

    // 줄바꿈을 LF로 정규화하고 @BASE@를 서버 주소로 바꾼다.
    private static string Fill(string t, string b) => t.Replace("\r\n", "\n").Replace("@BASE@", b);

    /// <summary>선택지 없는 미리보기 알림.</summary>
    private static DevPreviewNoti Noti(string app, string time, string title, string body)
        => new(app, time, title, body, NoChoices);

    /// <summary>
    /// One shared empty list is given to every preview notification built by Noti, so choice-less
    /// previews carry an empty list and never null. It is a static field, so it is initialised
    /// before Noti first reads it, even though it is declared below that method.
    /// </summary>
    private static readonly IReadOnlyList<string> NoChoices = Array.Empty<string>();

    // ---- ① 웹 서비스 -------------------------------------------------

    private static DevScenario Web(string b, string apiBase, SnippetLanguage lang)
    {
        // The web tab snippets are built for the first entry of DevUseCase.All. Because this
        // indexes with [0], that collection must hold at least one entry, or building the web
        // scenario throws.
        var order = DevUseCase.All[0];
        // This local function captures lang, order and the unversioned apiBase, so the three tabs
        // below differ only in the IntegrationStep they request. Unlike every other sample in this
        // class, these tab texts are not passed through Fill here. No @BASE@ replacement or
        // line-ending normalisation is applied to them in this method.
        string Snippet(IntegrationStep step) => DeveloperSnippets.Code(lang, step, order, apiBase);

        // 예약 전날 선택지로 묻는 코드
        var q = Fill(
            "// 선택지로 묻고, 회원의 답을 예약 시스템에 반영한다\n"
          + "const r = await fetch(\"@BASE@/messages\", {\n"
          + "  method: \"POST\",\n"
          + "  headers: {\n"
          + "    \"Authorization\": `Bearer ${process.env.TELSALOR_API_KEY}`,\n"
          + "    \"Content-Type\": \"application/json\",\n"
          + "  },\n"
          + "  body: JSON.stringify({\n"
          + "    to: `ext:${booking.userId}`,\n"
          + "    kind: \"ask\",\n"
          + "    title: \"내일 14:00 커트 예약\",\n"
          + "    body: \"방문하시나요?\",\n"
          + "    choices: [\"방문합니다\", \"취소할게요\"],\n"
          + "  }),\n"
          + "});\n"
          + "const { message_id } = await r.json();\n"
          + "// 답은 GET @BASE@/messages/{message_id}/replies?wait=30 으로 받습니다(최대 30초씩 기다립니다)",
            b);

        // The same instance is used twice: as the sixth constructor argument and as the first item
        // of the preview notification list. The card and the phone mock-up therefore show one
        // identical shipping notification; the other builders repeat this pattern.
        var noti = Noti("○○몰", "지금", "주문하신 운동화가 출발했습니다", "내일 도착 예정 · 누르면 주문 화면");
        // Null goes in the position where the desktop builder passes its API-key warning, so this
        // scenario carries no such text. Its three flow boxes put Lit and Recv on the same last
        // box, while the other builders put Recv on a box after the Lit one. The tabs connect,
        // send and disconnect each pair a Snippet step with a caption. The follow-up section gets
        // q, whose fetch now targets the prefix plus "/messages". The second preview is built
        // directly with two choices, since Noti always supplies NoChoices.
        return new DevScenario(
            DevScenarioId.Web, "웹 서비스", "Globe", "회원에게 주문·예약·결제 알림을 앱 없이",
            new[] { "마이페이지 「알림 받기」", "구독 링크", "to: ext:회원ID" },
            noti, "회원에게 주문·예약 알림을, 휴대폰 앱을 만들지 않고",
            "쇼핑몰·예약·학원 관리 서비스를 운영합니다. 상태가 바뀔 때마다 회원에게 알리고 싶지만 휴대폰 앱을 따로 만들 여력은 없습니다. "
          + "회원이 「휴대폰 알림 받기」를 한 번 누르게 하면, 그 뒤로는 회원 ID로 보내기만 하면 됩니다.",
            null,
            new DevFlowBox[]
            {
                new("마이페이지 「알림 받기」", "서버가 회원 ID로 구독 링크 발급"),
                new("회원이 링크·QR을 엶", "TelsaLor 앱 구독 + 회원 ID 묶임"),
                new("주문 상태가 바뀔 때", "to: \"ext:회원ID\"", Lit: true, Recv: true),
            },
            "준비 — 한 번만",
            new[]
            {
                "채널 «○○몰 알림»을 만들고, 키를 서버 환경변수 `TELSALOR_API_KEY`에 둡니다.",
                "마이페이지나 주문 완료 화면에 「휴대폰 알림 받기」 자리를 만듭니다. 휴대폰이면 버튼, PC면 QR로 보여 줍니다.",
                "탈퇴·알림 끄기 화면에서 연결 해제를 부릅니다.",
            },
            new DevToolTab[]
            {
                new("connect", "① 알림 받기 버튼", Snippet(IntegrationStep.Connect), "① 탭: 회원이 「휴대폰 알림 받기」를 누를 때 서버가 부릅니다. 받은 url을 버튼 링크나 QR로 보여 줍니다."),
                new("send", "② 상태가 바뀔 때", Snippet(IntegrationStep.Send), "② 탭: 주문 상태가 «배송 중»으로 바뀌는 곳에서 회원 ID로 보냅니다. url을 넣으면 알림을 눌러 주문 화면으로 갑니다."),
                new("disconnect", "③ 탈퇴할 때", Snippet(IntegrationStep.Disconnect), "③ 탭: 회원 탈퇴나 「알림 끄기」에서 부릅니다. 이미 연결이 없어도 오류가 아닙니다."),
            },
            "한 걸음 더 — 예약 전날 «방문하시나요?»를 답으로 받기", q,
            DevScenarioMock.WebMyPage, "18:20", "10월 21일 수요일",
            new[]
            {
                noti,
                new DevPreviewNoti("모아 헤어", "1시간 전", "내일 14:00 커트 예약", "방문하시나요?", new[] { "방문합니다", "취소할게요" }),
            },
            new[]
            {
                "구독 링크는 한 번 쓰면 끝나고, 기본 24시간(최대 30일) 뒤 만료됩니다.",
                "화면에서 «연결됨»을 바로 띄우려면 6자리 코드의 url을 QR로 쓰십시오 — 상태를 확인할 수 있습니다.",
                "한 회원이 휴대폰을 두 대 써도 같은 회원 ID로 모두 받습니다.",
            },
            new[] { "subscribe", "send", "status" });
    }

    // ---- ② 맥·윈도우 앱 ----------------------------------------------

    private static DevScenario Desktop(string b)
    {
        // ---- 앱 버튼 누를 때 → POST /v1/pairing-codes -----------------
        var receive = Fill(
            "// 내 서버(Node) — 설정 화면에서 「휴대폰 알림」을 열면 6자리 코드를 발급한다\n"
          + "const H = {\n"
          + "  \"Authorization\": `Bearer ${process.env.TELSALOR_API_KEY}`,\n"
          + "  \"Content-Type\": \"application/json\",\n"
          + "};\n\n"
          + "app.post(\"/me/phone-pairing\", auth, async (req, res) => {\n"
          + "  const r = await fetch(\"@BASE@/pairing-codes\", {\n"
          + "    method: \"POST\", headers: H,\n"
          + "    body: JSON.stringify({ external_id: String(req.user.id) }),  // 이 계정 ID로 묶인다\n"
          + "  });\n"
          + "  const { code, url, expires_at } = await r.json();\n"
          + "  res.json({ code, url, expires_at });  // 앱은 code를 크게, url을 QR로 보여 준다\n"
          + "});\n\n"
          + "// 앱이 2~3초마다 묻는 곳 — 코드가 쓰였는지 확인한다(실제로는 발급한 code를 계정에 저장해 두고 그 code만 조회합니다)\n"
          + "app.get(\"/me/phone-pairing/:code\", auth, async (req, res) => {\n"
          + "  const r = await fetch(`@BASE@/pairing-codes/${encodeURIComponent(req.params.code)}`, { headers: H });\n"
          + "  const { status } = await r.json();  // \"pending\" | \"redeemed\" | \"expired\"\n"
          + "  res.json({ connected: status === \"redeemed\", expired: status === \"expired\" });\n"
          + "});",
            b);

        // ---- 끝났을 때 → POST /v1/messages ----------------------------
        var send = Fill(
            "// 2. 내 서버(Node) — 로그인한 사용자 계정 ID로 TelsaLor에 보낸다\n"
          + "app.post(\"/jobs/done\", auth, async (req, res) => {\n"
          + "  await fetch(\"@BASE@/messages\", {\n"
          + "    method: \"POST\",\n"
          + "    headers: {\n"
          + "      \"Authorization\": `Bearer ${process.env.TELSALOR_API_KEY}`,\n"
          + "      \"Content-Type\": \"application/json\",\n"
          + "    },\n"
          + "    body: JSON.stringify({\n"
          + "      to: `ext:${req.user.id}`,\n"
          + "      title: req.body.title,\n"
          + "      body: `${req.body.took} 걸렸습니다.`,\n"
          + "    }),\n"
          + "  });\n"
          + "  res.sendStatus(204);\n"
          + "});",
            b);

        // 앱(윈도우) → 내 서버. 앱 코드에는 키와 TelsaLor 주소가 없다.
        var appCode =
            "// 1. 앱(윈도우, C#) — 키 없이, 내 서버에만 «끝났다»를 알린다(내 서버 로그인 세션으로 부릅니다)\n"
          + "await http.PostAsJsonAsync(\"https://api.clipmaker.example/jobs/done\",\n"
          + "    new { jobId = job.Id, title = \"4K 인코딩 완료\", took = \"2시간 14분\" });\n";

        // The Swift sample contains neither @BASE@ nor a CR character, so Fill returns it
        // unchanged. The C# sample above is not passed through Fill at all. Both post to the app's
        // own server host instead of the TelsaLor prefix. Each app sample ends in "\n" and is
        // joined to the shared send sample with another "\n", which leaves exactly one blank line
        // between the app part and the server part of every desktop tab.
        var appSwift = Fill(
            "// 1. 앱(맥, Swift) — 키 없이, 내 서버에만 «끝났다»를 알린다(내 서버 로그인 세션으로 부릅니다)\n"
          + "var req = URLRequest(url: URL(string: \"https://api.clipmaker.example/jobs/done\")!)\n"
          + "req.httpMethod = \"POST\"\n"
          + "req.setValue(\"application/json\", forHTTPHeaderField: \"Content-Type\")\n"
          + "req.httpBody = try JSONEncoder().encode(\n"
          + "    [\"jobId\": job.id, \"title\": \"4K 인코딩 완료\", \"took\": \"2시간 14분\"])\n"
          + "_ = try await URLSession.shared.data(for: req)\n",
            b);

        // The Electron sample has the same shape as the other two. The three desktop tabs differ
        // only in this first part, because send is appended unchanged to each, so editing the
        // server half of send changes all three tabs at once.
        var appElectron = Fill(
            "// 1. 앱(Electron) — 키 없이, 내 서버에만 «끝났다»를 알린다(내 서버 로그인 세션으로 부릅니다)\n"
          + "await fetch(\"https://api.clipmaker.example/jobs/done\", {\n"
          + "  method: \"POST\",\n"
          + "  headers: { \"Content-Type\": \"application/json\" },\n"
          + "  body: JSON.stringify({ jobId: job.id, title: \"4K 인코딩 완료\", took: \"2시간 14분\" }),\n"
          + "});\n",
            b);

        // This preview text matches what the samples produce. The app samples send title "4K 인코딩
        // 완료" and took "2시간 14분", and send's body template `${req.body.took} 걸렸습니다.` turns that
        // into exactly "2시간 14분 걸렸습니다.". The second preview, from "어제", is also built with Noti
        // and so has no choices.
        var noti = Noti("클립메이커", "지금", "4K 인코딩 완료", "2시간 14분 걸렸습니다.");
        // This is the only builder that passes a non-null string in the warning position. Its four
        // flow boxes trace app, own server, TelsaLor and phone. The follow-up section shows
        // receive, the pairing-code server: it POSTs external_id to the prefix plus
        // "/pairing-codes" and maps the polled status to connected only when "redeemed" and to
        // expired only when "expired". A "pending" code therefore yields both false. The tab ids
        // are csharp, swift and electron.
        return new DevScenario(
            DevScenarioId.Desktop, "맥 · 윈도우 앱", "Desktop", "내 프로그램의 긴 작업이 끝나면 사용자 폰으로",
            new[] { "앱 설정 QR 연결", "내 서버(키 보관)", "to: ext:계정ID" },
            noti, "내 프로그램의 긴 작업이 끝나면, 자리를 뜬 사용자 폰으로",
            "영상 인코딩·백업·데이터 처리처럼 몇 시간 걸리는 맥·윈도우 프로그램을 만듭니다. 사용자는 작업을 걸어 두고 자리를 뜹니다. "
          + "앱 설정에서 휴대폰을 한 번 연결해 두면, 작업이 끝날 때 그 사람 폰에만 알림이 갑니다.",
            "API 키를 앱 안에 넣지 마십시오. 배포된 프로그램은 누구나 뜯어 볼 수 있습니다. 앱은 내 서버에 «끝났다»만 알리고, TelsaLor에는 서버가 보냅니다. 나 혼자 쓰는 도구라면 「스크립트 · 자동화」 방식이 더 간단합니다.",
            new DevFlowBox[]
            {
                new("내 앱 (맥·윈도우)", "«작업 끝남»만 알림"),
                new("내 서버", "API 키는 여기에만"),
                new("TelsaLor", "ext:계정ID", Lit: true),
                new("사용자 휴대폰", "잠금화면 알림", Recv: true),
            },
            "휴대폰 연결 — 사용자당 한 번",
            new[]
            {
                "사용자가 앱 설정의 「휴대폰 알림」을 열면, 서버가 그 계정 ID로 6자리 코드를 발급합니다 — `POST /v1/pairing-codes`",
                "앱은 코드와 QR을 보여 줍니다. 사용자가 TelsaLor 앱으로 QR을 찍거나 코드를 넣습니다.",
                "서버가 코드 상태를 확인해 `redeemed`가 되면 앱에 «연결됨»을 띄웁니다.",
            },
            new DevToolTab[]
            {
                new("csharp", "C# (윈도우) + 서버", appCode + "\n" + send, "앱 코드에는 키도 TelsaLor 주소도 없습니다. 아래 서버 코드만 키를 읽습니다."),
                new("swift", "Swift (맥) + 서버", appSwift + "\n" + send, "앱 코드에는 키도 TelsaLor 주소도 없습니다. 아래 서버 코드만 키를 읽습니다."),
                new("electron", "Electron + 서버", appElectron + "\n" + send, "앱 코드에는 키도 TelsaLor 주소도 없습니다. 아래 서버 코드만 키를 읽습니다."),
            },
            "한 걸음 더 — 설정 화면의 휴대폰 연결 (서버 코드)", receive,
            DevScenarioMock.DesktopSettings, "16:47", "10월 21일 수요일",
            new[]
            {
                noti,
                Noti("클립메이커", "어제", "내보내기 실패 · 디스크 공간 부족", "D: 드라이브에 12GB가 더 필요합니다."),
            },
            new[]
            {
                "6자리 코드는 한 번 쓰면 끝나고 10분 뒤 만료됩니다.",
                "사용자가 휴대폰을 바꾸면 설정에서 다시 연결하면 됩니다. 같은 계정 ID로 묶입니다.",
                "실패 알림은 `priority: high`로 잠금화면에 바로 띄우십시오.",
            },
            new[] { "subscribe", "send", "status" });
    }

    // ---- ③ 모니터링 --------------------------------------------------

    private static DevScenario Monitoring(string b)
    {
        // ① 셸 헬스체크 — cron이 1분마다 부르고, 같은 장애는 처음 한 번만 알린다
        var healthcheck = Fill(
            "# /etc/cron.d/check-api — 1분마다:  * * * * * root /opt/check-api.sh\n"
          + ". /etc/telsalor.env   # export TELSALOR_API_KEY=…  (cron은 환경변수를 물려받지 않으므로 root만 읽는 파일에서, chmod 600)\n"
          + "URL=https://api.myshop.example/health\n"
          + "FLAG=/tmp/api-down\n\n"
          + "send() {\n"
          + "  curl -s @BASE@/messages \\\n"
          + "    -H \"Authorization: Bearer $TELSALOR_API_KEY\" \\\n"
          + "    -H \"Content-Type: application/json\" \\\n"
          + "    -d \"{\\\"to\\\":\\\"broadcast\\\",\\\"priority\\\":\\\"$1\\\",\\\"title\\\":\\\"$2\\\",\\\"body\\\":\\\"$3\\\"}\"\n"
          + "}\n\n"
          + "if ! curl -fsS --max-time 5 \"$URL\" >/dev/null; then\n"
          + "  # 같은 장애를 1분마다 보내지 않도록 처음 한 번만\n"
          + "  [ -f $FLAG ] || { send high \"[장애] api-02 응답 없음\" \"헬스체크 5초 초과 · $(date +%H:%M)\"; touch $FLAG; }\n"
          + "elif [ -f $FLAG ]; then\n"
          + "  send normal \"[복구] api-02 정상\" \"$(date +%H:%M) 응답 확인\"; rm $FLAG\n"
          + "fi",
            b);

        // ② Uptime Kuma — 설정 > 알림 > 새로 만들기
        var kuma = Fill(
            "# Uptime Kuma → 설정 → 알림 → 알림 설정에서 새 알림을 만들고 아래 값을 넣는다\n"
          + "Notification Type   Webhook\n"
          + "Post URL            @BASE@/messages\n"
          + "Request Body        Custom Body\n"
          + "Additional Headers  아래 JSON\n\n"
          + "# Custom Body\n"
          + "{\"to\":\"broadcast\",\"priority\":\"high\",\"title\":\"{{ monitorJSON['name'] }}\",\"body\":\"{{ msg }}\"}\n"
          + "# 복구 알림도 같은 본문으로 갑니다 — 나누려면 {{ heartbeatJSON['status'] }}(0 = 장애, 1 = 복구)로 priority를 가르십시오\n\n"
          + "# Additional Headers\n"
          + "{\"Authorization\":\"Bearer <API 키>\"}",
            b);

        // ③ Prometheus Alertmanager — alertmanager.yml의 receivers에 넣는다
        var prom = Fill(
            "# ───── 파일 1: alertmanager.yml ─────\n"
          + "# 웹훅은 아래 중계로 보낸다(Alertmanager는 본문 형식을 바꿀 수 없다). 중계는 같은 서버에서 돌린다\n"
          + "route:\n"
          + "  receiver: telsalor\n"
          + "receivers:\n"
          + "  - name: telsalor\n"
          + "    webhook_configs:\n"
          + "      - url: http://127.0.0.1:9099/alert\n"
          + "        send_resolved: true\n\n"
          + "// ───── 파일 2: relay.mjs ─────\n"
          + "// Alertmanager 웹훅을 받아 TelsaLor로 옮기는 중계 (node relay.mjs)\n"
          + "import http from \"node:http\";\n\n"
          + "http.createServer((req, res) => {\n"
          + "  let raw = \"\";\n"
          + "  req.on(\"data\", (c) => (raw += c));\n"
          + "  req.on(\"end\", async () => {\n"
          + "    try {\n"
          + "      const { alerts = [] } = JSON.parse(raw);\n"
          + "      for (const a of alerts) {\n"
          + "        const firing = a.status === \"firing\";\n"
          + "        await fetch(\"@BASE@/messages\", {\n"
          + "          method: \"POST\",\n"
          + "          headers: {\n"
          + "            \"Authorization\": `Bearer ${process.env.TELSALOR_API_KEY}`,\n"
          + "            \"Content-Type\": \"application/json\",\n"
          + "          },\n"
          + "          body: JSON.stringify({\n"
          + "            to: \"broadcast\",\n"
          + "            priority: firing ? \"high\" : \"normal\",\n"
          + "            title: `${firing ? \"[장애]\" : \"[복구]\"} ${a.labels.alertname}`,\n"
          + "            body: a.annotations?.summary ?? a.labels.instance ?? \"\",\n"
          + "          }),\n"
          + "        });\n"
          + "      }\n"
          + "      res.end(\"ok\");\n"
          + "    } catch { res.statusCode = 500; res.end(); }\n"
          + "  });\n"
          + "}).listen(9099, \"127.0.0.1\");   // 바깥에 열지 않는다",
            b);

        // ④ Zabbix — 알림 → 미디어 타입 → 새 미디어 타입(Webhook)
        var zabbix = Fill(
            "// Zabbix → 알림 → 미디어 타입 → 새 미디어 타입: 이름 TelsaLor, 유형 Webhook\n"
          + "// 매개변수:  key = {$TELSALOR_API_KEY}   url = @BASE@/messages\n"
          + "//            subject = {ALERT.SUBJECT}   message = {ALERT.MESSAGE}   severity = {EVENT.NSEVERITY}\n"
          + "// 스크립트(JavaScript):\n"
          + "var p = JSON.parse(value);\n"
          + "var req = new HttpRequest();\n"
          + "req.addHeader('Content-Type: application/json');\n"
          + "req.addHeader('Authorization: Bearer ' + p.key);\n"
          + "req.post(p.url, JSON.stringify({\n"
          + "  to: 'broadcast',\n"
          + "  priority: parseInt(p.severity) >= 4 ? 'high' : 'normal',\n"
          + "  title: p.subject,\n"
          + "  body: p.message\n"
          + "}));\n"
          + "if (req.getStatus() != 201) { throw 'TelsaLor 응답 ' + req.getStatus(); }\n"
          + "return 'OK';",
            b);

        // ⑤ 물어보고 답하기 — 선택지로 묻고, 답을 최대 30초씩 기다려 받는다
        var askWait = Fill(
            "# 선택지로 묻고, 누가 무엇을 눌렀는지 최대 30초씩 기다려 받습니다\n"
          + "MSG=$(curl -s @BASE@/messages \\\n"
          + "  -H \"Authorization: Bearer $TELSALOR_API_KEY\" \\\n"
          + "  -H \"Content-Type: application/json\" \\\n"
          + "  -d '{\"to\":\"broadcast\",\"kind\":\"ask\",\"title\":\"db-01 디스크 92%\",\"body\":\"정리 스크립트를 돌릴까요?\",\"choices\":[\"실행\",\"나중에\"]}' \\\n"
          + "  | jq -r .message_id)\n"
          + "curl -s \"@BASE@/messages/$MSG/replies?wait=30\" \\\n"
          + "  -H \"Authorization: Bearer $TELSALOR_API_KEY\"\n"
          + "# ← {\"replies\":[{\"external_id\":\"ops-kim\",\"choice\":\"실행\", ...}]}\n"
          + "# external_id는 아이디를 넣어 만든 6자리 코드로 구독한 사람만 나옵니다(아니면 null)",
            b);

        // This preview mirrors the healthcheck sample's first failure message. Its send call
        // titles it "[장애] api-02 응답 없음" with body "헬스체크 5초 초과 · HH:MM", here filled in as 14:02,
        // which is the same time passed below as the mock clock.
        var noti = Noti("운영 알림", "지금", "[장애] api-02 응답 없음", "헬스체크 5초 초과 · 14:02");
        // All four tabs send to "broadcast". In the Zabbix script, priority comes from
        // EVENT.NSEVERITY, so severity 4 or 5 gives "high" and 3 gives "normal". The follow-up
        // askWait is the shell counterpart of the web q sample: it posts kind "ask", extracts
        // message_id with jq, and then polls replies with wait=30. The previews show failure,
        // question and recovery in that order. The final array lists only "send" and "status",
        // where the web and desktop builders also list "subscribe".
        return new DevScenario(
            DevScenarioId.Monitoring, "모니터링 · 운영", "Pulse", "서버·장비 장애를 메일 대신 잠금화면으로",
            new[] { "Uptime Kuma · Alertmanager · cron", "to: broadcast", "운영자 전원" },
            noti, "장애는 메일 말고, 휴대폰 잠금화면으로",
            "서버 여러 대를 맡고 있는데 장애 메일이 다른 메일에 묻혀 30분 뒤에야 봅니다. 감시 도구가 이미 있다면 알림 보낼 곳만 TelsaLor로 바꾸면 됩니다. "
          + "팀원이 같은 채널을 구독하면 한 번에 모두 받습니다.",
            null,
            new DevFlowBox[]
            {
                new("감시 도구", "Uptime Kuma · Prometheus · Zabbix · cron"),
                new("TelsaLor API", "POST /v1/messages", Lit: true),
                new("운영자 휴대폰", "«운영 알림» 구독자 전원", Recv: true),
            },
            "준비 — 한 번만",
            new[]
            {
                "채널 «운영 알림»을 만듭니다. 키는 감시 서버의 환경변수 `TELSALOR_API_KEY`에 둡니다.",
                "나와 팀원이 휴대폰 TelsaLor 앱으로 채널을 구독합니다(코드 6자리 또는 QR). 모두에게는 `to: \"broadcast\"`로 보냅니다.",
                "담당자 한 명에게만 보내려면 `POST /v1/pairing-codes`에 `external_id`를 넣어 코드를 만들고, 그 사람이 그 코드로 구독합니다. 그러면 `to: \"ext:ops-kim\"`으로 보낼 수 있습니다.",
            },
            new DevToolTab[]
            {
                new("healthcheck", "헬스체크 스크립트", healthcheck, "cron이 1분마다 부르고, 같은 장애는 처음 한 번만 알립니다. 장애는 높은 우선순위로, 복구는 보통으로 보냅니다."),
                new("uptimekuma", "Uptime Kuma", kuma, "버전마다 칸 이름이 다를 수 있습니다. 키는 Uptime Kuma 설정 칸에 넣습니다."),
                new("alertmanager", "Prometheus Alertmanager", prom, "버전마다 칸 이름이 다를 수 있습니다. Alertmanager 웹훅은 본문 형식을 바꿀 수 없어 작은 중계를 둡니다."),
                new("zabbix", "Zabbix", zabbix, "버전마다 칸 이름이 다를 수 있습니다."),
            },
            "한 걸음 더 — 물어보고 답으로 조치하기", askWait,
            DevScenarioMock.None, "14:02", "10월 21일 수요일",
            new[]
            {
                noti,
                new DevPreviewNoti("운영 알림", "3분 전", "db-01 디스크 92%", "정리 스크립트를 돌릴까요?", new[] { "실행", "나중에" }),
                Noti("운영 알림", "어제", "[복구] api-02 정상", "09:31 응답 확인"),
            },
            new[]
            {
                "`priority: high` — 잠금화면에 바로 뜹니다. 장애에만 쓰십시오.",
                "`broadcast`는 구독한 기기 수만큼 발송 한도를 씁니다.",
                "한도를 넘으면 `429`. 응답 헤더 `X-Quota-Remaining`으로 미리 봅니다.",
            },
            new[] { "send", "status" });
    }

    // ---- ④ 스크립트 · 자동화 -----------------------------------------

    private static DevScenario Script(string b)
    {
        // ① bash·zsh — 쉘 함수 `notify` 하나를 ~/.zshrc에 넣어 두고, 끝나는 명령 뒤에 붙인다
        //    성공만 알릴지·실패만 알릴지는 && ||로 나눈다.
        var zsh = Fill(
            "# ~/.zshrc — 어디서든 notify \"제목\" \"내용\" [high]\n"
          + "notify() {\n"
          + "  curl -s @BASE@/messages \\\n"
          + "    -H \"Authorization: Bearer $TELSALOR_API_KEY\" \\\n"
          + "    -H \"Content-Type: application/json\" \\\n"
          + "    -d \"{\\\"to\\\":\\\"broadcast\\\",\\\"title\\\":\\\"$1\\\",\\\"body\\\":\\\"$2\\\",\\\"priority\\\":\\\"${3:-normal}\\\"}\" >/dev/null\n"
          + "}\n\n"
          + "# 쓰는 법 — 오래 걸리는 명령 뒤에 붙인다(실패만 잠금화면에 바로)\n"
          + "#   ./backup.sh && notify \"백업 완료\" \"nas-01 → s3 · $(du -sh /backup | cut -f1)\" \\\n"
          + "#               || notify \"백업 실패\" \"로그: /var/log/backup.log\" high\n"
          + "#\n"
          + "#   python train.py; notify \"학습 끝\" \"종료 코드 $?\"",
            b);

        // ② cron — 셸 환경변수를 물려받지 않으므로 키를 파일에서 읽는다.
        var cron = Fill(
            "#!/bin/sh\n"
          + "# /usr/local/bin/notify (chmod +x) — bash · zsh 탭의 notify 함수를 스크립트 파일로 둔 것\n"
          + "# crontab -e 에 넣을 줄 — 매일 새벽 3시 백업, 끝나면 폰으로:\n"
          + "#   0 3 * * * /opt/backup.sh && /usr/local/bin/notify \"백업 완료\" \"nas-01 → s3\" || /usr/local/bin/notify \"백업 실패\" \"로그: /var/log/backup.log\" high\n"
          + "#\n"
          + "# cron은 셸 환경변수를 물려받지 않으므로 키를 파일에서 읽는다(chmod 600)\n"
          + "[ -r \"$HOME/.telsalor.env\" ] && . \"$HOME/.telsalor.env\"   # export TELSALOR_API_KEY=…\n"
          + "curl -s @BASE@/messages \\\n"
          + "  -H \"Authorization: Bearer $TELSALOR_API_KEY\" \\\n"
          + "  -H \"Content-Type: application/json\" \\\n"
          + "  -d \"{\\\"to\\\":\\\"broadcast\\\",\\\"title\\\":\\\"$1\\\",\\\"body\\\":\\\"$2\\\",\\\"priority\\\":\\\"${3:-normal}\\\"}\" >/dev/null",
            b);

        // ③ GitHub Actions — 마지막 단계에 붙인다. if: always()가 없으면 실패해도 뛰지 않는다
        var actions = Fill(
            "# .github/workflows/deploy.yml — 마지막 단계로 붙인다(저장소 Settings → Secrets에 TELSALOR_API_KEY)\n"
          + "      - name: 폰으로 알림\n"
          + "        if: always()\n"
          + "        env:\n"
          + "          TELSALOR_API_KEY: ${{ secrets.TELSALOR_API_KEY }}\n"
          + "          STATUS: ${{ job.status }}\n"
          + "        run: |\n"
          + "          if [ \"$STATUS\" = \"success\" ]; then P=normal; R=성공; else P=high; R=실패; fi\n"
          + "          curl -s @BASE@/messages \\\n"
          + "            -H \"Authorization: Bearer $TELSALOR_API_KEY\" \\\n"
          + "            -H \"Content-Type: application/json\" \\\n"
          + "            -d \"{\\\"to\\\":\\\"broadcast\\\",\\\"priority\\\":\\\"$P\\\",\\\"title\\\":\\\"배포 $R\\\",\\\"body\\\":\\\"$GITHUB_REPOSITORY@${GITHUB_SHA::7}\\\"}\"",
            b);

        // ④ PowerShell — 작업 스케줄러에서 부르는 .ps1
        var ps = Fill(
            "# notify.ps1 — 윈도우 작업 스케줄러에서 백업 뒤에 실행한다\n"
          + "$h = @{ Authorization = \"Bearer $env:TELSALOR_API_KEY\" }\n"
          + "$b = @{ to = \"broadcast\"; title = \"백업 완료\"; body = \"D:\\backup · 42.8GB\" } | ConvertTo-Json\n"
          + "Invoke-RestMethod @BASE@/messages -Method Post -Headers $h `\n"
          + "  -ContentType \"application/json; charset=utf-8\" -Body ([Text.Encoding]::UTF8.GetBytes($b))",
            b);

        // This preview matches the zsh usage line: "nas-01 → s3 · " followed by the size field of
        // du -sh, here 42.8G. The "03:12" time label comes after the 3 a.m. backup in the cron
        // sample's crontab line.
        var noti = Noti("내 알림", "03:12", "백업 완료", "nas-01 → s3 · 42.8G");
        // This builder passes null for both the follow-up heading and the follow-up code, making
        // it the only scenario without that section; like Monitoring, it uses
        // DevScenarioMock.None. In the Actions tab, P=normal and R=성공 are chosen only when
        // job.status is exactly "success". Any other status, such as failure or cancelled, gives
        // high and 실패. ${GITHUB_SHA::7} keeps the first seven characters of the commit hash, which
        // is the shape of the "myshop/web@…" preview. The final array holds null followed by
        // "send".
        return new DevScenario(
            DevScenarioId.Script, "스크립트 · 자동화", "WindowConsole", "백업·배치·CI가 끝나면 curl 한 줄로 내 폰에",
            new[] { "bash · cron", "GitHub Actions", "PowerShell", "to: broadcast" },
            noti, "백업·배치·CI가 끝나면, curl 한 줄로 내 폰에",
            "밤새 돌린 백업이 성공했는지 아침마다 로그를 뒤집니다. 혼자 쓰는 스크립트라 받는 사람은 나 한 명입니다. "
          + "함수 하나를 넣어 두고, 끝을 알고 싶은 명령 뒤에 붙이면 됩니다.",
            null,
            new DevFlowBox[]
            {
                new("내 스크립트", "백업 · 학습 · 배포 · 크롤링"),
                new("TelsaLor API", "to: \"broadcast\"", Lit: true),
                new("내 휴대폰", "나 한 명", Recv: true),
            },
            "준비 — 한 번만",
            new[]
            {
                "채널 «내 알림»을 만들고 내 휴대폰으로 구독합니다(코드 6자리 또는 QR). 나 혼자 구독한 채널이라 `broadcast`가 곧 나입니다.",
                "키를 셸 환경변수 `TELSALOR_API_KEY`에 둡니다. CI라면 저장소 비밀값에 둡니다.",
                "고른 탭의 코드를 쓰는 곳에 넣습니다.",
            },
            new DevToolTab[]
            {
                new("shell", "bash · zsh", zsh, "끝을 알고 싶은 명령 뒤에 붙입니다. 세 번째 인자를 high로 주면 잠금화면에 바로 뜹니다."),
                new("cron", "cron", cron, "cron은 줄 끝에 && notify … 를 붙입니다. notify는 스크립트 파일로 두고 키를 파일에서 읽습니다."),
                new("actions", "GitHub Actions", actions, "마지막 단계에 if: always()를 달아 실패해도 알립니다. 키는 저장소 비밀값에 둡니다."),
                new("powershell", "PowerShell", ps, "Invoke-RestMethod 한 줄이면 됩니다. 윈도우 작업 스케줄러의 동작으로 등록합니다."),
            },
            null, null, DevScenarioMock.None, "7:30", "10월 22일 목요일",
            new[]
            {
                noti,
                Noti("내 알림", "02:40", "배포 성공", "myshop/web@b425ae0"),
                Noti("내 알림", "어제", "학습 끝", "종료 코드 0"),
            },
            new[]
            {
                "키는 내 PC·내 서버의 환경변수에만 두고, 스크립트 파일이나 저장소에 적지 마십시오.",
                "평소엔 `normal`, 실패만 `high`로 두면 밤에 깨지 않습니다.",
                "여러 사람이 함께 받으려면 「모니터링 · 운영」 예시처럼 팀이 함께 구독하는 채널을 쓰십시오.",
            },
            new[] { null, "send" });
    }
}
