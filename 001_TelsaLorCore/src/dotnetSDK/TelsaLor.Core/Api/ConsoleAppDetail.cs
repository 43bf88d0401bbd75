using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>
/// 콘솔 앱 상세 — 6.11 `GET /api/apps/{id}` 의 `application` 단일 객체.
/// 구독자 수와 오늘의 메시지·전달 수(`subscribers`, `today_*`)는 nullable 로 디코드한다.
/// </summary>
public sealed record ConsoleAppDetail(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("default_icon")] string DefaultIcon,
    [property: JsonPropertyName("description")] string Description,
    [property: JsonPropertyName("subscribe_code")] string SubscribeCode,
    [property: JsonPropertyName("api_key_masked")] string? ApiKeyMasked,
    [property: JsonPropertyName("welcome_message")] string WelcomeMessage,
    [property: JsonPropertyName("welcome_title")] string WelcomeTitle,
    [property: JsonPropertyName("external_id_mode")] string ExternalIdMode,
    [property: JsonPropertyName("external_id_prompt")] string ExternalIdPrompt,
    [property: JsonPropertyName("subscribers")] int? Subscribers,
    [property: JsonPropertyName("today_messages")] int? TodayMessages,
    [property: JsonPropertyName("today_deliveries")] int? TodayDeliveries);
