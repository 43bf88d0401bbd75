using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelsaLor.Core.Api;

// ----- Inbox -----

public sealed record UnreadCount(
    [property: JsonPropertyName("subscription_id")] string SubscriptionId,
    [property: JsonPropertyName("unread")] long Unread);

public sealed record UnreadCountsResponse([property: JsonPropertyName("counts")] IReadOnlyList<UnreadCount> Counts);
