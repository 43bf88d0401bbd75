// TelsaLor API 서버의 로컬 대역 — 개발과 테스트용. 상태는 이 프로세스의 메모리에만 있다.
// 이 파일은 하나뿐인 모델(기기·채널·구독·메시지·전달)과 기기 쪽 동작을 담는다.
// 콘솔 쪽 동작은 ConsoleState.cs(같은 partial class)에 있다.
using System.Security.Cryptography;
using TelsaLor.Core.Api;

namespace TelsaLor.Server;

/// <summary>서버가 돌려주는 오류 — 미들웨어가 <c>{"error":{…}}</c> 봉투로 바꾼다.</summary>
public sealed class ApiError(int status, string code, string message) : Exception(message)
{
    public int Status { get; } = status;
    public string Code { get; } = code;
    public string? Prompt { get; init; }
    public string? Mode { get; init; }
    public string? Feature { get; init; }
    public string? BoundAccount { get; init; }
}

public sealed class Device
{
    public string Id = "", Token = "", Name = "", Platform = "";
    public DateTimeOffset CreatedAt;
}

public sealed class Channel
{
    public string Id = "", OwnerId = "", Name = "", Code = "", ApiKey = "", Mode = "off";
    public string? Description, Icon, WelcomeMessage, WelcomeTitle, Prompt;
    public DateTimeOffset CreatedAt;
    public DateTimeOffset? DeletedAt;
}

/// <summary>기기 하나가 채널 하나를 받는 관계. 운영자에게는 "구성원"이다.</summary>
public sealed class Subscription
{
    public string Id = "", ChannelId = "", DeviceId = "";
    public string? ExternalId, DisplayName, Note, EndedReason;
    /// <summary>false = 아이디 해제 요청의 승인을 기다리는 중(메시지를 받지 않는다).</summary>
    public bool Bound = true;
    /// <summary>기기가 해지했거나 해제 요청이 기각됨 — 기기 목록에서도 빠진다.</summary>
    public bool Withdrawn;
    public DateTimeOffset CreatedAt;
    public DateTimeOffset? EndedAt;
    public long Seq;
    public bool Active => Bound && !Withdrawn && EndedAt is null;
}

/// <summary>운영자가 보낸 메시지 한 건. 받는 구독마다 <see cref="Delivery"/>가 하나씩 있다.</summary>
public sealed class Message
{
    public string Id = "", ChannelId = "", Kind = "notify", Body = "", Target = "broadcast", Priority = "normal", RootId = "";
    public string? Title, Image, ParentId;
    public IReadOnlyList<string>? Choices;
    public DateTimeOffset CreatedAt;
    public DateTimeOffset? ExpiresAt;
    /// <summary>환영 메시지 — 기기 받은편지함에만 있고 발송 이력에는 없다.</summary>
    public bool Welcome;
    public long Seq;
    public readonly List<Delivery> Deliveries = [];
}

/// <summary>한 기기의 받은편지함 항목: 읽음·답장·운영자 확인과 변경 순번.</summary>
public sealed class Delivery
{
    public Message Message = null!;
    public Subscription Sub = null!;
    public DateTimeOffset? ReadAt, RepliedAt, AckAt;
    public string? ReplyId, Choice, ReplyBody;
    public bool Deleted;
    /// <summary>마지막으로 바뀐 때의 전역 변경 순번 — 델타 동기화의 기준.</summary>
    public long Changed;
}

