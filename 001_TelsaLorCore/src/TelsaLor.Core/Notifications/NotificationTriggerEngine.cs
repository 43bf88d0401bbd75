/*
 * Defines the two reminder kinds and the actions a toast can carry.
 */
namespace TelsaLor.Core.Notifications;

public enum ReminderKind { Todo, DDay }

public enum ToastAction { Open, Reply, ReplyText }
