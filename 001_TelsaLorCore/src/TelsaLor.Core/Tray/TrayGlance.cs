using System.Collections.Generic;
using System.Linq;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Tray;

/// <summary>One recent message, already resolved to the avatar a human expects.</summary>
public sealed record TrayGlanceItem(
    string MessageId,
    string AppId,
    string AppName,
    string Title,
    string Initial,
    string AvatarColor);

/// <summary>
/// The shallow layer of the flyout: the first unread messages of the given feed.
///
/// It reads the same offline feed the big window does, so it works with no
/// connection and costs nothing extra to keep current. Messages without a title
/// show their body instead.
/// </summary>
public static class TrayGlance
{
    /// <summary>Five, because the flyout is a glance and a long scroll inside it is a defeat.</summary>
    public const int MaxItems = 5;

    public static IReadOnlyList<TrayGlanceItem> Unread(
        IEnumerable<LocalMessage> feed,
        int limit = MaxItems) =>
        feed.Where(m => m.ReadAt is null)
            .Take(limit)
            .Select(m => new TrayGlanceItem(
                m.MessageId,
                m.AppId,
                m.AppName,
                string.IsNullOrEmpty(m.Title) ? m.Body : m.Title,
                Avatar.InitialOf(m.AppName),
                Avatar.ColorFor(m.AppId)))
            .ToList();
}