/// <summary>
/// 서버의 메모리 상태 하나. 모든 공개 동작은 한 잠금 안에서 돌고(요청마다 때가 된 예약도 먼저 보낸다),
/// 기기·콘솔 엔드포인트와 테스트가 같은 인스턴스를 쓴다. 채널에 보낸 메시지는 받는 구독마다
/// <see cref="Delivery"/>가 되어 그 기기의 받은편지함 항목이 되고, 읽음·답장·운영자 확인이 그 위에 쌓인다.
/// </summary>
public sealed partial class ServerState
{
    public const int RetentionDays = 30;
    private const string CodeAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    private readonly object _gate = new();
    private readonly Dictionary<string, Device> _tokens = new(StringComparer.Ordinal);   // 토큰 → 기기(폐기하면 빠진다)
    private readonly Dictionary<string, Device> _devices = new(StringComparer.Ordinal);  // 기기 ID → 기기
    private readonly Dictionary<string, Channel> _channels = new(StringComparer.Ordinal);
    private readonly List<Subscription> _subs = [];
    private readonly List<Message> _messages = [];
    private readonly List<(string Email, DateTimeOffset At)> _inquiries = [];
    private readonly List<(string To, string Text)> _mail = [];
    private TimeSpan _offset;
    private long _seq, _change;

    /// <summary>서버 로그 한 줄(가입 코드 메일 등). Program이 ILogger에 잇는다.</summary>
    public Action<string> Log { get; set; } = _ => { };

    public DateTimeOffset Now => DateTimeOffset.UtcNow + _offset;

    /// <summary>테스트가 시계를 앞으로 돌린다(코드 만료, 예약 발송).</summary>
    public void Advance(TimeSpan by) { lock (_gate) _offset += by; }

    /// <summary>메일 대신 로그에 남긴 글 — 받는 사람의 것만, 오래된 순.</summary>
    public IReadOnlyList<string> MailTo(string email)
    {
        lock (_gate) return _mail.Where(m => m.To == Norm(email)).Select(m => m.Text).ToList();
    }

    /// <summary>이 주소로 접수된 문의 수.</summary>
    public int InquiriesFrom(string email) { lock (_gate) return _inquiries.Count(i => i.Email == Norm(email)); }

    /// <summary>메시지 한 건(테스트가 서버 쪽 읽음·답장 상태를 본다).</summary>
    public Message? FindMessage(string id) { lock (_gate) return _messages.FirstOrDefault(m => m.Id == id); }

    // ----- 기기 API -----

    public RegisterDeviceResponse RegisterDevice(RegisterDeviceRequest? req) => Locked(() =>
    {
        var d = new Device
        {
            Id = NewId("dev"), Token = Token(), CreatedAt = Now,
            Platform = Blank(req?.Platform) ?? "unknown", Name = Blank(req?.Name) ?? "기기",
        };
        _tokens[d.Token] = d;
        _devices[d.Id] = d;
        return new RegisterDeviceResponse(d.Id, d.Token);
    });

    /// <summary>Bearer 토큰의 기기. 모르는 토큰은 401 — 클라이언트가 다시 등록한다.</summary>
    public Device DeviceFor(string? authorization) => Locked(() =>
    {
        var token = authorization?.StartsWith("Bearer ", StringComparison.Ordinal) == true ? authorization[7..].Trim() : null;
        return token is not null && _tokens.TryGetValue(token, out var d) ? d
            : throw new ApiError(401, "unauthorized", "기기 인증이 필요합니다.");
    });

    /// <summary>서버가 기기 토큰을 거두어들인다(토큰 폐기·서버 쪽 초기화에 해당).</summary>
    public void RevokeDevice(string token) { lock (_gate) _tokens.Remove(token); }

    private Device DeviceOf(Subscription s) => _devices[s.DeviceId];

