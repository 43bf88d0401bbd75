/*
 * Identifies which screen of a channel's operator view is showing. It is a kind plus the message
 * and subscription ids that only the Response and Thread screens fill in.
 */
namespace TelsaLor.Core.Operator;

/// <summary>A screen inside one channel's operator view.</summary>
public readonly record struct ChannelScreen(
    ChannelScreenKind Kind,
    string? MessageId = null,
    string? SubscriptionId = null)
{
    public static ChannelScreen Dashboard => new(ChannelScreenKind.Dashboard);

    public static ChannelScreen Members => new(ChannelScreenKind.Members);

    public static ChannelScreen History => new(ChannelScreenKind.History);

    public static ChannelScreen Settings => new(ChannelScreenKind.Settings);

    public static ChannelScreen Response(string messageId) =>
        new(ChannelScreenKind.Response, messageId);

    /// <summary>
    /// A thread screen needs both the message and the subscription it belongs to.
    /// </summary>
    public static ChannelScreen Thread(string messageId, string subscriptionId) =>
        new(ChannelScreenKind.Thread, messageId, subscriptionId);
}
