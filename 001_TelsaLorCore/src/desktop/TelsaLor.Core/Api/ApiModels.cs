/*
 * Records here fix the JSON shape of API request and response bodies, with each property tied to a
 * snake_case key through JsonPropertyName. Error replies sit under an "error" key, which the
 * envelope unwraps into an error body. ApiException carries an HTTP status code plus the same
 * optional prompt, mode, feature and bound-account fields, so a caught error keeps those details.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

/// <summary>
/// CreatedAt is read with System.Text.Json's DateTimeOffset converter, so "created_at" must be an
/// ISO 8601 string or deserialization throws.
/// </summary>
public sealed record ReplyResponse(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("choice")] string Choice,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("created_at")] DateTimeOffset CreatedAt);

public sealed record MarkAppReadRequest(
    [property: JsonPropertyName("application_id")] string ApplicationId);

public sealed record ApiErrorBody(
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("message")] string Message,
    [property: JsonPropertyName("prompt")] string? Prompt,
    [property: JsonPropertyName("mode")] string? Mode,
    [property: JsonPropertyName("feature")] string? Feature,
    [property: JsonPropertyName("bound_account")] string? BoundAccount);

/// <summary>
/// The error body is nested one level down, under the top-level "error" key.
/// </summary>
public sealed record ApiErrorEnvelope(
    [property: JsonPropertyName("error")] ApiErrorBody Error);

public sealed class ApiException : Exception
{
    public int StatusCode { get; }
    public string? Code { get; }
    public string? Prompt { get; }
    public string? Mode { get; }
    public string? BoundAccount { get; }
    public string? Feature { get; }

    /// <summary>
    /// The message becomes Exception.Message, and the trailing extras default to null.
    /// </summary>
    public ApiException(int statusCode, string? code, string message,
                        string? prompt = null, string? mode = null,
                        string? boundAccount = null, string? feature = null)
        : base(message)
    {
        StatusCode = statusCode;
        Code = code;
        Prompt = prompt;
        Mode = mode;
        BoundAccount = boundAccount;
        Feature = feature;
    }
}

/// <summary>
/// Email is nullable, so an inquiry without an address still serializes, with "email" set to null.
/// </summary>
public sealed record InquiryRequest(
    [property: JsonPropertyName("email")] string? Email,
    [property: JsonPropertyName("subject")] string Subject,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("source")] string Source);