    public SubscribeResponse Subscribe(Device dev, SubscribeRequest req) => Locked(() =>
    {
        var code = (req.SubscribeCode ?? "").Trim().ToUpperInvariant();
        var ch = _channels.Values.FirstOrDefault(c => c.Code == code)
            ?? throw new ApiError(404, "not_found", "알 수 없는 구독 코드입니다.");
        if (ch.DeletedAt is not null) throw new ApiError(410, "gone", "더 이상 구독할 수 없는 채널입니다.");
        var ext = ch.Mode == "off" ? null : Blank(req.ExternalId);
        if (ch.Mode == "required" && ext is null)
            throw new ApiError(422, "external_id_required", "이 채널은 아이디를 입력해야 구독할 수 있습니다.")
            { Prompt = ch.Prompt ?? "아이디를 입력해 주세요.", Mode = ch.Mode };

        var mine = _subs.FirstOrDefault(s => s.DeviceId == dev.Id && s.ChannelId == ch.Id && !s.Withdrawn && s.EndedAt is null);
        if (mine is not null && (ext is null || ext == mine.ExternalId)) return Subscribed(mine, ch);
        if (mine is { Bound: true, ExternalId: { } bound } && !req.ConfirmRebind)
            throw new ApiError(409, "device_bound_to_other", "이 기기는 이미 다른 아이디로 이 채널을 받고 있습니다.")
            { BoundAccount = bound };

        var holder = ext is null ? null
            : _subs.FirstOrDefault(s => s.ChannelId == ch.Id && s.Active && s.ExternalId == ext && s.DeviceId != dev.Id);
        if (holder is not null && !req.ConfirmDuplicate)
            throw new ApiError(409, "external_id_duplicate", "이미 다른 기기에 등록된 아이디입니다.")
            { Prompt = ch.Prompt, Mode = ch.Mode };

        var sub = mine ?? new Subscription { Id = NewId("sub"), ChannelId = ch.Id, DeviceId = dev.Id, CreatedAt = Now, Seq = ++_seq };
        if (mine is null) _subs.Add(sub);
        sub.ExternalId = ext;
        if (holder is not null && ch.Mode == "required")
        {
            // 아이디가 필수인 채널은 그냥 넘겨받지 못한다 — 운영자의 해제 승인을 기다린다.
            sub.Bound = false;
            _releases.Add(new ReleaseReq { Id = NewId("rel"), ChannelId = ch.Id, ExternalId = ext!, Requester = sub, CreatedAt = Now });
        }
        else
        {
            if (holder is not null) holder.ExternalId = null;   // 이 기기로 옮긴다
            sub.Bound = true;
            if (mine is null && ch.WelcomeMessage is { } welcome)
                Deliver(ch, new SendDraft(SendTarget.Subs([sub.Id]), "notify", ch.WelcomeTitle, welcome, null, null, null), welcome: true);
        }
        return Subscribed(sub, ch);
    });

    private static SubscribeResponse Subscribed(Subscription s, Channel ch) => new(s.Id, s.Bound, ch.Mode, ch.Prompt);

    public SubscriptionListResponse Subscriptions(Device dev, bool includeEnded) => Locked(() =>
        new SubscriptionListResponse(_subs
            .Where(s => s.DeviceId == dev.Id && !s.Withdrawn && (includeEnded || s.EndedAt is null))
            .OrderByDescending(s => s.Seq)
            .Select(s =>
            {
                var ch = _channels[s.ChannelId];
                return new SubscriptionSummary(s.Id, ch.Id, ch.Name, ch.Icon, ch.Description, ch.Code, s.Bound,
                    s.Bound ? s.ExternalId : null, ch.Mode, s.CreatedAt, s.EndedReason, s.EndedAt);
            }).ToList()));

    public void Unsubscribe(Device dev, string id) => Locked(() =>
    {
        var sub = _subs.FirstOrDefault(s => s.Id == id && s.DeviceId == dev.Id && !s.Withdrawn)
            ?? throw new ApiError(404, "not_found", "구독을 찾을 수 없습니다.");
        sub.Withdrawn = true;
        _releases.RemoveAll(r => r.Requester == sub);
        return 0;
    });

