/*
 * Turns a SendDraft into the JSON text of a console-API send request, and can add a schedule time
 * given apart from the draft. Build writes fields in a fixed order and leaves out any optional
 * field whose value is null. Timestamps are converted through Rfc3339.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TelsaLor.Core.Api;

/// Console-API send body. Optional fields are omitted when unset.
public sealed record SendDraft(SendTarget Target, string Kind, string? Title, string Body,
    IReadOnlyList<string>? Choices, DateTimeOffset? ExpiresAt, string? Image, string? ParentMessageId = null);

public static class ConsoleSendBody
{
    public static string Build(SendDraft draft, DateTimeOffset? scheduledAt = null)
    {
        // When SubscriptionIds is null, "to" is the string "broadcast". Otherwise it is an array
        // of "sub:"-prefixed ids, so an empty list gives an empty array rather than a broadcast.
        var body = new JsonObject
        {
            ["to"] = draft.Target.SubscriptionIds is null
                ? JsonValue.Create("broadcast")
                : new JsonArray(draft.Target.SubscriptionIds.Select(id => JsonValue.Create("sub:" + id)!).ToArray()),
            ["kind"] = draft.Kind,
        };
        if (draft.Title is not null) body["title"] = draft.Title;
        body["body"] = draft.Body;
        if (draft.Choices is not null)
            body["choices"] = new JsonArray(draft.Choices.Select(c => JsonValue.Create(c)!).ToArray());
        // Dates keep their own UTC offset, because the "o" format writes the offset as it is and
        // does not convert to UTC.
        if (draft.ExpiresAt is { } exp) body["expires_at"] = Rfc3339(exp);
        if (scheduledAt is { } sch) body["scheduled_at"] = Rfc3339(sch);
        if (draft.Image is not null) body["image"] = draft.Image;
        if (draft.ParentMessageId is not null) body["parent_message_id"] = draft.ParentMessageId;
        return body.ToJsonString();
    }

    /// <summary>
    /// The invariant culture keeps the round-trip format the same whatever the machine's locale is.
    /// </summary>
    static string Rfc3339(DateTimeOffset t) => t.ToString("o", CultureInfo.InvariantCulture);
}
