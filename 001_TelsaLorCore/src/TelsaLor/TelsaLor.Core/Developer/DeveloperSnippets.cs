using System.Text;

namespace TelsaLor.Core.Developer;

/// <summary>
/// 개발자 API로 유즈케이스를 잇는 코드.
/// 줄바꿈은 \n으로 정규화합니다.
/// </summary>
public static class DeveloperSnippets
{
    private const string KeyPrefix = "briraria_live_";
    public const string MaskedPlaceholder = "briraria_live_••••••••";

    public static string Code(SnippetLanguage lang, IntegrationStep step, DevUseCase uc, string apiBase) =>
        BuildCode(lang, step, uc, apiBase.TrimEnd('/') + "/v1").Replace("\r\n", "\n");

    private static string BuildCode(SnippetLanguage lang, IntegrationStep step, DevUseCase uc, string b) => step switch
    {
        IntegrationStep.Connect => Connect(lang, b),
        IntegrationStep.Send => Send(lang, uc, b),
        IntegrationStep.Status => Status(lang, b),
        _ => Disconnect(lang, b),
    };

    private const string HintPh = "@HINT@", UrlPh = "@URL@", ExtraPh = "@EXTRA@";
    private const string TitlePh = "@TITLE@", BodyPh = "@BODY@", JsonPh = "@JSON@";

