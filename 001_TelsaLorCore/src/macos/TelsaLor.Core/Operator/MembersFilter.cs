using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>멤버 검색 — 대소문자 무시 부분일치, 공백 트림 후 매칭, 빈 검색어는 원본 전체.</summary>
public static class MembersFilter
{
    public static IReadOnlyList<ConsoleSubscriber> Apply(IReadOnlyList<ConsoleSubscriber> subs, string query)
    {
        var q = query.Trim();
        return q.Length == 0 ? subs : subs.Where(s => Matches(s, q)).ToList();
    }

    private static bool Matches(ConsoleSubscriber sub, string q) =>
        MyChannelLogic.DisplayName(sub).Contains(q, StringComparison.OrdinalIgnoreCase) ||
        (sub.ExternalId?.Contains(q, StringComparison.OrdinalIgnoreCase) ?? false);
}
