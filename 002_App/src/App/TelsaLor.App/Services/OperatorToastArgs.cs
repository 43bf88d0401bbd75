/*
 * Carries an app id and message id through toast activation: ToArguments writes three key/value
 * pairs, one of them a fixed action marker, and TryParse reads the same keys back.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelsaLor.App.Services;

public sealed record OperatorToastArgs(string AppId, string MessageId)
{
    const string ActionKey = "action";
    const string ActionValue = "oprep";
    const string AppKey = "app";
    const string MessageKey = "mid";

    public IDictionary<string, string> ToArguments() => new Dictionary<string, string>
    {
        [ActionKey] = ActionValue,
        [AppKey] = AppId,
        [MessageKey] = MessageId,
    };

    /// <summary>
    /// Fails with parsed left null unless the marker matches and both ids are non-empty, so
    /// {action=oprep, app=a1, mid=""} returns false.
    /// </summary>
    public static bool TryParse(IDictionary<string, string> args, [NotNullWhen(true)] out OperatorToastArgs? parsed)
    {
        parsed = null;
        if (!args.TryGetValue(ActionKey, out var a) || a != ActionValue) return false;
        if (!args.TryGetValue(AppKey, out var app) || string.IsNullOrEmpty(app)) return false;
        if (!args.TryGetValue(MessageKey, out var mid) || string.IsNullOrEmpty(mid)) return false;
        parsed = new OperatorToastArgs(app, mid);
        return true;
    }
}