    private static string Connect(SnippetLanguage lang, string b)
    {
        string tpl = lang switch
        {
            SnippetLanguage.Curl =>
@"# USER_ID: @HINT@
curl -X POST @URL@ \
  -H ""Authorization: Bearer $TELSALOR_API_KEY"" \
  -H ""Content-Type: application/json"" \
  -d '{""external_id"":""USER_ID""}'
# ← {""url"":""…/s/…"",""code"":""…"",""expires_at"":""…""}  url을 버튼·QR로 보여 줍니다",
            SnippetLanguage.Node =>
@"// user.id: @HINT@
const res = await fetch(""@URL@"", {
  method: ""POST"",
  headers: {
    ""Authorization"": `Bearer ${process.env.TELSALOR_API_KEY}`,
    ""Content-Type"": ""application/json"",
  },
  body: JSON.stringify({ external_id: String(user.id) }),
});
const { url } = await res.json(); // 버튼·QR로 보여 줍니다",
            SnippetLanguage.Python =>
@"# user_id: @HINT@
r = requests.post(
    ""@URL@"",
    headers={""Authorization"": ""Bearer "" + os.environ[""TELSALOR_API_KEY""]},
    json={""external_id"": str(user_id)},
)
url = r.json()[""url""]  # 버튼·QR로 보여 줍니다",
            SnippetLanguage.Java =>
@"// userId: @HINT@
HttpRequest req = HttpRequest.newBuilder(URI.create(""@URL@""))
    .header(""Authorization"", ""Bearer "" + System.getenv(""TELSALOR_API_KEY""))
    .header(""Content-Type"", ""application/json"")
    .POST(HttpRequest.BodyPublishers.ofString(""{\""external_id\"":\"""" + userId + ""\""}""))
    .build();
String body = HttpClient.newHttpClient().send(req, HttpResponse.BodyHandlers.ofString()).body();
// body의 url을 버튼·QR로 보여 줍니다",
            SnippetLanguage.Php =>
@"// $userId: @HINT@
$ch = curl_init(""@URL@"");
curl_setopt_array($ch, [
    CURLOPT_POST => true,
    CURLOPT_HTTPHEADER => [""Authorization: Bearer "" . getenv(""TELSALOR_API_KEY""), ""Content-Type: application/json""],
    CURLOPT_POSTFIELDS => json_encode([""external_id"" => (string)$userId]),
    CURLOPT_RETURNTRANSFER => true,
]);
$url = json_decode(curl_exec($ch), true)[""url""]; // 버튼·QR로 보여 줍니다",
            _ =>
@"// userID: @HINT@
body, _ := json.Marshal(map[string]string{""external_id"": userID})
req, _ := http.NewRequest(""POST"", ""@URL@"", bytes.NewReader(body))
req.Header.Set(""Authorization"", ""Bearer ""+os.Getenv(""TELSALOR_API_KEY""))
req.Header.Set(""Content-Type"", ""application/json"")
res, _ := http.DefaultClient.Do(req)
// 응답의 url을 버튼·QR로 보여 줍니다",
        };
        return tpl.Replace(HintPh, "「알림 받기」를 누른 회원의 ID(내 서비스의 회원 PK)").Replace(UrlPh, b + "/subscribe-links");
    }

    private static string Send(SnippetLanguage lang, DevUseCase uc, string b)
    {
        var choices = uc.IsAsk ? DevUseCase.ApprovalChoices : null;
        string Joined(string sep) => string.Join(sep, choices!.Select(Q));
        string tpl;
        string extra = "";
        switch (lang)
        {
            case SnippetLanguage.Curl:
                // 홑따옴표로 감싸는 JSON이라 샘플 값의 홑따옴표는 ShellSingle로 이스케이프합니다.
                string json = "{\"to\":\"ext:USER_ID\",\"title\":" + Q(uc.SampleTitle) + ",\"body\":" + Q(uc.SampleBody);
                if (choices is not null) json += ",\"choices\":[" + Joined(",") + "]";
                json += "}";
                tpl =
@"# USER_ID: @HINT@
curl -X POST @URL@ \
  -H ""Authorization: Bearer $TELSALOR_API_KEY"" \
  -H ""Content-Type: application/json"" \
  -d '@JSON@'";
                return Fill(tpl, uc, b).Replace(JsonPh, ShellSingle(json));
            case SnippetLanguage.Node:
                if (choices is not null) extra = "\n    choices: [" + Joined(", ") + "],";
                tpl =
@"// userId: @HINT@
await fetch(""@URL@"", {
  method: ""POST"",
  headers: {
    ""Authorization"": `Bearer ${process.env.TELSALOR_API_KEY}`,
    ""Content-Type"": ""application/json"",
  },
  body: JSON.stringify({
    to: `ext:${userId}`,
    title: @TITLE@,
    body: @BODY@,@EXTRA@
  }),
});";
                break;
            case SnippetLanguage.Python:
                if (choices is not null) extra = "\n        \"choices\": [" + Joined(", ") + "],";
                tpl =
@"# user_id: @HINT@
requests.post(
    ""@URL@"",
    headers={""Authorization"": ""Bearer "" + os.environ[""TELSALOR_API_KEY""]},
    json={
        ""to"": f""ext:{user_id}"",
        ""title"": @TITLE@,
        ""body"": @BODY@,@EXTRA@
    },
)";
                break;
            case SnippetLanguage.Java:
                // json은 `"{\"to\":\"ext:"+userId+"\",..."` 형태라, 인라인으로 들어가는 title/body·choices는 한 겹 더 묶인 문자열 안에 놓입니다 — 따옴표를 두 번 이스케이프해야 javac가 통과(Q 결과는 \" 형태).
                string tail = "\",\"title\":" + Q(uc.SampleTitle) + ",\"body\":" + Q(uc.SampleBody);
                if (choices is not null) tail += ",\"choices\":[" + Joined(",") + "]";
                tail += "}";
                tpl =
@"// userId: @HINT@
String json = ""@HEAD@"" + userId + ""@TAIL@"";
HttpRequest req = HttpRequest.newBuilder(URI.create(""@URL@""))
    .header(""Authorization"", ""Bearer "" + System.getenv(""TELSALOR_API_KEY""))
    .header(""Content-Type"", ""application/json"")
    .POST(HttpRequest.BodyPublishers.ofString(json))
    .build();
HttpClient.newHttpClient().send(req, HttpResponse.BodyHandlers.ofString());";
                return Fill(tpl, uc, b).Replace("@HEAD@", JavaEscape("{\"to\":\"ext:")).Replace("@TAIL@", JavaEscape(tail));
            case SnippetLanguage.Php:
                if (choices is not null) extra = "\n        \"choices\" => [" + Joined(", ") + "],";
                tpl =
@"// $userId: @HINT@
$ch = curl_init(""@URL@"");
curl_setopt_array($ch, [
    CURLOPT_POST => true,
    CURLOPT_HTTPHEADER => [""Authorization: Bearer "" . getenv(""TELSALOR_API_KEY""), ""Content-Type: application/json""],
    CURLOPT_POSTFIELDS => json_encode([
        ""to"" => ""ext:"" . $userId,
        ""title"" => @TITLE@,
        ""body"" => @BODY@,@EXTRA@
    ], JSON_UNESCAPED_UNICODE),
    CURLOPT_RETURNTRANSFER => true,
]);
curl_exec($ch);";
                break;
            default:
                if (choices is not null) extra = "\n\t\"choices\": []string{" + Joined(", ") + "},";
                tpl =
@"// userID: @HINT@
body, _ := json.Marshal(map[string]any{
@TAB@""to"":    ""ext:"" + userID,
@TAB@""title"": @TITLE@,
@TAB@""body"":  @BODY@,@EXTRA@
})
req, _ := http.NewRequest(""POST"", ""@URL@"", bytes.NewReader(body))
req.Header.Set(""Authorization"", ""Bearer ""+os.Getenv(""TELSALOR_API_KEY""))
req.Header.Set(""Content-Type"", ""application/json"")
http.DefaultClient.Do(req)";
                tpl = tpl.Replace("@TAB@", "\t");
                break;
        }
        return Fill(tpl, uc, b)
            .Replace(ExtraPh, extra)
            .Replace(TitlePh, Q(uc.SampleTitle))
            .Replace(BodyPh, Q(uc.SampleBody));
    }

    private static string Fill(string t, DevUseCase uc, string b) =>
        t.Replace(HintPh, uc.IdHint + "의 ID(내 서비스의 회원 PK)").Replace(UrlPh, b + "/messages");

    private static string Status(SnippetLanguage lang, string b)
    {
        string tpl = lang switch
        {
            SnippetLanguage.Curl =>
@"# MESSAGE_ID: @HINT@
curl ""@URL@/MESSAGE_ID/replies?wait=30"" \
  -H ""Authorization: Bearer $TELSALOR_API_KEY""",
            SnippetLanguage.Node =>
@"// messageId: @HINT@
const res = await fetch(`@URL@/${messageId}/replies?wait=30`, {
  headers: { ""Authorization"": `Bearer ${process.env.TELSALOR_API_KEY}` },
});
const { replies, next_cursor } = await res.json();",
            SnippetLanguage.Python =>
@"# message_id: @HINT@
r = requests.get(
    f""@URL@/{message_id}/replies?wait=30"",
    headers={""Authorization"": ""Bearer "" + os.environ[""TELSALOR_API_KEY""]},
    timeout=40,
)
replies = r.json()[""replies""]",
            SnippetLanguage.Java =>
@"// messageId: @HINT@
HttpRequest req = HttpRequest.newBuilder(
        URI.create(""@URL@/"" + messageId + ""/replies?wait=30""))
    .header(""Authorization"", ""Bearer "" + System.getenv(""TELSALOR_API_KEY""))
    .GET()
    .build();
String replies = HttpClient.newHttpClient().send(req, HttpResponse.BodyHandlers.ofString()).body();",
            SnippetLanguage.Php =>
@"// $messageId: @HINT@
$ch = curl_init(""@URL@/"" . $messageId . ""/replies?wait=30"");
curl_setopt_array($ch, [
    CURLOPT_HTTPHEADER => [""Authorization: Bearer "" . getenv(""TELSALOR_API_KEY"")],
    CURLOPT_RETURNTRANSFER => true,
    CURLOPT_TIMEOUT => 40,
]);
$replies = json_decode(curl_exec($ch), true)[""replies""];",
            _ =>
@"// messageID: @HINT@
req, _ := http.NewRequest(""GET"", ""@URL@/""+messageID+""/replies?wait=30"", nil)
req.Header.Set(""Authorization"", ""Bearer ""+os.Getenv(""TELSALOR_API_KEY""))
res, _ := (&http.Client{Timeout: 40 * time.Second}).Do(req)",
        };
        return tpl.Replace(HintPh, "발송 응답의 message_id. next_cursor를 &cursor=로 넘겨 이어서 기다립니다.").Replace(UrlPh, b + "/messages");
    }

    private static string Disconnect(SnippetLanguage lang, string b)
    {
        string tpl = lang switch
        {
            SnippetLanguage.Curl =>
@"# USER_ID: @HINT@
curl -X DELETE ""@URL@USER_ID"" \
  -H ""Authorization: Bearer $TELSALOR_API_KEY""
# ← {""status"":""removed"",""removed"":2}  이미 없어도 200",
            SnippetLanguage.Node =>
@"// user.id: @HINT@
await fetch(`@URL@${encodeURIComponent(user.id)}`, {
  method: ""DELETE"",
  headers: { ""Authorization"": `Bearer ${process.env.TELSALOR_API_KEY}` },
});",
            SnippetLanguage.Python =>
@"# user_id: @HINT@
requests.delete(
    f""@URL@{user_id}"",
    headers={""Authorization"": ""Bearer "" + os.environ[""TELSALOR_API_KEY""]},
)",
            SnippetLanguage.Java =>
@"// userId: @HINT@
HttpRequest req = HttpRequest.newBuilder(
        URI.create(""@URL@"" + URLEncoder.encode(userId, StandardCharsets.UTF_8)))
    .header(""Authorization"", ""Bearer "" + System.getenv(""TELSALOR_API_KEY""))
    .DELETE()
    .build();
HttpClient.newHttpClient().send(req, HttpResponse.BodyHandlers.discarding());",
            SnippetLanguage.Php =>
@"// $userId: @HINT@
$ch = curl_init(""@URL@"" . urlencode($userId));
curl_setopt_array($ch, [
    CURLOPT_CUSTOMREQUEST => ""DELETE"",
    CURLOPT_HTTPHEADER => [""Authorization: Bearer "" . getenv(""TELSALOR_API_KEY"")],
    CURLOPT_RETURNTRANSFER => true,
]);
curl_exec($ch);",
            _ =>
@"// userID: @HINT@
req, _ := http.NewRequest(""DELETE"", ""@URL@""+url.QueryEscape(userID), nil)
req.Header.Set(""Authorization"", ""Bearer ""+os.Getenv(""TELSALOR_API_KEY""))
http.DefaultClient.Do(req)",
        };
        return tpl.Replace(HintPh, "탈퇴하거나 「알림 끄기」를 누른 회원의 ID").Replace(UrlPh, b + "/subscriptions/external?external_id=");
    }

    public static string MaskKey(string key)
    {
        string tail = key.Length > 4 ? key[^4..] : key;
        return key.StartsWith(KeyPrefix, StringComparison.Ordinal) ? KeyPrefix + "••••••" + tail : "••••••" + tail;
    }

    /// <summary>
    /// 값을 JSON 문자열 문법대로 이스케이프해 큰따옴표로 감쌉니다.
    /// </summary>
    internal static string Q(string s)
    {
        var t = new StringBuilder(s.Length + 2).Append('"');
        foreach (char ch in s)
        {
            switch (ch)
            {
                case '"': t.Append("\\\""); break;
                case '\\': t.Append("\\\\"); break;
                case '\n': t.Append("\\n"); break;
                case '\r': t.Append("\\r"); break;
                case '\t': t.Append("\\t"); break;
                case '\b': t.Append("\\b"); break;
                case '\f': t.Append("\\f"); break;
                default:
                    if (ch < ' ') t.Append("\\u").Append(((int)ch).ToString("x4"));
                    else t.Append(ch);
                    break;
            }
        }
        return t.Append('"').ToString();
    }

    /// <summary>curl에서 홑따옴표로 감싼 인자 안의 '. POSIX 표준 닫기-삽입-열기 이스케이프(sh·zsh 공통).</summary>
    internal static string ShellSingle(string s) => s.Replace("'", "'\\''");

    internal static string JavaEscape(string s) => s.Replace("\\", "\\\\").Replace("\"", "\\\"");
}
