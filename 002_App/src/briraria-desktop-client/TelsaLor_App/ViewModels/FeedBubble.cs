namespace TelsaLor.App.ViewModels;

// 스레드 카드의 말풍선 한 줄. 좌측 = 수신, 우측 = 내가 고른 답.
public sealed record FeedBubble(string Text, bool IsMine);