    /// <summary>
    /// 받은편지함. <paramref name="syncCursor"/>가 있으면 그 뒤에 생기거나 바뀐 항목을 변경 순으로
    /// (없으면 sync_cursor null), 없으면 최신순 페이지와 지금의 변경 순번을 sync_cursor로 준다.
    /// </summary>
    public InboxResponse Inbox(Device dev, int limit, string? cursor, string? syncCursor, string? app) => Locked(() =>
    {
        limit = Math.Clamp(limit, 1, 100);
        var horizon = Now.AddDays(-RetentionDays);
        var mine = _messages.Where(m => m.CreatedAt >= horizon && (app is null || m.ChannelId == app))
            .SelectMany(m => m.Deliveries)
            .Where(d => d.Sub.DeviceId == dev.Id && !d.Deleted);
        if (syncCursor is not null)
        {
            var since = ParseCursor(syncCursor);
            var changed = mine.Where(d => d.Changed > since).OrderBy(d => d.Changed).Take(limit).ToList();
            return new InboxResponse(changed.Select(Item).ToList(), RetentionDays, null,
                changed.Count == 0 ? null : changed[^1].Changed.ToString());
        }
        var before = cursor is null ? long.MaxValue : ParseCursor(cursor);
        var page = mine.Where(d => d.Message.Seq < before).OrderByDescending(d => d.Message.Seq).Take(limit + 1).ToList();
        var more = page.Count > limit;
        if (more) page.RemoveAt(limit);
        return new InboxResponse(page.Select(Item).ToList(), RetentionDays,
            more ? page[^1].Message.Seq.ToString() : null, _change.ToString());
    });

    private InboxItem Item(Delivery d)
    {
        var m = d.Message;
        var ch = _channels[m.ChannelId];
        var state = m.Kind != "ask" ? null : d.RepliedAt is not null ? "answered" : m.ExpiresAt <= Now ? "expired" : "none";
        return new InboxItem(m.Id, m.Kind, m.Title, m.Body, null, m.Image, null, m.Priority, m.ExpiresAt, m.CreatedAt,
            d.ReadAt, state, m.Choices, m.RootId, d.AckAt, d.Choice ?? d.ReplyBody, new InboxApplication(ch.Id, ch.Name, ch.Icon),
            ImageExpiresAt(m.Image));
    }

    public void MarkAppRead(Device dev, string? appId) => Locked(() =>
    {
        if (Blank(appId) is null) throw new ApiError(400, "invalid_request", "채널이 지정되지 않았습니다.");
        foreach (var d in _messages.Where(m => m.ChannelId == appId).SelectMany(m => m.Deliveries)
                     .Where(d => d.Sub.DeviceId == dev.Id && d.ReadAt is null))
        {
            d.ReadAt = Now;
            Touch(d);
        }
        return 0;
    });

    public void DeleteInboxItem(Device dev, string messageId) => Locked(() =>
    {
        var d = DeliveryFor(dev, messageId);
        d.Deleted = true;
        return 0;
    });

    public ReplyResponse Reply(Device dev, string messageId, ReplyRequest? req) => Locked(() =>
    {
        var d = DeliveryFor(dev, messageId);
        var m = d.Message;
        if (m.Kind != "ask") throw new ApiError(400, "not_a_question", "답할 수 있는 메시지가 아닙니다.");
        if (d.RepliedAt is not null) throw new ApiError(409, "already_answered", "이미 답한 질문입니다.");
        if (m.ExpiresAt <= Now) throw new ApiError(410, "expired", "마감된 질문입니다.");
        if (d.Sub.EndedAt is not null) throw new ApiError(410, "gone", "종료된 채널에는 답할 수 없습니다.");
        var choice = Blank(req?.Choice);
        var body = Blank(req?.Body);
        if ((choice is null) == (body is null)) throw new ApiError(400, "invalid_reply", "선택지나 답장 중 하나를 보내 주세요.");
        if (choice is not null && m.Choices?.Contains(choice) != true) throw new ApiError(400, "invalid_choice", "없는 선택지입니다.");
        if (body?.Length > 2000) throw new ApiError(400, "invalid_body", "답장은 2000자까지 쓸 수 있습니다.");
        (d.ReplyId, d.Choice, d.ReplyBody, d.RepliedAt) = (NewId("rep"), choice, body, Now);
        Touch(d);
        return new ReplyResponse(d.ReplyId, choice!, body!, d.RepliedAt.Value);
    });

    private Delivery DeliveryFor(Device dev, string messageId) =>
        _messages.FirstOrDefault(m => m.Id == messageId)?.Deliveries.FirstOrDefault(d => d.Sub.DeviceId == dev.Id && !d.Deleted)
        ?? throw new ApiError(404, "not_found", "메시지를 찾을 수 없습니다.");

