/*
 * Lists the kinds of queued sync operations; the declaration order sets each member's numeric
 * value.
 */
namespace TelsaLor.Core.Local;

public enum OutboxType
{
    MarkAppRead,
    DeleteMessage,
    DeleteMessages,
    DeleteApp,
    Unsubscribe
}
