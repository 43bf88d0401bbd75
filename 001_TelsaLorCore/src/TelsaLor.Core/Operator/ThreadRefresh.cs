using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>오른쪽 대화 흐름을 새로 불러온 결과로 통째 바꿀지.
///
/// 바꾸면 펼쳐 읽고 있던 자리(접기·스크롤)가 날아가므로, 내용이 같으면 건드리지 않습니다.
/// 빈 응답으로는 바꾸지 않습니다.</summary>
public static class ThreadRefresh
{
    public static bool ShouldReplace(IReadOnlyList<ConsoleThreadTurn> current,
                                     IReadOnlyList<ConsoleThreadTurn> incoming)
    {
        if (incoming.Count == 0) return false;
        return !ListEquality.Equal(current, incoming);
    }
}
