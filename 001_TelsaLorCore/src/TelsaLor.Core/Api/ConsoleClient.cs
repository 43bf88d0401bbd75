/*
 * Wraps the operator-console HTTP API. Public methods build relative paths under v1/console,
 * escape each id, and pass a request factory to SendCoreAsync. SendCoreAsync reads the session
 * from IConsoleSessionStore, adds it as a Cookie header, sends the request and throws through
 * ApiErrors on an error status. Login, signup and verify instead go through PostAuthAsync, which
 * sends no cookie; login and verify pull the session value out of Set-Cookie and return it to the
 * caller without storing it. Cursor-paged lists are walked until the server stops returning a
 * cursor or a cap is reached.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace TelsaLor.Core.Api;

/// Operator-console API client. Every call authenticates by the console session cookie, so the
/// cookie is attached manually per request from `IConsoleSessionStore` rather than living in the
/// HttpClient's container.
public sealed class ConsoleClient
{
    /// <summary>
    /// Web defaults plus the source-generated BrirariaJsonContext as the only resolver, so every
    /// request and response type used with these options, including the Dictionary body of
    /// PatchApplicationAsync, has to be registered in that context.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        TypeInfoResolver = BrirariaJsonContext.Default,
    };

    /// <summary>
    /// Used both when sending the Cookie header and when finding the session in Set-Cookie, so the
    /// two always agree.
    /// </summary>
    private const string SessionCookieName = "briraria_session";
    private readonly HttpClient _http;
    private readonly IConsoleSessionStore _session;

    public ConsoleClient(HttpClient http, IConsoleSessionStore session, string baseUrl)
    {
        _http = http;
        _session = session;
        _http.BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/");
    }

    /// An HttpClient whose cookie container is off: the session is echoed by hand (see the class note).
    public static HttpClient CreateHttp() =>
        new(new HttpClientHandler { UseCookies = false });

    // -- Auth (the session is handed back to the caller) ---------------------------------------

    public Task<ConsoleLoginResult> LoginAsync(string email, string password, CancellationToken ct = default) =>
        AuthAsync("v1/console/login", new ConsoleLoginRequest(email, password), ct);

    /// <summary>
    /// Start and resend post only the email, through SignupCodeAsync, and return the server's
    /// ExpiresAt for the code that was sent.
    /// </summary>
    public Task<DateTimeOffset> SignupStartAsync(string email, CancellationToken ct = default) =>
        SignupCodeAsync("v1/console/signup/start", email, ct);

    public Task<DateTimeOffset> SignupResendAsync(string email, CancellationToken ct = default) =>
        SignupCodeAsync("v1/console/signup/resend", email, ct);

    /// <summary>
    /// Returns the account and the session value just like login; the caller must put the session
    /// into the store before any cookie-authenticated call.
    /// </summary>
    public Task<ConsoleLoginResult> SignupVerifyAsync(
        string email,
        string code,
        string password,
        string? signupSource = null,
        CancellationToken ct = default) =>
        AuthAsync(
            "v1/console/signup/verify",
            new ConsoleSignupVerifyRequest(email, code, password, signupSource),
            ct);

    /// <summary>
    /// Needs a current session, because SendCoreAsync throws a local 401 no_session first. It
    /// leaves the store untouched, so clearing the session is up to the caller.
    /// </summary>
    public Task LogoutAsync(CancellationToken ct = default) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Post, "v1/console/logout"), ct);

    // -- Reads --------------------------------------------------------------------------------

    public Task<ConsoleMe> MeAsync(CancellationToken ct = default) =>
        GetAsync<ConsoleMe>("v1/console/me", ct);

    public async Task<IReadOnlyList<ConsoleApp>> ApplicationsAsync(CancellationToken ct = default) =>
        (await GetAsync<ConsoleAppListResponse>("v1/console/applications", ct).ConfigureAwait(false))
        .Applications;

    /// Create an application.
    public async Task<ConsoleApp> CreateApplicationAsync(string name, string? description, CancellationToken ct = default)
    {
        // An empty description is sent as null, so "" and null reach the server in the same way.
        var body = new ConsoleCreateAppRequest(name, string.IsNullOrEmpty(description) ? null : description);
        var env = await PostAsync<ConsoleCreateAppRequest, ConsoleAppEnvelope>(
            "v1/console/applications", body, ct).ConfigureAwait(false);
        return env.Application;
    }

    /// The app's full API key.
    public async Task<string> RevealApiKeyAsync(string appId, CancellationToken ct = default)
    {
        var result = await GetAsync<ConsoleApiKey>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/api-key", ct).ConfigureAwait(false);
        return result.ApiKey;
    }

    public async Task<ConsoleAppDetail> ApplicationAsync(string id, CancellationToken ct = default) =>
        (await GetAsync<ConsoleAppDetailEnvelope>(
            $"v1/console/applications/{Uri.EscapeDataString(id)}", ct).ConfigureAwait(false)).Application;

    /// <summary>
    /// The read-only map is copied into a Dictionary&lt;string, string&gt; that serves as the body.
    /// Only the keys given are sent, each as a JSON string property.
    /// </summary>
    public async Task<ConsoleAppDetail> PatchApplicationAsync(
        string id,
        IReadOnlyDictionary<string, string> fields,
        CancellationToken ct = default) =>
        (await PatchAsync<Dictionary<string, string>, ConsoleAppDetailEnvelope>(
            $"v1/console/applications/{Uri.EscapeDataString(id)}",
            new Dictionary<string, string>(fields),
            ct).ConfigureAwait(false)).Application;

    /// <summary>
    /// Fetches one page only; the caller passes back NextCursor to continue, starting with null.
    /// </summary>
    public Task<ConsoleSubscriberPage> SubscribersPageAsync(
        string appId, string? cursor, int limit = 200, CancellationToken ct = default) =>
        GetAsync<ConsoleSubscriberPage>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/subscribers{PageQuery(limit, cursor)}", ct);

    /// Every subscriber, paging until `cap` is reached.
    public async Task<IReadOnlyList<ConsoleSubscriber>> AllSubscribersAsync(
        string appId, int cap = 500, CancellationToken ct = default)
    {
        // The cap is checked only after a whole page has been added, so the result can exceed it:
        // with cap 500 and pages of 200 the totals go 200, 400, 600 and 600 items are returned. At
        // least one page is always fetched, even with cap 0.
        var all = new List<ConsoleSubscriber>();
        string? cursor = null;
        do
        {
            var page = await SubscribersPageAsync(appId, cursor, 200, ct).ConfigureAwait(false);
            all.AddRange(page.Subscribers);
            cursor = page.NextCursor;
        }
        while (cursor is not null && all.Count < cap);
        return all;
    }

    /// <summary>
    /// One page at a time with a default limit of 20; unlike the subscriber list, nothing walks the
    /// cursor here.
    /// </summary>
    public Task<ConsoleHistoryPage> HistoryAsync(
        string appId, string? cursor, int limit = 20, CancellationToken ct = default) =>
        GetAsync<ConsoleHistoryPage>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/history{PageQuery(limit, cursor)}", ct);

    public Task<ConsoleMessageDetail> MessageAsync(string id, CancellationToken ct = default) =>
        GetAsync<ConsoleMessageDetail>(
            $"v1/console/messages/{Uri.EscapeDataString(id)}", ct);

    public Task<ResponseStats> ResponseStatsAsync(string id, CancellationToken ct = default) =>
        GetAsync<ResponseStats>(
            $"v1/console/messages/{Uri.EscapeDataString(id)}/response-stats", ct);

    public async Task<IReadOnlyList<ReleaseRequest>> ReleaseRequestsAsync(
        string appId, CancellationToken ct = default) =>
        (await GetAsync<ReleaseRequestList>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/external-release-requests", ct)
            .ConfigureAwait(false)).Requests;

    /// <summary>
    /// Approve and dismiss post no body and read no response body; a non-success status surfaces as
    /// an exception.
    /// </summary>
    public Task ApproveReleaseAsync(string requestId, CancellationToken ct = default) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Post,
            $"v1/console/external-release-requests/{Uri.EscapeDataString(requestId)}/approve"), ct);

    public Task DismissReleaseAsync(string requestId, CancellationToken ct = default) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Post,
            $"v1/console/external-release-requests/{Uri.EscapeDataString(requestId)}/dismiss"), ct);

    /// <summary>
    /// Both fields go into the body as given, including nulls.
    /// </summary>
    public Task PatchSubscriptionAsync(
        string subscriptionId,
        string? displayName,
        string? note,
        CancellationToken ct = default) =>
        SendAsync(
            () => JsonRequest(
                HttpMethod.Patch,
                $"v1/console/subscriptions/{Uri.EscapeDataString(subscriptionId)}",
                new ConsolePatchSubscriptionRequest(displayName, note)),
            ct);

    public Task DeleteSubscriptionAsync(string subscriptionId, CancellationToken ct = default) =>
        DeleteAsync($"v1/console/subscriptions/{Uri.EscapeDataString(subscriptionId)}", ct);

    public async Task<IReadOnlyList<UsageDay>> UsageAsync(string appId, CancellationToken ct = default) =>
        (await GetAsync<UsageDays>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/usage", ct).ConfigureAwait(false)).Days;

    public async Task<IReadOnlyList<OutcomeDay>> OutcomesAsync(string appId, CancellationToken ct = default) =>
        (await GetAsync<OutcomeDays>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/outcomes", ct).ConfigureAwait(false)).Days;

    // -- Compose + scheduling ------------------------------------------------------------------

    public Task<SendResult> SendAsync(string appId, SendDraft draft, CancellationToken ct = default) =>
        SendRawAsync<SendResult>(HttpMethod.Post, MessagesPath(appId),
            JsonBody(ConsoleSendBody.Build(draft)), ct);

    /// <summary>
    /// Uses the same endpoint as SendAsync; only the body built by ConsoleSendBody.Build, which
    /// here includes the time, differs. Build returns a JSON string that is sent as-is, bypassing
    /// the Json options.
    /// </summary>
    public Task<ScheduledResult> ScheduleAsync(
        string appId, SendDraft draft, DateTimeOffset at, CancellationToken ct = default) =>
        SendRawAsync<ScheduledResult>(HttpMethod.Post, MessagesPath(appId),
            JsonBody(ConsoleSendBody.Build(draft, at)), ct);

    public Task<UploadedImage> UploadImageAsync(string appId, byte[] jpeg, CancellationToken ct = default)
    {
        // Sends the bytes unchanged with an image/jpeg content type; nothing here checks that they
        // really are JPEG.
        var content = new ByteArrayContent(jpeg);
        content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
        return SendRawAsync<UploadedImage>(
            HttpMethod.Post, $"v1/console/applications/{Uri.EscapeDataString(appId)}/images", content, ct);
    }

    public async Task<IReadOnlyList<ScheduledMessage>> ScheduledListAsync(
        string appId, CancellationToken ct = default) =>
        (await GetAsync<ScheduledList>(
            $"v1/console/applications/{Uri.EscapeDataString(appId)}/scheduled", ct).ConfigureAwait(false)).Scheduled;

    public Task DeleteScheduledAsync(string scheduledId, CancellationToken ct = default) =>
        DeleteAsync($"v1/console/scheduled/{Uri.EscapeDataString(scheduledId)}", ct);

    // -- Recipients + conversation --------------------------------------------------------------

    /// Every recipient on the message, optionally filtered by response. `cap` stops a huge message
    /// from being walked to the end by accident.
    public async Task<IReadOnlyList<ConsoleRecipient>> RecipientsAsync(
        string messageId, string? response, int cap = 500, CancellationToken ct = default)
    {
        // Same paging scheme as AllSubscribersAsync, with a fixed limit of 200 and the same
        // overshoot past cap. The optional response filter is added to every page request so that
        // each page uses the same filter.
        var all = new List<ConsoleRecipient>();
        string? cursor = null;
        do
        {
            // Example: response "yes" and cursor "c1" produce "?limit=200&response=yes&cursor=c1";
            // on the first page the cursor part is left out.
            var query = "?limit=200"
                + (response is null ? "" : $"&response={Uri.EscapeDataString(response)}")
                + (cursor is null ? "" : $"&cursor={Uri.EscapeDataString(cursor)}");
            var page = await GetAsync<ConsoleRecipientPage>(
                $"{MessagePath(messageId)}/recipients{query}", ct).ConfigureAwait(false);
            all.AddRange(page.Recipients);
            cursor = page.NextCursor;
        }
        while (cursor is not null && all.Count < cap);
        return all;
    }

    /// The server-built CSV, as raw bytes.
    public async Task<byte[]> RecipientsCsvAsync(string messageId, CancellationToken ct = default)
    {
        // Goes straight to SendCoreAsync because the body is CSV, not JSON, and returns it without
        // parsing it.
        using var res = await SendCoreAsync(
            () => new HttpRequestMessage(HttpMethod.Get, $"{MessagePath(messageId)}/recipients.csv"), ct)
            .ConfigureAwait(false);
        return await res.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
    }

    public Task<ConsoleThreadPage> ThreadAsync(
        string messageId, string subscriptionId, CancellationToken ct = default) =>
        GetAsync<ConsoleThreadPage>(
            $"{MessagePath(messageId)}/thread?subscription_id={Uri.EscapeDataString(subscriptionId)}", ct);

    public Task<ConsoleThreadSummaries> ThreadSummariesAsync(string messageId, CancellationToken ct = default) =>
        GetAsync<ConsoleThreadSummaries>($"{MessagePath(messageId)}/threads", ct);

    /// <summary>
    /// Posts a small JSON body holding the subscription id and discards whatever response body
    /// comes back.
    /// </summary>
    public Task MarkThreadSeenAsync(string messageId, string subscriptionId, CancellationToken ct = default) =>
        PostAsync($"{MessagePath(messageId)}/thread/seen", new ThreadSeenRequest(subscriptionId), ct);

    public Task AckResponsesAsync(string messageId, CancellationToken ct = default) =>
        SendAsync(
            () => new HttpRequestMessage(HttpMethod.Post, $"{MessagePath(messageId)}/responses/ack"),
            ct);

    public Task<OperatorUnseen> UnseenRepliesAsync(CancellationToken ct = default) =>
        GetAsync<OperatorUnseen>("v1/console/unseen-replies", ct);

    /// <summary>
    /// Escaping keeps each id inside a single path segment; for example "a/b" becomes "a%2Fb".
    /// </summary>
    private static string MessagePath(string messageId) => $"v1/console/messages/{Uri.EscapeDataString(messageId)}";

    private static string MessagesPath(string appId) =>
        $"v1/console/applications/{Uri.EscapeDataString(appId)}/messages";

    /// <summary>
    /// Produces a Content-Type of application/json with a UTF-8 charset.
    /// </summary>
    private static StringContent JsonBody(string json) =>
        new(json, Encoding.UTF8, "application/json");

    /// <summary>
    /// The content object is created by the caller and captured by the factory, which SendCoreAsync
    /// calls once per request.
    /// </summary>
    private Task<T> SendRawAsync<T>(HttpMethod method, string path, HttpContent content, CancellationToken ct) =>
        SendAsync<T>(() => new HttpRequestMessage(method, path) { Content = content }, ct);

    /// <summary>
    /// Example: limit 200 and cursor "a b" give "?limit=200&amp;cursor=a%20b"; with a null cursor
    /// only "?limit=200" remains.
    /// </summary>
    private static string PageQuery(int limit, string? cursor) =>
        $"?limit={limit}" + (cursor is null ? "" : $"&cursor={Uri.EscapeDataString(cursor)}");

    /// <summary>
    /// The generic helpers are public, so other code can reach any console path; they still carry
    /// the session cookie and throw on error statuses.
    /// </summary>
    public Task<T> GetAsync<T>(string path, CancellationToken ct = default) =>
        SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Get, path), ct);

    public Task<T> PostAsync<TBody, T>(string path, TBody body, CancellationToken ct = default) =>
        SendAsync<T>(() => JsonRequest(HttpMethod.Post, path, body), ct);

    public Task PostAsync<TBody>(string path, TBody body, CancellationToken ct = default) =>
        SendAsync(() => JsonRequest(HttpMethod.Post, path, body), ct);

    public Task<T> PatchAsync<TBody, T>(string path, TBody body, CancellationToken ct = default) =>
        SendAsync<T>(() => JsonRequest(new HttpMethod("PATCH"), path, body), ct);

    public Task DeleteAsync(string path, CancellationToken ct = default) =>
        SendAsync(() => new HttpRequestMessage(HttpMethod.Delete, path), ct);

    /// <summary>
    /// Reads the account body first and then the cookie. A successful status with no session cookie
    /// still throws no_session_cookie, so a caller never receives an account without a session.
    /// </summary>
    private async Task<ConsoleLoginResult> AuthAsync<TBody>(string path, TBody body, CancellationToken ct)
    {
        using var res = await PostAuthAsync(path, body, ct).ConfigureAwait(false);
        var account = await res.Content.ReadFromJsonAsync<ConsoleAccount>(Json, ct).ConfigureAwait(false)
            ?? throw new ApiException((int)res.StatusCode, "internal", "empty login response");
        var session = SessionCookieValue(res)
            ?? throw new ApiException((int)res.StatusCode, "no_session_cookie", "login response had no session cookie");
        return new ConsoleLoginResult(account, session);
    }

    private async Task<DateTimeOffset> SignupCodeAsync(string path, string email, CancellationToken ct)
    {
        // Start and resend share the same request body record and the same response shape.
        using var res = await PostAuthAsync(path, new ConsoleSignupStartRequest(email), ct).ConfigureAwait(false);
        var body = await res.Content.ReadFromJsonAsync<ConsoleSignupCodeSent>(Json, ct).ConfigureAwait(false)
            ?? throw new ApiException((int)res.StatusCode, "internal", "empty signup response");
        return body.ExpiresAt;
    }

    /// <summary>
    /// Skips the session check and adds no Cookie header, so it works before login. The caller owns
    /// the returned response and must dispose it.
    /// </summary>
    private async Task<HttpResponseMessage> PostAuthAsync<TBody>(string path, TBody body, CancellationToken ct)
    {
        var res = await _http.SendAsync(JsonRequest(HttpMethod.Post, path, body), ct).ConfigureAwait(false);
        await ThrowIfErrorAsync(res, ct).ConfigureAwait(false);
        return res;
    }

    /// <summary>
    /// Example: "briraria_session=abc; Path=/; HttpOnly" is cut at the first ';' to
    /// "briraria_session=abc", '=' is found at index 16, the name matches and "abc" is returned.
    /// The first matching header wins. An entry with an empty name (eq 0) is skipped, and an empty
    /// value yields "" rather than null.
    /// </summary>
    private static string? SessionCookieValue(HttpResponseMessage res)
    {
        if (!res.Headers.TryGetValues("Set-Cookie", out var values))
            return null;
        foreach (var raw in values)
        {
            // "name=value; Path=/; ..." — the app only ever reads its own cookie back.
            var pair = raw.Split(';', 2)[0].Trim();
            var eq = pair.IndexOf('=');
            if (eq > 0 && string.Equals(pair[..eq].Trim(), SessionCookieName, StringComparison.Ordinal))
                return pair[(eq + 1)..].Trim();
        }
        return null;
    }

    /// <summary>
    /// JsonContent serializes the body with the shared Json options when the content is sent, not
    /// at this point.
    /// </summary>
    private static HttpRequestMessage JsonRequest<T>(HttpMethod method, string url, T body) => new(method, url)
    {
        Content = JsonContent.Create(body, options: Json),
    };

    /// <summary>
    /// A body that deserializes to null, such as the JSON literal null, becomes an ApiException
    /// 500. The response is disposed once the body has been read.
    /// </summary>
    private async Task<T> SendAsync<T>(Func<HttpRequestMessage> factory, CancellationToken ct)
    {
        using var res = await SendCoreAsync(factory, ct).ConfigureAwait(false);
        return await res.Content.ReadFromJsonAsync<T>(Json, ct).ConfigureAwait(false)
            ?? throw new ApiException(500, "internal", "empty response body");
    }

    /// <summary>
    /// Used for calls whose response body is ignored; the response is disposed right away, and an
    /// error status has already thrown in SendCoreAsync.
    /// </summary>
    private async Task SendAsync(Func<HttpRequestMessage> factory, CancellationToken ct)
    {
        using var res = await SendCoreAsync(factory, ct).ConfigureAwait(false);
    }

    private async Task<HttpResponseMessage> SendCoreAsync(Func<HttpRequestMessage> factory, CancellationToken ct)
    {
        // The session is checked before the factory runs, so a signed-out client builds no request
        // and sends nothing.
        var session = _session.Session;
        if (string.IsNullOrEmpty(session))
            throw new ApiException(401, "no_session", "no console session");

        var request = factory();
        // TryAddWithoutValidation adds the header without parsing the value; this works because
        // CreateHttp turns off the handler's cookie container.
        request.Headers.TryAddWithoutValidation("Cookie", $"{SessionCookieName}={session}");

        var res = await _http.SendAsync(request, ct).ConfigureAwait(false);
        // On success the caller owns the response and must dispose it, which every caller here
        // does with using.
        await ThrowIfErrorAsync(res, ct).ConfigureAwait(false);
        return res;
    }

    /// <summary>
    /// Disposes the response only when ApiErrors throws, then rethrows with the original stack
    /// trace; on success the response stays open for the caller to read.
    /// </summary>
    private static async Task ThrowIfErrorAsync(HttpResponseMessage res, CancellationToken ct)
    {
        try
        {
            await ApiErrors.ThrowIfErrorAsync(res, Json, ct).ConfigureAwait(false);
        }
        catch
        {
            res.Dispose();
            throw;
        }
    }
}
