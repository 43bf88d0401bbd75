// TelsaLor API 서버의 로컬 대역 — 콘솔(운영자) 쪽 동작. 모델은 ServerState.cs와 하나다:
// 여기서 보낸 메시지가 기기 받은편지함에 들어가고, 기기의 답장이 여기 집계로 돌아온다.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using TelsaLor.Core.Api;
using TelsaLor.Core.Developer;

namespace TelsaLor.Server;

public sealed class Account
{
    public string Id = "", Email = "", Password = "", Plan = "starter";
    public DateTimeOffset CreatedAt;
    public int ImagesUsed;
}

public sealed class ReleaseReq
{
    public string Id = "", ChannelId = "", ExternalId = "";
    public Subscription Requester = null!;
    public DateTimeOffset CreatedAt;
}

public sealed class ScheduledSend
{
    public string Id = "", ChannelId = "", Status = "scheduled";
    public string? FailReason;
    public SendDraft Draft = null!;
    public DateTimeOffset At;
}

/// <summary>요금제가 여는 기능. 새 계정은 starter(무료)다.</summary>
public sealed record PlanRules(bool FollowUp, bool Scheduled, int ImageQuota, int DailySends)
{
    public static PlanRules For(string plan) => plan switch
    {
        "standard" => new(true, true, 100, 1_000),
        "expired" => new(false, false, 0, 0),
        _ => new(false, false, 0, 100),
    };
}

public sealed partial class ServerState
{
    private static readonly string[] Plans = ["starter", "standard", "expired"];
    private readonly Dictionary<string, Account> _accounts = new(StringComparer.Ordinal);
    private readonly Dictionary<string, string> _sessions = new(StringComparer.Ordinal);
    private readonly Dictionary<string, (string Code, DateTimeOffset SentAt, DateTimeOffset ExpiresAt)> _signups = new(StringComparer.Ordinal);
    private readonly List<ReleaseReq> _releases = [];
    private readonly List<ScheduledSend> _scheduled = [];
    private readonly Dictionary<string, (byte[] Bytes, DateTimeOffset ExpiresAt)> _images = new(StringComparer.Ordinal);

    /// <summary>
    /// 계정의 요금제를 바꾼다 — 결제의 대역. 엔드포인트·설정·날짜로는 바꿀 수 없고,
    /// 이 프로세스 안의 호출(테스트)만 바꾼다.
    /// </summary>
    public void SetPlan(string email, string plan)
    {
        if (!Plans.Contains(plan)) throw new ArgumentException("unknown plan", nameof(plan));
        lock (_gate) AccountByEmail(email)!.Plan = plan;
    }

    /// <summary>채널을 지운다(운영 쪽 삭제). 구독은 "deleted"로 끝난다.</summary>
    public void DeleteChannel(string channelId) => Locked(() =>
    {
        var ch = _channels[channelId];
        ch.DeletedAt = Now;
        foreach (var s in _subs.Where(s => s.ChannelId == ch.Id && s.EndedAt is null))
            (s.EndedAt, s.EndedReason) = (Now, "deleted");
        return 0;
    });

    // ----- 가입·로그인 -----

    public DateTimeOffset SignupStart(string? email) => Locked(() =>
    {
        var e = Norm(email ?? "");
        var at = e.IndexOf('@');
        if (at <= 0 || !e[(at + 1)..].Contains('.') || e.Contains(' ')) throw new ApiError(400, "invalid_email", "올바른 이메일 주소를 입력해 주세요.");
        if (AccountByEmail(e) is not null) throw new ApiError(409, "email_taken", "이미 가입된 이메일입니다.");
        return SendSignupCode(e);
    });

    public DateTimeOffset SignupResend(string? email) => Locked(() =>
    {
        var e = Norm(email ?? "");
        if (!_signups.ContainsKey(e)) throw new ApiError(404, "signup_not_found", "가입 정보가 없습니다. 처음부터 다시 시도해 주세요.");
        return SendSignupCode(e);
    });

    private DateTimeOffset SendSignupCode(string email)
    {
        if (_signups.TryGetValue(email, out var p) && Now - p.SentAt < TimeSpan.FromSeconds(60))
            throw new ApiError(429, "resend_too_soon", "잠시 후에 다시 요청해 주세요.");
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6", CultureInfo.InvariantCulture);
        var expires = Now.AddMinutes(10);
        _signups[email] = (code, Now, expires);
        _mail.Add((email, $"TelsaLor 가입 확인 코드: {code} (10분 안에 입력해 주세요)"));
        Log($"[메일] {email} ← 가입 확인 코드 {code}");
        return expires;
    }

