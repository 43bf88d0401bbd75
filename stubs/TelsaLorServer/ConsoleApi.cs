// TelsaLor API 서버의 로컬 대역 — 운영자 콘솔 API(v1/console/…): ConsoleClient가 부르는 것만.
// 세션은 briraria_session 쿠키. 로그인·가입 확인이 쿠키를 세우고, 나머지는 유효한 세션이 없으면 401이다.
using System.Text.Json.Nodes;
using TelsaLor.Core.Api;
using static TelsaLor.Server.Http;

namespace TelsaLor.Server;

internal static class ConsoleApi
{
    private const string Cookie = "briraria_session";

    public static void Map(RouteGroupBuilder g, ServerState s)
    {
        Account Acc(HttpContext c) => s.AccountFor(c.Request.Cookies[Cookie]);
        IResult Signed(HttpContext c, (ConsoleAccount Account, string Session) r)
        {
            c.Response.Cookies.Append(Cookie, r.Session, new CookieOptions { HttpOnly = true, Path = "/", SameSite = SameSiteMode.Lax });
            return Ok(r.Account);
        }
        IResult Done() => Results.NoContent();

        g.MapPost("login", Async(async c => Signed(c, s.Login(await Body<ConsoleLoginRequest>(c)))));
        g.MapPost("signup/start", Async(async c =>
            Ok(new ConsoleSignupCodeSent(s.SignupStart((await Body<ConsoleSignupStartRequest>(c)).Email)))));
        g.MapPost("signup/resend", Async(async c =>
            Ok(new ConsoleSignupCodeSent(s.SignupResend((await Body<ConsoleSignupStartRequest>(c)).Email)))));
        g.MapPost("signup/verify", Async(async c => Signed(c, s.SignupVerify(await Body<ConsoleSignupVerifyRequest>(c)))));
        g.MapPost("logout", (HttpContext c) =>
        {
            Acc(c);
            s.Logout(c.Request.Cookies[Cookie]);
            c.Response.Cookies.Delete(Cookie);
            return Done();
        });
        g.MapGet("me", (HttpContext c) => Ok(s.Me(Acc(c))));

        g.MapGet("applications", (HttpContext c) => Ok(new ConsoleAppListResponse(s.Applications(Acc(c)))));
        g.MapPost("applications", Async(async c =>
        {
            var acc = Acc(c);
            var req = await Body<ConsoleCreateAppRequest>(c);
            var (ch, app) = s.CreateChannel(acc.Id, req.Name, req.Description);
            return Ok(new ConsoleAppEnvelope(app, ch.ApiKey));
        }));
        g.MapGet("applications/{id}", (HttpContext c, string id) => Ok(new ConsoleAppDetailEnvelope(s.Application(Acc(c), id))));
        g.MapPatch("applications/{id}", async (HttpContext c, string id) =>
        {
            var acc = Acc(c);
            return Ok(new ConsoleAppDetailEnvelope(s.PatchApplication(acc, id, await Body<Dictionary<string, string?>>(c))));
        });
        g.MapGet("applications/{id}/api-key", (HttpContext c, string id) => Ok(new ConsoleApiKey(s.ApiKey(Acc(c), id))));
        g.MapGet("applications/{id}/usage", (HttpContext c, string id) => Ok(s.Usage(Acc(c), id)));
        g.MapGet("applications/{id}/outcomes", (HttpContext c, string id) => Ok(s.Outcomes(Acc(c), id)));

        g.MapGet("applications/{id}/subscribers", (HttpContext c, string id) =>
            Ok(s.Subscribers(Acc(c), id, Limit(c, 200), Query(c, "cursor"))));
        g.MapPatch("subscriptions/{id}", async (HttpContext c, string id) =>
        {
            var acc = Acc(c);
            var req = await Body<ConsolePatchSubscriptionRequest>(c);
            s.PatchSubscription(acc, id, req.DisplayName, req.Note);
            return Done();
        });
        g.MapDelete("subscriptions/{id}", (HttpContext c, string id) =>
        {
            s.RemoveSubscription(Acc(c), id);
            return Done();
        });
        g.MapGet("applications/{id}/external-release-requests", (HttpContext c, string id) => Ok(s.ReleaseRequests(Acc(c), id)));
        g.MapPost("external-release-requests/{id}/approve", (HttpContext c, string id) =>
        {
            s.ApproveRelease(Acc(c), id);
            return Done();
        });
        g.MapPost("external-release-requests/{id}/dismiss", (HttpContext c, string id) =>
        {
            s.DismissRelease(Acc(c), id);
            return Done();
        });

        g.MapPost("applications/{id}/messages", async (HttpContext c, string id) =>
        {
            var acc = Acc(c);
            return s.SendFromConsole(acc, id, await Body<JsonObject>(c)) switch
            {
                SendResult sent => Ok(sent),
                var scheduled => Ok((ScheduledResult)scheduled),
            };
        });
        g.MapPost("applications/{id}/images", async (HttpContext c, string id) =>
        {
            var acc = Acc(c);
            using var buffer = new MemoryStream();
            await c.Request.Body.CopyToAsync(buffer);
            var imageId = s.UploadImage(acc, id, buffer.ToArray(), c.Request.ContentType);
            return Ok(new UploadedImage($"{c.Request.Scheme}://{c.Request.Host}{c.Request.PathBase}/v1/images/{imageId}"));
        });
        g.MapGet("applications/{id}/scheduled", (HttpContext c, string id) => Ok(s.Scheduled(Acc(c), id)));
        g.MapDelete("scheduled/{id}", (HttpContext c, string id) =>
        {
            s.CancelScheduled(Acc(c), id);
            return Done();
        });

        g.MapGet("applications/{id}/history", (HttpContext c, string id) =>
            Ok(s.History(Acc(c), id, Limit(c, 20), Query(c, "cursor"))));
        g.MapGet("messages/{id}", (HttpContext c, string id) => Ok(s.MessageDetail(Acc(c), id)));
        g.MapGet("messages/{id}/response-stats", (HttpContext c, string id) => Ok(s.Stats(Acc(c), id)));
        g.MapGet("messages/{id}/recipients", (HttpContext c, string id) =>
            Ok(s.Recipients(Acc(c), id, Query(c, "response"), Limit(c, 200), Query(c, "cursor"))));
        g.MapGet("messages/{id}/recipients.csv", (HttpContext c, string id) =>
            Results.Bytes(s.RecipientsCsv(Acc(c), id), "text/csv; charset=utf-8", "recipients.csv"));
        g.MapGet("messages/{id}/threads", (HttpContext c, string id) => Ok(s.Threads(Acc(c), id)));
        g.MapGet("messages/{id}/thread", (HttpContext c, string id) => Ok(s.ThreadOf(Acc(c), id, Query(c, "subscription_id"))));
        g.MapPost("messages/{id}/thread/seen", async (HttpContext c, string id) =>
        {
            var acc = Acc(c);
            s.ThreadSeen(acc, id, (await Body<ThreadSeenRequest>(c)).SubscriptionId);
            return Done();
        });
        g.MapPost("messages/{id}/responses/ack", (HttpContext c, string id) =>
        {
            s.AckResponses(Acc(c), id);
            return Done();
        });
        g.MapGet("unseen-replies", (HttpContext c) => Ok(s.Unseen(Acc(c))));
    }
}
