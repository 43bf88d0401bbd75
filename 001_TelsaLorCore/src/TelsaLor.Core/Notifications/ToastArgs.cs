/*
 * Round-trips toast click arguments through a string dictionary. ToArguments writes the action,
 * message id, app id and an optional choice, and TryParse restores them, rejecting any set that is
 * incomplete or has an unknown action.
 */
using System.Diagnostics.CodeAnalysis;
using TelsaLor.Core.Local;

namespace TelsaLor.Core.Notifications;

/// <summary>토스트에 실어 보낼 클릭 인수. action이 open이면 choice는 무시됩니다.
/// ReplyText는 답변 칸 전용 클릭을 뜻합니다.</summary>
public sealed record ToastArgs(ToastAction Action, string MessageId, string AppId, string? Choice)
{
    const string ActionKey = "action", MessageKey = "mid", AppKey = "app", ChoiceKey = "choice";

    public IDictionary<string, string> ToArguments()
    {
        // Any action other than Reply or ReplyText, meaning Open, is written as "open".
        var args = new Dictionary<string, string>
        {
            [ActionKey] = Action switch { ToastAction.Reply => "reply", ToastAction.ReplyText => "replytext", _ => "open" },
            [MessageKey] = MessageId,
            [AppKey] = AppId,
        };
        // The choice key is left out when Choice is null, so TryParse finds no choice.
        if (Choice is not null) args[ChoiceKey] = Choice;
        return args;
    }

    /// <summary>action이 open·reply·replytext 중 하나이고 mid·app이 있어야 성공합니다.
    /// reply는 choice가 있어야 합니다.</summary>
    public static bool TryParse(IDictionary<string, string> args, [NotNullWhen(true)] out ToastArgs? parsed)
    {
        parsed = null;
        if (!args.TryGetValue(ActionKey, out var action)
            || !args.TryGetValue(MessageKey, out var mid) || string.IsNullOrEmpty(mid)
            || !args.TryGetValue(AppKey, out var app) || string.IsNullOrEmpty(app))
            return false;
        // The choice is optional at this point; only the reply case requires it.
        args.TryGetValue(ChoiceKey, out var choice);
        switch (action)
        {
            case "open":
                parsed = new ToastArgs(ToastAction.Open, mid, app, null);
                return true;
            // A reply without a choice falls to default and fails, e.g. {action=reply, mid=m1,
            // app=a1} returns false.
            case "reply" when !string.IsNullOrEmpty(choice):
                parsed = new ToastArgs(ToastAction.Reply, mid, app, choice);
                return true;
            case "replytext":
                // Open and replytext drop any choice that came along.
                parsed = new ToastArgs(ToastAction.ReplyText, mid, app, null);
                return true;
            default:
                return false;
        }
    }
}