    public (ConsoleAccount Account, string Session) SignupVerify(ConsoleSignupVerifyRequest req) => Locked(() =>
    {
        var e = Norm(req.Email ?? "");
        if (!_signups.TryGetValue(e, out var p)) throw new ApiError(404, "signup_not_found", "가입 정보가 없습니다. 처음부터 다시 시도해 주세요.");
        if (Now > p.ExpiresAt) throw new ApiError(410, "code_expired", "코드가 만료되었습니다. 다시 받아 주세요.");
        if (req.Code?.Trim() != p.Code) throw new ApiError(400, "invalid_code", "코드가 올바르지 않습니다.");
        if ((req.Password ?? "").Length < 8) throw new ApiError(400, "weak_password", "비밀번호는 8자 이상이어야 합니다.");
        if (AccountByEmail(e) is not null) throw new ApiError(409, "email_taken", "이미 가입된 이메일입니다.");
        _signups.Remove(e);
        var acc = NewAccount(e, req.Password!);
        return (Public(acc), NewSession(acc));
    });

    /// <summary>계정을 만든다(가입 확인이 쓰고, 테스트가 채널 주인을 만들 때도 쓴다).</summary>
    public Account CreateAccount(string email, string password) { lock (_gate) return NewAccount(Norm(email), password); }

    private Account NewAccount(string email, string password)
    {
        var acc = new Account { Id = NewId("acct"), Email = email, Password = password, CreatedAt = Now };
        _accounts[acc.Id] = acc;
        return acc;
    }

    public (ConsoleAccount Account, string Session) Login(ConsoleLoginRequest? req) => Locked(() =>
    {
        var acc = AccountByEmail(req?.Email ?? "");
        if (acc is null || req!.Password != acc.Password)
            throw new ApiError(401, "invalid_credentials", "이메일 또는 비밀번호가 올바르지 않습니다.");
        return (Public(acc), NewSession(acc));
    });

    public void Logout(string? session) { lock (_gate) if (session is not null) _sessions.Remove(session); }

    /// <summary>세션 쿠키의 계정. 없거나 모르는 세션은 401.</summary>
    public Account AccountFor(string? session) => Locked(() =>
        session is not null && _sessions.TryGetValue(session, out var id) ? _accounts[id]
            : throw new ApiError(401, "unauthorized", "로그인이 필요합니다."));

    public ConsoleMe Me(Account acc) => Locked(() =>
    {
        var p = PlanRules.For(acc.Plan);
        return new ConsoleMe(acc.Id, acc.Email, false, acc.CreatedAt, acc.Plan,
            new ConsoleFeatures(p.FollowUp, p.Scheduled, new ConsoleImageQuota(p.ImageQuota, acc.ImagesUsed)));
    });

    private Account? AccountByEmail(string email) => _accounts.Values.FirstOrDefault(a => a.Email == Norm(email));
    private static ConsoleAccount Public(Account a) => new(a.Id, a.Email, false, a.CreatedAt);

    private string NewSession(Account acc)
    {
        var token = Token();
        _sessions[token] = acc.Id;
        return token;
    }

    // ----- 채널 -----

    public IReadOnlyList<ConsoleApp> Applications(Account acc) => Locked(() =>
        _channels.Values.Where(c => c.OwnerId == acc.Id && c.DeletedAt is null).OrderBy(c => c.CreatedAt).Select(App).ToList());

