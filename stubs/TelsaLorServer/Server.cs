// TelsaLor API 서버의 로컬 대역 — 개발과 테스트용. 여기서 앱을 만들어 Program과 테스트가 같이 쓴다.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Text.Unicode;
using TelsaLor.Core.Api;

namespace TelsaLor.Server;

public static class TelsaLorServer
{
    /// <summary>앱을 만든다. 주소는 인자의 <c>--urls</c>로만 정한다(코드에 주소가 없다).</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
        builder.Services.AddSingleton<ServerState>();
        var app = builder.Build();
        var state = app.Services.GetRequiredService<ServerState>();
        var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("TelsaLorServer");
        state.Log = line => log.LogInformation("{Line}", line);
        app.Use(async (ctx, next) =>
        {
            try { await next(ctx); }
            catch (ApiError e) when (!ctx.Response.HasStarted) { await Http.Error(e).ExecuteAsync(ctx); }
        });
        DeviceApi.Map(app, state);
        ConsoleApi.Map(app.MapGroup("v1/console"), state);
        ReleaseManifest.Map(app);
        app.MapFallback(() => Http.Error(new ApiError(404, "not_found", "없는 경로입니다.")));
        return app;
    }

    /// <summary>이 프로세스 안에서 띄운다(테스트). 포트 0이면 빈 포트를 받아 그 주소를 돌려준다.</summary>
    public static async Task<RunningServer> StartAsync(string url = "http://127.0.0.1:0")
    {
        var app = Build(["--urls", url]);
        await app.StartAsync();
        return new RunningServer(app, app.Services.GetRequiredService<ServerState>(), app.Urls.First());
    }
}

/// <summary>띄운 서버: 상태 객체와 기준 주소(TELSALOR_API에 넣을 값).</summary>
public sealed record RunningServer(WebApplication App, ServerState State, string BaseUrl) : IAsyncDisposable
{
    public async ValueTask DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
    }
}

/// <summary>JSON 읽기·쓰기. Core 클라이언트와 같은 직렬화 설정(같은 레코드, 같은 이름)을 쓴다.</summary>
internal static class Http
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
        TypeInfoResolver = JsonTypeInfoResolver.Combine(BrirariaJsonContext.Default, new DefaultJsonTypeInfoResolver()),
    };

    public static IResult Ok<T>(T value) => Results.Json(value, Json);

    /// <summary>HttpContext 하나만 받는 비동기 처리기. 그대로 넘기면 RequestDelegate로 묶여 결과가 버려진다.</summary>
    public static Func<HttpContext, Task<IResult>> Async(Func<HttpContext, Task<IResult>> handler) => handler;

    public static IResult Error(ApiError e) => Results.Json(
        new ApiErrorEnvelope(new ApiErrorBody(e.Code, e.Message, e.Prompt, e.Mode, e.Feature, e.BoundAccount)), Json,
        statusCode: e.Status);

    public static async Task<T> Body<T>(HttpContext c) where T : class
    {
        try
        {
            return await c.Request.ReadFromJsonAsync<T>(Json) ?? throw new JsonException();
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException)
        {
            throw new ApiError(400, "invalid_json", "요청 본문을 읽을 수 없습니다.");
        }
    }

    public static string? Query(HttpContext c, string key) => c.Request.Query[key].ToString() is { Length: > 0 } v ? v : null;

    public static int Limit(HttpContext c, int fallback) => int.TryParse(Query(c, "limit"), out var n) ? n : fallback;
}
