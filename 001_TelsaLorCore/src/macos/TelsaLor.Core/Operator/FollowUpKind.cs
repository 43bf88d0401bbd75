namespace TelsaLor.Core.Operator;

/// Decides the follow-up shape after a successful post. User asks (wants a
/// reply, not closing, not locked) get yes/no choice chips; everything else
/// is a plain "sent" notice.
public static class FollowUpKind
{
    /// "ask" when the operator just posted something that wants a reply,
    /// else "notify" (the caller shows a plain sent notice).
    public static string Resolve(bool wantsReply, bool closing, bool locked)
        => AllowsChoices(wantsReply, closing, locked) ? "ask" : "notify";

    public static bool AllowsChoices(bool wantsReply, bool closing, bool locked)
        => wantsReply && !closing && !locked;
}
