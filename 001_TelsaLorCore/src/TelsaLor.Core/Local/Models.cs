namespace TelsaLor.Core.Local;

/// <summary>
/// One received message, as stored on this device. This is the human-readable copy:
/// it stays in local storage even after the server has deleted (PURGE'd) its own copy.
/// The wire shape arrives as <c>Contracts.PushMessage</c>; <see
/// cref="MessageMapper.FromWire"/> converts.
/// </summary>
public sealed record LocalMessage
{
    /// <summary>Message identifier (the inner one).</summary>
    public required string MessageId { get; init; }

    /// <summary>Sending app identifier.</summary>
    public required string AppId { get; init; }

    /// <summary>Sending app's display name. Callers never invent a fallback when this
    /// is empty; the UI resolves that itself.</summary>
    public required string AppName { get; init; }

    /// <summary>Sending app's icon, as an opaque reference; null when none.</summary>
    public string? AppIcon { get; init; }

    /// <summary>Wire kind; see <see cref="Contracts.MessageKind"/> for the registry.</summary>
    public required string Kind { get; init; }

    /// <summary>Title; null when the app didn't provide one.</summary>
    public string? Title { get; init; }

    /// <summary>Body text.</summary>
    public required string Body { get; init; }

    /// <summary>Web link to open; null when none.</summary>
    public string? Url { get; init; }

    /// <summary>Image reference; null when none. The local copy is the image cache;
    /// nothing else in the system downloads images.</summary>
    public string? Image { get; init; }

    /// <summary>Icon override for this message; null to use the app icon.</summary>
    public string? Icon { get; init; }

    /// <summary>Wire priority name (already normalized by the relay).</summary>
    public required string Priority { get; init; }

    /// <summary>Reply choice labels; kinds that carry none get the registry default
    /// ("最小限の応答で十分") when the view reconstructs cards.</summary>
    public IReadOnlyList<string>? Choices { get; init; }

    /// <summary>The relay's <c>reply_state</c>, when carried.</summary>
    public string? ReplyState { get; init; }

    /// <summary>When the server stops accepting replies; null for kinds without a contract.</summary>
    public DateTimeOffset? ExpiresAt { get; init; }

    /// <summary>Received-at time.</summary>
    public required DateTimeOffset CreatedAt { get; init; }

    /// <summary>When this device marked the message read; null if unread.</summary>
    public DateTimeOffset? ReadAt { get; init; }

    /// <summary>Soft-deleted on this device; excluded from every list query unless the
    /// caller asks for it.</summary>
    public bool LocallyDeleted { get; init; }

    /// <summary>Whether the popup notification was (attempted to be) shown.</summary>
    public bool Notified { get; init; }

    /// <summary>The reply this device sent for this message, as resent with the next
    /// request's <c>last_reply</c> carrier so the recipient sees the last reply without
    /// a dedicated GET. Empty/null when none.</summary>
    public string? MyReply { get; init; }

    /// <summary>Conversation-thread id for a message the recipient replies to; echoed
    /// back by the server.</summary>
    public string? ThreadId { get; init; }

    /// <summary>When the sender saw this device's last reply; drives the 送信済み/閲覧済み
    /// line. Null until the sender's app reports <c>reply_seen_at</c>.</summary>
    public DateTimeOffset? ReplySeenAt { get; init; }

    /// <summary>When the locally cached image copy should be evicted (sender rule: 24 h
    /// after receipt); null when no image is cached.</summary>
    public DateTimeOffset? ImageExpiresAt { get; init; }
}

/// <summary>
/// A subscription on this device: a join of the server's ACTIVE record with what the
/// local subscribe code resolved to. The local row is keyed by subscribe code so the
/// list is available before any server link exists; <see cref="ExternalBound"/>
/// distinguishes rows awaiting a link (PendingApproval is exactly
/// <c>!ExternalBound &amp;&amp; EndedReason == null</c>).
/// </summary>
public sealed record LocalSubscription
{
    /// <summary>Subscription identifier.</summary>
    public required string SubscriptionId { get; init; }

    /// <summary>Sending app identifier.</summary>
    public required string AppId { get; init; }

    /// <summary>Sending app's display name; callers never invent a fallback when empty.</summary>
    public required string AppName { get; init; }

    /// <summary>Sending app's icon, as an opaque reference; null when none.</summary>
    public string? AppIcon { get; init; }

    /// <summary>Sending app's description; null when none.</summary>
    public string? AppDescription { get; init; }

    /// <summary>The subscribe code this row was added with (uppercased).</summary>
    public required string SubscribeCode { get; init; }

    /// <summary>Whether a server link is bound yet (disclaimer accepted). False on the
    /// pending-approval row until the link lands.</summary>
    public bool ExternalBound { get; init; }

    /// <summary>The bound external id (the account the app knows you by); null until bound.</summary>
    public string? ExternalId { get; init; }

    /// <summary>How the identity reached the app ("app" | "share"); null until bound.</summary>
    public string? ExternalIdMode { get; init; }

    /// <summary>When the server recorded the subscription (or the local add time, for a
    /// pending row).</summary>
    public required DateTimeOffset CreatedAt { get; init; }

    /// <summary>Why the subscription ended on the server ("endpoint" | "registration");
    /// null while ACTIVE, and null for a pending row.</summary>
    public string? EndedReason { get; init; }

    /// <summary>When the subscription ended on the server; null while ACTIVE.</summary>
    public DateTimeOffset? EndedAt { get; init; }

    /// <summary>Soft-deleted on this device; a removed subscription that resurfaces from
    /// the server is resurrected by the next sync.</summary>
    public bool LocallyRemoved { get; init; }
}

/// <summary>
/// A durable, typed device→server write waiting for the next opportunistic drain. Each
/// record carries its own idempotency key in the payload (subscription: the code;
/// receipts: <c>"{app_id}:{kind}"</c>), so a repeat from a previous session collapses.
/// </summary>
public sealed record OutboxOp
{
    /// <summary>Queue-row identifier.</summary>
    public required string Id { get; init; }

    /// <summary>Operation type.</summary>
    public required OutboxType Type { get; init; }

    /// <summary>Operation-specific fields: subscribe → <c>code</c> (uppercased) and
    /// optionally <c>external_id</c>; disconnect → <c>subscription_id</c>; receipts →
    /// <c>app_id</c> and <c>kind</c>.</summary>
    public required IReadOnlyDictionary<string, string> Payload { get; init; }

    /// <summary>When the op was enqueued.</summary>
    public required DateTimeOffset CreatedAt { get; init; }

    /// <summary>How many drains have been tried (pure telemetry; no drop rule).</summary>
    public int Attempts { get; init; }

    /// <summary>Why the most recent attempt failed; cleared on success.</summary>
    public string? LastError { get; init; }
}