    public void Inquiry(InquiryRequest? req) => Locked(() =>
    {
        var email = req?.Email?.Trim() ?? "";
        if (!email.Contains('@') || Bytes(email) > 254) throw new ApiError(400, "invalid_email", "이메일 주소를 확인해 주세요.");
        var subject = req!.Subject?.Trim() ?? "";
        if (subject.Length == 0 || Bytes(subject) > 200) throw new ApiError(400, "invalid_subject", "제목을 확인해 주세요.");
        var body = req.Body?.Trim() ?? "";
        if (body.Length == 0 || Bytes(body) > 5000) throw new ApiError(400, "invalid_body", "내용을 확인해 주세요.");
        if (_inquiries.Count(i => i.Email == Norm(email) && i.At > Now.AddHours(-1)) >= 5)
            throw new ApiError(429, "rate_limited", "잠시 후 다시 시도해 주세요.");
        _inquiries.Add((Norm(email), Now));
        Log($"문의 접수 — {email} · {subject} ({req.Source})");
        return 0;
    });

    /// <summary>채널 아이콘(데이터 URL)의 바이트와 형식. 없으면 404.</summary>
    public (byte[] Bytes, string ContentType) Icon(string appId) => Locked(() =>
        _channels.TryGetValue(appId, out var ch) && DataUrl(ch.Icon) is { } icon ? icon
            : throw new ApiError(404, "not_found", "아이콘이 없습니다."));

    // ----- 보내기(콘솔과 테스트가 같이 쓴다) -----

    /// <summary>구독들에 메시지를 넣는다. 대상 구독은 살아 있어야 한다.</summary>
    private Message Deliver(Channel ch, SendDraft draft, bool welcome = false)
    {
        var parent = draft.ParentMessageId is null ? null : _messages.First(m => m.Id == draft.ParentMessageId);
        var targets = draft.Target.SubscriptionIds is { } ids
            ? _subs.Where(s => s.ChannelId == ch.Id && s.Active && ids.Contains(s.Id)).ToList()
            : _subs.Where(s => s.ChannelId == ch.Id && s.Active).ToList();
        var m = new Message
        {
            Id = NewId("msg"), ChannelId = ch.Id, Kind = draft.Kind, Title = draft.Title, Body = draft.Body,
            Choices = draft.Choices, ExpiresAt = draft.ExpiresAt, Image = draft.Image, ParentId = parent?.Id,
            Target = draft.Target.SubscriptionIds is { } list ? string.Join(",", list.Select(i => "sub:" + i)) : "broadcast",
            CreatedAt = Now, Seq = ++_seq, Welcome = welcome,
        };
        m.RootId = parent?.RootId ?? m.Id;
        foreach (var s in targets) m.Deliveries.Add(new Delivery { Message = m, Sub = s, Changed = ++_change });
        _messages.Add(m);
        return m;
    }

    // ----- 도우미 -----

    private T Locked<T>(Func<T> f)
    {
        lock (_gate)
        {
            DeliverDue();
            return f();
        }
    }

    private void Touch(Delivery d) => d.Changed = ++_change;

    private static long ParseCursor(string s) =>
        long.TryParse(s, out var v) ? v : throw new ApiError(400, "invalid_cursor", "커서를 읽을 수 없습니다.");

    private static string? Blank(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
    private static string Norm(string email) => email.Trim().ToLowerInvariant();
    private static int Bytes(string s) => System.Text.Encoding.UTF8.GetByteCount(s);
    private static string NewId(string prefix) => prefix + "_" + Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
    private static string Token() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');

    private static (byte[], string)? DataUrl(string? url)
    {
        const string prefix = "data:";
        var comma = url?.IndexOf(";base64,", StringComparison.Ordinal) ?? -1;
        if (url is null || !url.StartsWith(prefix + "image/", StringComparison.OrdinalIgnoreCase) || comma < 0) return null;
        try { return (Convert.FromBase64String(url[(comma + 8)..]), url[prefix.Length..comma]); }
        catch (FormatException) { return null; }
    }
}
