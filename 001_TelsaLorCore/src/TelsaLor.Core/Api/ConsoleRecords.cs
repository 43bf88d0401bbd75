using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>메시지 한 건의 전달 집계.</summary>
public sealed record DeliveryCounts(
    [property: JsonPropertyName("queued")] int Queued,
    [property: JsonPropertyName("sent")] int Sent,
    [property: JsonPropertyName("failed")] int Failed,
    [property: JsonPropertyName("read")] int Read);

public sealed record ConsoleLoginRequest(
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("password")] string Password);

/// <summary>로그인·가입 확인의 결과: 계정과 세션 쿠키 값. 직렬화하지 않는다.</summary>
public sealed record ConsoleLoginResult(ConsoleAccount Account, string SessionToken);

/// <summary>가입 코드 요청(시작·재전송 공용).</summary>
public sealed record ConsoleSignupStartRequest(
    [property: JsonPropertyName("email")] string Email);

public sealed record ConsoleSignupVerifyRequest(
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("password")] string Password,
    [property: JsonPropertyName("signup_source"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? SignupSource);

public sealed record ConsoleSignupCodeSent(
    [property: JsonPropertyName("expires_at")] DateTimeOffset ExpiresAt);

public sealed record ConsoleApiKey(
    [property: JsonPropertyName("api_key")] string ApiKey);

/// <summary>구독자 행의 운영자 표시 이름·메모 수정.</summary>
public sealed record ConsolePatchSubscriptionRequest(
    [property: JsonPropertyName("owner_display_name")] string? DisplayName,
    [property: JsonPropertyName("owner_note")] string? Note);

public sealed record UploadedImage(
    [property: JsonPropertyName("url")] string Url);

/// <summary>예약 발송 목록의 한 건. Status가 "failed"면 FailReason에 사유 코드.</summary>
public sealed record ScheduledMessage(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("scheduled_at")] DateTimeOffset ScheduledAt,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("fail_reason")] string? FailReason);

public sealed record ScheduledList(
    [property: JsonPropertyName("scheduled")] IReadOnlyList<ScheduledMessage> Scheduled);
