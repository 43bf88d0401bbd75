// TelsaLor API 서버의 로컬 대역 — 기기(구독자) API: ApiClient와 채널 아이콘 받기가 부르는 것만.
using TelsaLor.Core.Api;
using static TelsaLor.Server.Http;

namespace TelsaLor.Server;

internal static class DeviceApi
{
    public static void Map(WebApplication app, ServerState s)
    {
        Device Dev(HttpContext c) => s.DeviceFor(c.Request.Headers.Authorization.ToString());

        app.MapPost("v1/devices", Async(async c => Ok(s.RegisterDevice(await Body<RegisterDeviceRequest>(c)))));

        app.MapGet("v1/subscriptions", (HttpContext c) => Ok(s.Subscriptions(Dev(c), Query(c, "include_ended") == "1")));
        app.MapPost("v1/subscriptions", Async(async c =>
        {
            var dev = Dev(c);
            return Ok(s.Subscribe(dev, await Body<SubscribeRequest>(c)));
        }));
        app.MapDelete("v1/subscriptions/{id}", (HttpContext c, string id) =>
        {
            s.Unsubscribe(Dev(c), id);
            return Results.NoContent();
        });

        app.MapGet("v1/inbox", (HttpContext c) => Ok(s.Inbox(Dev(c), Limit(c, 50), Query(c, "cursor"),
            Query(c, "sync_cursor"), Query(c, "app"))));
        app.MapPost("v1/inbox/read", Async(async c =>
        {
            var dev = Dev(c);
            s.MarkAppRead(dev, (await Body<MarkAppReadRequest>(c)).ApplicationId);
            return Results.NoContent();
        }));
        app.MapDelete("v1/inbox/{id}", (HttpContext c, string id) =>
        {
            s.DeleteInboxItem(Dev(c), id);
            return Results.NoContent();
        });

        app.MapPost("v1/messages/{id}/reply", async (HttpContext c, string id) =>
        {
            var dev = Dev(c);
            return Ok(s.Reply(dev, id, await Body<ReplyRequest>(c)));
        });

        // 인증 없음: 기기 등록 전에도 문의할 수 있다.
        app.MapPost("v1/inquiries", Async(async c =>
        {
            s.Inquiry(await Body<InquiryRequest>(c));
            return Results.NoContent();
        }));

        // 인증 없음: 앱이 채널 아이콘을 따로 받아 캐시한다(AvatarImages).
        app.MapGet("v1/applications/{id}/icon", (string id) =>
        {
            var (bytes, type) = s.Icon(id);
            return Results.Bytes(bytes, type);
        });

        // 콘솔에서 올린 이미지 — 메시지의 image 주소가 여기를 가리킨다.
        app.MapGet("v1/images/{id}", (string id) => Results.Bytes(s.Image(id), "image/jpeg"));
    }
}
