/*
 * Wraps the push-inbox HTTP API for a Windows device. Each authorized call builds a fresh request
 * through a factory. SendCoreAsync makes sure a device token exists, attaches it as a Bearer
 * header, and on a 401 reregisters once and resends. The token lives in the shared ITokenStore:
 * RegisterDeviceAsync writes it, and every authorized send reads it. Non-success responses become
 * ApiException through ApiErrors, which prefers the server's error envelope and falls back to the
 * HTTP status and reason phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;

namespace TelsaLor.Core.Api
{
    public sealed class ApiClient
    {
        public const string DefaultBaseUrl = "https://api.push-inbox.example";
        public const string Platform = "windows";

        /// <summary>
        /// TELSALOR_API is used only when it is set to a non-empty string; if it is unset or empty,
        /// DefaultBaseUrl is used.
        /// </summary>
        public static string ResolveBaseUrl()
            => Environment.GetEnvironmentVariable("TELSALOR_API") is { Length: > 0 } env
                ? env
                : DefaultBaseUrl;

        // web JSON: camelCase.
        // 알 수 없는 필드는 역직렬화 시 기본적으로 무시(서버 확장 대비).
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
        {
            TypeInfoResolver = BrirariaJsonContext.Default,
        };

        private readonly HttpClient _http;
        private readonly ITokenStore _tokens;
        private readonly string _deviceName;
        /// <summary>
        /// Lets only one caller at a time into ReregisterOnceAsync, so 401s that arrive together
        /// trigger one registration per stale token.
        /// </summary>
        private readonly SemaphoreSlim _reauthLock = new(1, 1);

        public ApiClient(HttpClient http, ITokenStore tokens, string baseUrl, string deviceName)
        {
            _http = http;
            _tokens = tokens;
            _deviceName = deviceName;
            _http.BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/");
        }

        /// <summary>
        /// Sends no Authorization header and bypasses SendCoreAsync, so registration can never loop
        /// back into the 401 retry path.
        /// </summary>
        public async Task<RegisterDeviceResponse> RegisterDeviceAsync(
            CancellationToken ct = default)
        {
            var body = new RegisterDeviceRequest(Platform, null, _deviceName);
            using var res = await _http.PostAsJsonAsync("v1/devices", body, Json, ct)
                .ConfigureAwait(false);
            await ThrowIfErrorAsync(res, ct).ConfigureAwait(false);
            var reg = await res.Content.ReadFromJsonAsync<RegisterDeviceResponse>(Json, ct)
                          .ConfigureAwait(false)
                      ?? throw new ApiException(500, "internal", "empty device registration response");
            // Overwrites any stored token; every later SendCoreAsync reads the new value.
            _tokens.DeviceToken = reg.DeviceToken;
            return reg;
        }

        public async Task EnsureRegisteredAsync(CancellationToken ct = default)
        {
            // Only a missing token is handled here; a stored token that the server has revoked is
            // caught later by the 401 retry in SendCoreAsync.
            if (string.IsNullOrEmpty(_tokens.DeviceToken))
                await RegisterDeviceAsync(ct).ConfigureAwait(false);
        }

        public Task<SubscriptionListResponse> ListSubscriptionsAsync(CancellationToken ct = default)
            => SendAsync<SubscriptionListResponse>(
                () => new HttpRequestMessage(HttpMethod.Get, "v1/subscriptions?include_ended=1"), ct);

        public Task<SubscribeResponse> SubscribeAsync(
            string code, string externalId,
            bool confirmDuplicate = false, bool confirmRebind = false,
            CancellationToken ct = default)
            => SendAsync<SubscribeResponse>(
                () => JsonRequest(HttpMethod.Post, "v1/subscriptions",
                    new SubscribeRequest(code, externalId, confirmDuplicate, confirmRebind)), ct);

        public Task UnsubscribeAsync(string subscriptionId, CancellationToken ct = default)
            => SendAsync(() => new HttpRequestMessage(HttpMethod.Delete,
                "v1/subscriptions/" + subscriptionId), ct);

        public Task<InboxResponse> GetInboxAsync(
            string since = null, string cursor = null, string appId = null,
            string query = null, int previewLimit = 50, CancellationToken ct = default,
            string syncCursor = null)
        {
            // The limit is always the first parameter; each optional one is added only when
            // non-empty and is escaped. For example, previewLimit 20 and appId "a b" give
            // "v1/inbox?limit=20&app=a%20b".
            var parts = new List<string> { $"limit={previewLimit}" };
            if (!string.IsNullOrEmpty(syncCursor)) parts.Add("sync_cursor=" + Uri.EscapeDataString(syncCursor));
            if (!string.IsNullOrEmpty(since)) parts.Add("since=" + Uri.EscapeDataString(since));
            if (!string.IsNullOrEmpty(cursor)) parts.Add("cursor=" + Uri.EscapeDataString(cursor));
            if (!string.IsNullOrEmpty(appId)) parts.Add("app=" + Uri.EscapeDataString(appId));
            if (!string.IsNullOrEmpty(query)) parts.Add("q=" + Uri.EscapeDataString(query));
            var url = "v1/inbox?" + string.Join("&", parts);
            // The URL is built once outside the factory, so a retry after a 401 sends the same
            // query.
            return SendAsync<InboxResponse>(() => new HttpRequestMessage(HttpMethod.Get, url), ct);
        }

        public Task<UnreadCountsResponse> GetUnreadCountsAsync(CancellationToken ct = default)
            => SendAsync<UnreadCountsResponse>(
                () => new HttpRequestMessage(HttpMethod.Get, "v1/inbox/unread-counts"), ct);

        public Task MarkAppReadAsync(string applicationId, CancellationToken ct = default)
            => SendAsync(() => JsonRequest(HttpMethod.Post, "v1/inbox/read",
                new MarkAppReadRequest(applicationId)), ct);

        public Task MarkReadAsync(string messageId, CancellationToken ct = default)
            => SendAsync(() => new HttpRequestMessage(HttpMethod.Post,
                "v1/messages/" + messageId + "/read"), ct);

        public Task DeleteInboxItemAsync(string messageId, CancellationToken ct = default)
            => SendAsync(() => new HttpRequestMessage(HttpMethod.Delete,
                "v1/inbox/" + messageId), ct);

        public Task<ReplyResponse> ReplyChoiceAsync(
            string messageId, string choice, CancellationToken ct = default)
            => SendAsync<ReplyResponse>(
                () => JsonRequest(HttpMethod.Post, "v1/messages/" + messageId + "/reply",
                    new ReplyRequest(choice, null)), ct);

        public Task<ReplyResponse> ReplyBodyAsync(
            string messageId, string body, CancellationToken ct = default)
            => SendAsync<ReplyResponse>(
                () => JsonRequest(HttpMethod.Post, "v1/messages/" + messageId + "/reply",
                    new ReplyRequest(null, body)), ct);

        public async Task SubmitInquiryAsync(
            string email, string subject, string body, string source,
            CancellationToken ct = default)
        {
            // Goes straight to HttpClient with no Bearer token, no registration check and no 401
            // retry, so it works before the device has registered.
            var req = JsonRequest<InquiryRequest>(HttpMethod.Post, "v1/inquiries",
                new InquiryRequest(email, subject, body, source));
            using var res = await _http.SendAsync(req, ct).ConfigureAwait(false);
            await ThrowIfErrorAsync(res, ct).ConfigureAwait(false);
        }

        private static HttpRequestMessage JsonRequest<T>(HttpMethod method, string url, T body)
            => new(method, url) { Content = JsonContent.Create(body, null, Json) };

        /// <summary>
        /// request factory + 401 시 등록 재시도를 한 곳에서 처리한다.
        /// factory는 재시도마다 새 요청을 만들기 위해 delegate로 받는다.
        /// </summary>
        private async Task<T> SendAsync<T>(
            Func<HttpRequestMessage> factory, CancellationToken ct)
        {
            // The response is disposed only after the body has been read. A body that deserializes
            // to null, such as the JSON literal null, becomes a 500 ApiException.
            using var res = await SendCoreAsync(factory, ct).ConfigureAwait(false);
            return await res.Content.ReadFromJsonAsync<T>(Json, ct).ConfigureAwait(false)
                   ?? throw new ApiException(500, "internal", "empty response body");
        }

        private async Task SendAsync(Func<HttpRequestMessage> factory, CancellationToken ct)
        {
            // The response is disposed at once; error statuses have already been thrown inside
            // SendCoreAsync.
            using var res = await SendCoreAsync(factory, ct).ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> SendCoreAsync(
            Func<HttpRequestMessage> factory, CancellationToken ct)
        {
            // Registration happens before the factory runs, so the first request already carries a
            // token.
            await EnsureRegisteredAsync(ct).ConfigureAwait(false);
            // Requests come from the factory because an HttpRequestMessage cannot be sent twice;
            // the retry needs a new message.
            var req = factory();
            req.Headers.Authorization =
                new AuthenticationHeaderValue("Bearer", _tokens.DeviceToken);
            var res = await _http.SendAsync(req, ct).ConfigureAwait(false);
            if (res.StatusCode == HttpStatusCode.Unauthorized)
            {
                res.Dispose();
                // Passes the token that was actually sent, so ReregisterOnceAsync can tell whether
                // another caller has already replaced it.
                await ReregisterOnceAsync(req.Headers.Authorization.Parameter, ct).ConfigureAwait(false);
                var retry = factory();
                retry.Headers.Authorization =
                    new AuthenticationHeaderValue("Bearer", _tokens.DeviceToken);
                // There is only one retry; a second 401 falls through to ThrowIfErrorAsync as an
                // ApiException with status 401. On success the caller owns and disposes the
                // returned response.
                res = await _http.SendAsync(retry, ct).ConfigureAwait(false);
            }
            await ThrowIfErrorAsync(res, ct).ConfigureAwait(false);
            return res;
        }

        private static Task ThrowIfErrorAsync(HttpResponseMessage res, CancellationToken ct)
            => ApiErrors.ThrowIfErrorAsync(res, Json, ct);

        private async Task ReregisterOnceAsync(string? staleToken, CancellationToken ct)
        {
            await _reauthLock.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // A stored token that differs from the failed one means another call already
                // registered again; returning lets the retry use that newer token.
                if (_tokens.DeviceToken != staleToken) return;
                // Clearing the token first means that if registration throws, no token is left,
                // and the next EnsureRegisteredAsync tries to register again.
                _tokens.DeviceToken = null;
                await RegisterDeviceAsync(ct).ConfigureAwait(false);
            }
            finally
            {
                _reauthLock.Release();
            }
        }
    }

    internal static class ApiErrors
    {
        public static async Task ThrowIfErrorAsync(
            HttpResponseMessage res, JsonSerializerOptions json, CancellationToken ct)
        {
            // Successful responses are returned untouched, with their body still unread for the
            // caller.
            if (res.IsSuccessStatusCode) return;
            var status = (int)res.StatusCode;
            ApiErrorEnvelope envelope = null;
            try
            {
                // A body that is not JSON, or has a content type the reader does not support, is
                // swallowed and leaves envelope null. For example, a 503 with an HTML body yields
                // code "http_503" and the reason phrase as the message.
                envelope = await res.Content.ReadFromJsonAsync<ApiErrorEnvelope>(json, ct)
                    .ConfigureAwait(false);
            }
            catch (JsonException) { }
            catch (NotSupportedException) { }
            var error = envelope?.Error;
            // The optional fields from the error envelope are passed through as they are, and stay
            // null when there is no envelope.
            throw new ApiException(
                status,
                error?.Code ?? ("http_" + status),
                error?.Message ?? (res.ReasonPhrase ?? "request failed"),
                error?.Prompt, error?.Mode, error?.BoundAccount, error?.Feature);
        }
    }
}
