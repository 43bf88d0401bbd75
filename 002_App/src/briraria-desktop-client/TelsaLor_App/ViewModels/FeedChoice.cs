namespace TelsaLor.App.ViewModels;

// 질문 카드의 선택지 버튼 하나. IsSelected = 내가 고른 답, Blocked = 종료된 채널이라 누를 수 없음.
public sealed record FeedChoice(string Text, bool IsSelected, string MessageId, bool Blocked);