    /// <summary>채널을 만든다. API 키는 돌려받는 이 한 번만 온전히 보인다(콘솔의 api-key 제외).</summary>
    public (Channel Channel, ConsoleApp App) CreateChannel(string accountId, string? name, string? description) => Locked(() =>
    {
        var ch = new Channel
        {
            Id = NewId("app"), OwnerId = accountId, Name = CheckName(name), Description = Blank(description),
            Code = NewCode(), ApiKey = "briraria_live_" + Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)),
            CreatedAt = Now,
        };
        _channels[ch.Id] = ch;
        return (ch, App(ch));
    });

    public ConsoleAppDetail Application(Account acc, string id) => Locked(() => Detail(Owned(acc, id)));

    public ConsoleAppDetail PatchApplication(Account acc, string id, Dictionary<string, string?> fields) => Locked(() =>
    {
        var ch = Owned(acc, id);
        var clean = fields.ToDictionary(f => f.Key, f => f.Key switch
        {
            "name" => CheckName(f.Value),
            "default_icon" => Blank(f.Value) is not { } icon ? null
                : icon.Length <= 65_536 && DataUrl(icon) is not null ? icon
                : throw new ApiError(400, "invalid_icon", "아이콘은 64KB 이하의 이미지 데이터 URL이어야 합니다."),
            "external_id_mode" => f.Value is "off" or "optional" or "required" ? f.Value
                : throw new ApiError(400, "invalid_mode", "외부 ID 사용 방식은 off, optional, required 중 하나입니다."),
            "description" or "welcome_message" or "welcome_title" or "external_id_prompt" => Blank(f.Value),
            _ => throw new ApiError(400, "invalid_field", $"바꿀 수 없는 항목입니다: {f.Key}"),
        });
        foreach (var (key, v) in clean)
        {
            switch (key)
            {
                case "name": ch.Name = v!; break;
                case "default_icon": ch.Icon = v; break;
                case "external_id_mode": ch.Mode = v!; break;
                case "description": ch.Description = v; break;
                case "welcome_message": ch.WelcomeMessage = v; break;
                case "welcome_title": ch.WelcomeTitle = v; break;
                case "external_id_prompt": ch.Prompt = v; break;
            }
        }
        return Detail(ch);
    });

    public string ApiKey(Account acc, string id) => Locked(() =>
    {
        var ch = Owned(acc, id);
        if (acc.Plan == "expired") throw PlanExpired();
        return ch.ApiKey;
    });

    public UsageDays Usage(Account acc, string id) => Locked(() => new UsageDays(Days(Owned(acc, id))
        .Select(g => new UsageDay(g.Key, g.Count(), g.Sum(m => m.Deliveries.Count))).ToList()));

    public OutcomeDays Outcomes(Account acc, string id) => Locked(() => new OutcomeDays(Days(Owned(acc, id))
        .Select(g => new OutcomeDay(g.Key, g.Sum(m => m.Deliveries.Count), 0, g.Sum(m => m.Deliveries.Count(d => d.ReadAt is not null))))
        .ToList()));

    /// <summary>최근 30일(UTC 날짜)의 발송을 날짜별로.</summary>
    private IEnumerable<IGrouping<string, Message>> Days(Channel ch) => Sent(ch)
        .Where(m => m.CreatedAt >= Now.AddDays(-30))
        .GroupBy(m => m.CreatedAt.UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
        .OrderBy(g => g.Key, StringComparer.Ordinal);

    private IEnumerable<Message> Sent(Channel ch) => _messages.Where(m => m.ChannelId == ch.Id && !m.Welcome);

    private Channel Owned(Account acc, string id) =>
        _channels.TryGetValue(id, out var ch) && ch.OwnerId == acc.Id && ch.DeletedAt is null ? ch
            : throw new ApiError(404, "not_found", "채널을 찾을 수 없습니다.");

    private static ConsoleApp App(Channel c) => new(c.Id, c.Name, c.Icon, c.Description, c.Code,
        DeveloperSnippets.MaskKey(c.ApiKey), c.WelcomeMessage, c.WelcomeTitle, c.Mode, c.Prompt);

    private ConsoleAppDetail Detail(Channel c)
    {
        var today = Sent(c).Where(m => m.CreatedAt.UtcDateTime.Date == Now.UtcDateTime.Date).ToList();
        return new(c.Id, c.Name, c.Icon, c.Description, c.Code, DeveloperSnippets.MaskKey(c.ApiKey), c.WelcomeMessage,
            c.WelcomeTitle, c.Mode, c.Prompt, Members(c).Count(), today.Count, today.Sum(m => m.Deliveries.Count));
    }

    private static string CheckName(string? name) => Blank(name) is { Length: <= 40 } n ? n
        : throw new ApiError(400, "invalid_name", "채널 이름은 1~40자로 입력해 주세요.");

    private string NewCode()
    {
        string code;
        do code = new string(RandomNumberGenerator.GetItems<char>(CodeAlphabet, 8));
        while (_channels.Values.Any(c => c.Code == code));
        return code;
    }

    // ----- 구성원 -----

    private IEnumerable<Subscription> Members(Channel ch) => _subs.Where(s => s.ChannelId == ch.Id && s.Active);

    public ConsoleSubscriberPage Subscribers(Account acc, string appId, int limit, string? cursor) => Locked(() =>
    {
        var ch = Owned(acc, appId);
        var all = Members(ch).OrderByDescending(s => s.Seq).ToList();
        var (page, next) = Page(all, limit, cursor);
        return new ConsoleSubscriberPage(page.Select(s => new ConsoleSubscriber(s.Id, DeviceOf(s).Platform, s.ExternalId, true,
            s.CreatedAt, s.ExternalId is { } e && all.Count(o => o.ExternalId == e) > 1, s.DisplayName, s.Note)).ToList(), next);
    });

    public void PatchSubscription(Account acc, string subId, string? displayName, string? note) => Locked(() =>
    {
        var s = Member(acc, subId);
        if (displayName is not null) s.DisplayName = Blank(displayName);
        if (note is not null) s.Note = Blank(note);
        return 0;
    });

    /// <summary>운영자가 구성원을 내보낸다 — 그 기기의 구독이 끝난다.</summary>
    public void RemoveSubscription(Account acc, string subId) => Locked(() =>
    {
        var s = Member(acc, subId);
        (s.EndedAt, s.EndedReason) = (Now, "removed");
        return 0;
    });

    private Subscription Member(Account acc, string subId) =>
        _subs.FirstOrDefault(s => s.Id == subId && s.Active && Owned(acc, s.ChannelId) is not null)
        ?? throw new ApiError(404, "not_found", "구성원을 찾을 수 없습니다.");

    public ReleaseRequestList ReleaseRequests(Account acc, string appId) => Locked(() =>
    {
        var ch = Owned(acc, appId);
        return new ReleaseRequestList(_releases.Where(r => r.ChannelId == ch.Id)
            .Select(r => new ReleaseRequest(r.Id, r.ExternalId, DeviceOf(r.Requester).Platform, r.CreatedAt)).ToList());
    });

    /// <summary>승인: 지금 가진 구성원에게서 아이디를 풀어 요청한 구독에 묶는다.</summary>
    public void ApproveRelease(Account acc, string id) => Locked(() =>
    {
        var r = Release(acc, id);
        foreach (var holder in _subs.Where(s => s.ChannelId == r.ChannelId && s.Active && s.ExternalId == r.ExternalId))
            holder.ExternalId = null;
        if (!r.Requester.Withdrawn && r.Requester.EndedAt is null)
            (r.Requester.ExternalId, r.Requester.Bound) = (r.ExternalId, true);
        return 0;
    });

    /// <summary>기각: 승인을 기다리던 구독은 없어진다.</summary>
    public void DismissRelease(Account acc, string id) => Locked(() =>
    {
        var r = Release(acc, id);
        if (!r.Requester.Bound) r.Requester.Withdrawn = true;
        return 0;
    });

    private ReleaseReq Release(Account acc, string id)
    {
        var r = _releases.FirstOrDefault(x => x.Id == id && Owned(acc, x.ChannelId) is not null)
            ?? throw new ApiError(404, "not_found", "해제 요청을 찾을 수 없습니다.");
        _releases.Remove(r);
        return r;
    }

    // ----- 보내기·예약·이미지 -----

    /// <summary>콘솔의 보내기 본문을 검사하고 바로 보내거나 예약한다.</summary>
    public object SendFromConsole(Account acc, string appId, JsonObject body) => Locked<object>(() =>
    {
        var ch = Owned(acc, appId);
        var plan = PlanRules.For(acc.Plan);
        if (acc.Plan == "expired") throw PlanExpired();
        if (body["scheduled_at"] is not null && !plan.Scheduled)
            throw PlanRequired("scheduled_send", "예약 발송은 Standard 요금제부터 쓸 수 있습니다.");
        var (draft, at) = ParseSend(ch, body);
        if (draft.ParentMessageId is not null && draft.Kind == "ask" && !plan.FollowUp)
            throw PlanRequired("ask_follow_up", "답을 받는 후속 질문은 Standard 요금제부터 쓸 수 있습니다.");
        if (_messages.Count(m => !m.Welcome && _channels[m.ChannelId].OwnerId == acc.Id && m.CreatedAt.UtcDateTime.Date == Now.UtcDateTime.Date)
            >= plan.DailySends)
            throw new ApiError(429, "quota_exceeded", "오늘 보낼 수 있는 알림을 다 썼습니다.");
        if (at is { } when)
        {
            var s = new ScheduledSend { Id = NewId("sch"), ChannelId = ch.Id, Draft = draft, At = when };
            _scheduled.Add(s);
            return new ScheduledResult(s.Id, when);
        }
        var m = Deliver(ch, draft);
        return new SendResult(m.Id, m.Deliveries.Count);
    });

    /// <summary>테스트가 운영자 없이 채널 구독자에게 메시지를 보낸다(콘솔 보내기와 같은 전달).</summary>
    public SendResult Post(string channelId, SendDraft draft) => Locked(() =>
    {
        var m = Deliver(_channels[channelId], draft);
        return new SendResult(m.Id, m.Deliveries.Count);
    });

    private (SendDraft Draft, DateTimeOffset? At) ParseSend(Channel ch, JsonObject b)
    {
        static ApiError Bad(string code, string message) => new(400, code, message);
        string? Str(string key) => b[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : b[key] is null ? null : throw Bad("invalid_request", $"{key} 값을 읽을 수 없습니다.");
        DateTimeOffset? Time(string key) => Str(key) is not { } s ? null
            : DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var t) ? t
            : throw Bad("invalid_request", $"{key} 시각을 읽을 수 없습니다.");

        IReadOnlyList<string>? ids = b["to"] switch
        {
            JsonValue v when v.TryGetValue<string>(out var s) && s == "broadcast" => null,
            JsonArray a when a.Count > 0 && a.All(x => x is JsonValue v && v.TryGetValue<string>(out var s) && s.StartsWith("sub:", StringComparison.Ordinal))
                => a.Select(x => x!.GetValue<string>()[4..]).Distinct().ToList(),
            _ => throw Bad("invalid_target", "받는 사람을 확인해 주세요."),
        };
        if (ids is not null && ids.Any(id => !Members(ch).Any(s => s.Id == id)))
            throw Bad("invalid_target", "받을 수 없는 구성원이 들어 있습니다.");
        var kind = Str("kind") is "notify" or "ask" ? Str("kind")! : throw Bad("invalid_kind", "종류는 notify 또는 ask입니다.");
        var text = Blank(Str("body")) ?? throw Bad("invalid_body", "내용을 입력해 주세요.");
        List<string>? choices = null;
        if (b["choices"] is JsonArray arr)
        {
            choices = arr.Select(x => x is JsonValue v && v.TryGetValue<string>(out var s) ? s.Trim() : "").ToList();
            if (kind != "ask" || choices.Count is < 2 or > 6 || choices.Any(c => c.Length == 0) || choices.Distinct().Count() != choices.Count)
                throw Bad("invalid_choices", "선택지는 질문에만, 서로 다르게 2~6개 넣을 수 있습니다.");
        }
        var at = Time("scheduled_at");
        if (at < Now.AddMinutes(1) || at > Now.AddDays(30)) throw Bad("invalid_schedule", "예약은 1분 뒤부터 30일 안까지 할 수 있습니다.");
        var expires = Time("expires_at");
        if (expires <= (at ?? Now)) throw Bad("invalid_expiry", "마감 시각은 보내는 시각 이후여야 합니다.");
        var image = Str("image");
        if (image is not null && !(Uri.TryCreate(image, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https"))
            throw Bad("invalid_image", "이미지 주소를 확인해 주세요.");
        var parentId = Str("parent_message_id");
        if (parentId is not null)
        {
            var parent = Sent(ch).FirstOrDefault(m => m.Id == parentId) ?? throw new ApiError(404, "not_found", "원래 메시지를 찾을 수 없습니다.");
            var root = _messages.First(m => m.Id == parent.RootId);
            if (ids is not [var one] || root.Deliveries.All(d => d.Sub.Id != one) || at is not null)
                throw Bad("invalid_target", "후속 메시지는 원래 메시지를 받은 구성원 한 명에게 바로 보냅니다.");
        }
        var target = ids is null ? SendTarget.Broadcast : SendTarget.Subs(ids);
        return (new SendDraft(target, kind, Blank(Str("title")), text, choices, expires, image, parentId), at);
    }

    /// <summary>때가 된 예약을 보낸다. 모든 요청의 시작에서 불린다.</summary>
    private void DeliverDue()
    {
        foreach (var s in _scheduled.Where(s => s.Status == "scheduled" && s.At <= Now).ToList())
        {
            var ch = _channels[s.ChannelId];
            var targets = Members(ch).Where(m => s.Draft.Target.SubscriptionIds?.Contains(m.Id) ?? true);
            if (ch.DeletedAt is not null || !targets.Any()) (s.Status, s.FailReason) = ("failed", "no_recipients");
            else if (_accounts[ch.OwnerId].Plan == "expired") (s.Status, s.FailReason) = ("failed", "plan_expired");
            else
            {
                Deliver(ch, s.Draft);
                _scheduled.Remove(s);
            }
        }
    }

    public ScheduledList Scheduled(Account acc, string appId) => Locked(() =>
    {
        var ch = Owned(acc, appId);
        return new ScheduledList(_scheduled.Where(s => s.ChannelId == ch.Id).OrderBy(s => s.At)
            .Select(s => new ScheduledMessage(s.Id, s.Draft.Kind, s.Draft.Title, s.Draft.Body, s.At, s.Status, s.FailReason)).ToList());
    });

    public void CancelScheduled(Account acc, string id) => Locked(() =>
    {
        var s = _scheduled.FirstOrDefault(x => x.Id == id && Owned(acc, x.ChannelId) is not null)
            ?? throw new ApiError(404, "not_found", "예약을 찾을 수 없습니다.");
        _scheduled.Remove(s);
        return 0;
    });

    /// <summary>올린 JPEG을 보관하고 그 식별자를 준다. 주소는 요청받은 호스트로 엔드포인트가 만든다.</summary>
    public string UploadImage(Account acc, string appId, byte[] jpeg, string? contentType) => Locked(() =>
    {
        Owned(acc, appId);
        var plan = PlanRules.For(acc.Plan);
        if (acc.Plan == "expired") throw PlanExpired();
        if (plan.ImageQuota == 0) throw PlanRequired("image_upload", "파일 업로드는 Standard 요금제부터 사용할 수 있습니다.");
        if (acc.ImagesUsed >= plan.ImageQuota) throw new ApiError(429, "quota_exceeded", "이미지 업로드 한도를 다 썼습니다.");
        if (contentType?.StartsWith("image/jpeg", StringComparison.OrdinalIgnoreCase) != true || jpeg is not [0xFF, 0xD8, ..])
            throw new ApiError(400, "invalid_image", "JPEG 이미지만 올릴 수 있습니다.");
        if (jpeg.Length > 2 * 1024 * 1024) throw new ApiError(413, "too_large", "이미지는 2MB 이하만 올릴 수 있습니다.");
        var id = NewId("img");
        _images[id] = (jpeg, Now.AddDays(RetentionDays));
        acc.ImagesUsed++;
        return id;
    });

    /// <summary>올린 이미지. 보관 기간(<see cref="RetentionDays"/>)이 지나면 410.</summary>
    public byte[] Image(string id) => Locked(() =>
        !_images.TryGetValue(id, out var image) ? throw new ApiError(404, "not_found", "이미지가 없습니다.")
        : image.ExpiresAt <= Now ? throw new ApiError(410, "gone", "보관 기간이 지난 이미지입니다.")
        : image.Bytes);

    /// <summary>메시지에 붙은 이미지 주소가 여기 올린 것이면 그 만료 시각.</summary>
    private DateTimeOffset? ImageExpiresAt(string? url)
        => url is not null && _images.TryGetValue(url[(url.LastIndexOf('/') + 1)..], out var image) ? image.ExpiresAt : null;

    private static ApiError PlanExpired() =>
        new(403, "plan_expired", "무료 체험이 끝나 발송이 막혀 있습니다. 콘솔에서 플랜을 선택해 주세요.") { Feature = "send" };

    private static ApiError PlanRequired(string feature, string message) => new(403, "plan_required", message) { Feature = feature };

    // ----- 이력·응답 -----

    public ConsoleHistoryPage History(Account acc, string appId, int limit, string? cursor) => Locked(() =>
    {
        var all = Sent(Owned(acc, appId)).OrderByDescending(m => m.Seq).ToList();
        var (page, next) = Page(all, limit, cursor);
        return new ConsoleHistoryPage(page.Select(m => new ConsoleHistoryItem(m.Id, m.Kind, m.Target, m.Title,
            m.Body.Length <= 100 ? m.Body : m.Body[..100], null, m.Image, m.Priority, m.CreatedAt, "sent", Counts(m),
            m.Deliveries.Count(d => d.RepliedAt is not null), m.ParentId)).ToList(), all.Count, next);
    });

    public ConsoleMessageDetail MessageDetail(Account acc, string id) => Locked(() =>
    {
        var m = OwnedMessage(acc, id);
        return new ConsoleMessageDetail(m.Id, m.Target, m.Kind, m.Title, m.Body, null, m.Image, null, m.Priority,
            m.Choices ?? [], m.ExpiresAt, m.CreatedAt, Counts(m));
    });

    public ResponseStats Stats(Account acc, string id) => Locked(() =>
    {
        var m = OwnedMessage(acc, id);
        return new ResponseStats(Counts(m),
            (m.Choices ?? []).Select((c, i) => new ResponseChoice(i, c, m.Deliveries.Count(d => d.Choice == c))).ToList(),
            m.Deliveries.Count(d => d.ReplyBody is not null));
    });

    /// <summary>받는 사람 목록. response: 없음=전체, "none"=미응답, "choice:{i}"=그 선택지.</summary>
    public ConsoleRecipientPage Recipients(Account acc, string id, string? response, int limit, string? cursor) => Locked(() =>
    {
        var m = OwnedMessage(acc, id);
        Func<Delivery, bool> keep = response switch
        {
            null or "" => _ => true,
            "none" => d => d.RepliedAt is null,
            _ when response.StartsWith("choice:", StringComparison.Ordinal)
                && int.TryParse(response[7..], out var i) && i >= 0 && i < (m.Choices?.Count ?? 0) => d => d.Choice == m.Choices![i],
            _ => throw new ApiError(400, "invalid_filter", "응답 필터를 읽을 수 없습니다."),
        };
        var (page, next) = Page(m.Deliveries.Where(keep).ToList(), limit, cursor);
        return new ConsoleRecipientPage(page.Select(Recipient).ToList(), next);
    });

    private ConsoleRecipient Recipient(Delivery d)
    {
        var dev = DeviceOf(d.Sub);
        return new ConsoleRecipient(d.Sub.ExternalId, d.Sub.Id, d.Sub.DisplayName, dev.Name, dev.Platform, "sent",
            d.ReadAt, d.Choice, d.ReplyBody, d.RepliedAt, d.AckAt, null);
    }

    public byte[] RecipientsCsv(Account acc, string id) => Locked<byte[]>(() =>
    {
        var m = OwnedMessage(acc, id);
        static string F(object? v) => v switch
        {
            null => "",
            DateTimeOffset t => t.ToString("yyyy-MM-dd HH:mm:ss'Z'", CultureInfo.InvariantCulture),
            _ => "\"" + v.ToString()!.Replace("\"", "\"\"") + "\"",
        };
        var csv = new StringBuilder("구독 ID,외부 ID,이름,기기,상태,읽은 시각,선택,답장,답한 시각\r\n");
        foreach (var r in m.Deliveries.Select(Recipient))
            csv.AppendJoin(',', F(r.SubscriptionId), F(r.ExternalId), F(r.OwnerDisplayName), F(r.Device), F(r.Status),
                F(r.ReadAt), F(r.Choice), F(r.Body), F(r.RepliedAt)).Append("\r\n");
        return [.. Encoding.UTF8.GetPreamble(), .. Encoding.UTF8.GetBytes(csv.ToString())];
    });

    /// <summary>응답 화면을 봤다: 이 메시지에 온 답장을 확인한 것으로 한다.</summary>
    public void AckResponses(Account acc, string id) => Locked(() =>
    {
        Ack(OwnedMessage(acc, id).Deliveries);
        return 0;
    });

    /// <summary>한 구성원과의 대화를 봤다: 그 대화의 모든 답장을 확인한 것으로 한다.</summary>
    public void ThreadSeen(Account acc, string id, string? subscriptionId) => Locked(() =>
    {
        Ack(Thread(OwnedMessage(acc, id), subscriptionId ?? ""));
        return 0;
    });

    private void Ack(IEnumerable<Delivery> deliveries)
    {
        foreach (var d in deliveries.Where(d => d.RepliedAt is not null && d.AckAt is null))
        {
            d.AckAt = Now;
            Touch(d);   // 기기가 reply_seen_at을 받는다
        }
    }

    public ConsoleThreadSummaries Threads(Account acc, string id) => Locked(() =>
    {
        var turn = OwnedMessage(acc, id);
        var root = _messages.First(m => m.Id == turn.RootId);
        var threads = root.Deliveries.Select(d => d.Sub).Distinct()
            .Select(s => (Sub: s, Turns: Thread(root, s.Id).ToList()))
            .Where(t => t.Turns.Count > 1 || t.Turns.Any(d => d.RepliedAt is not null))
            .Select(t =>
            {
                var events = t.Turns.Select(d => (At: d.Message.CreatedAt, By: "operator", Text: d.Message.Body))
                    .Concat(t.Turns.Where(d => d.RepliedAt is not null).Select(d => (At: d.RepliedAt!.Value, By: "member", Text: (d.Choice ?? d.ReplyBody)!)))
                    .OrderBy(e => e.At).Last();
                return new ConsoleThreadSummary(t.Sub.Id, t.Turns.Count, events.At, events.By, events.Text,
                    events.By == "member" ? "mine" : "waiting");
            })
            .OrderByDescending(t => t.LastTurnAt).ToList();
        return new ConsoleThreadSummaries(threads, PlanRules.For(acc.Plan).FollowUp);
    });

    public ConsoleThreadPage ThreadOf(Account acc, string id, string? subscriptionId) => Locked(() =>
    {
        var root = OwnedMessage(acc, id);
        var turns = Thread(root, subscriptionId ?? "").Select(d => new ConsoleThreadTurn(d.Message.Id, d.Message.Kind, d.Message.Title,
            d.Message.Body, d.Message.Image, d.Message.Choices ?? [], d.Message.CreatedAt, d.Message.ExpiresAt, d.ReadAt,
            d.RepliedAt is { } at ? new ConsoleThreadReply(d.Choice, d.ReplyBody, at, d.AckAt) : null)).ToList();
        return new ConsoleThreadPage(PlanRules.For(acc.Plan).FollowUp, turns);
    });

    /// <summary>루트 메시지와 그 후속들 가운데 이 구독이 받은 것, 오래된 순.</summary>
    private IEnumerable<Delivery> Thread(Message anyTurn, string subscriptionId) => _messages
        .Where(m => m.RootId == anyTurn.RootId).OrderBy(m => m.Seq)
        .SelectMany(m => m.Deliveries).Where(d => d.Sub.Id == subscriptionId);

    /// <summary>확인하지 않은 기기 답장 수 — 채널별, 그 안에서 (루트)메시지별.</summary>
    public OperatorUnseen Unseen(Account acc) => Locked(() =>
    {
        var channels = _messages.Where(m => _channels[m.ChannelId] is { DeletedAt: null } c && c.OwnerId == acc.Id)
            .SelectMany(m => m.Deliveries).Where(d => d.RepliedAt is not null && d.AckAt is null)
            .GroupBy(d => d.Message.ChannelId)
            .Select(g =>
            {
                var latest = g.MaxBy(d => d.RepliedAt)!;
                return new OperatorUnseenChannel(g.Key, g.Count(), latest.Message.RootId, latest.RepliedAt!.Value,
                    g.GroupBy(d => d.Message.RootId).Select(m => new OperatorUnseenMessage(m.Key, m.Count())).ToList());
            }).ToList();
        return new OperatorUnseen(channels, channels.Sum(c => c.Count));
    });

    private Message OwnedMessage(Account acc, string id)
    {
        var m = _messages.FirstOrDefault(x => x.Id == id && !x.Welcome) ?? throw new ApiError(404, "not_found", "메시지를 찾을 수 없습니다.");
        Owned(acc, m.ChannelId);
        return m;
    }

    private static DeliveryCounts Counts(Message m) =>
        new(0, m.Deliveries.Count, 0, m.Deliveries.Count(d => d.ReadAt is not null));

    /// <summary>앞에서부터 자르는 페이지. 커서는 건너뛴 개수이고, 마지막 페이지면 다음 커서가 null이다.</summary>
    private static (List<T> Page, string? Next) Page<T>(List<T> all, int limit, string? cursor)
    {
        var skip = cursor is null ? 0 : (int)ParseCursor(cursor);
        var page = all.Skip(skip).Take(Math.Clamp(limit, 1, 200)).ToList();
        return (page, skip + page.Count < all.Count ? (skip + page.Count).ToString(CultureInfo.InvariantCulture) : null);
    }
}
