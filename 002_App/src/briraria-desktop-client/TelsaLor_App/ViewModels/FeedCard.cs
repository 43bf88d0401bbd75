using TelsaLor.Core.Local;

namespace TelsaLor.App.ViewModels;

// 채널 피드 한 장. 질문 장은 Choice 버튼과 소진 링크를, 정보 장은 말풍선 본문을 그린다.
public sealed record FeedCard(
    string MessageId,
    bool IsAsk,
    CardKind Kind,
    string CardTitle,
    string Body,
    string TimeLabel,
    IReadOnlyList<FeedChoice> Choices,
    IReadOnlyList<FeedBubble> Bubbles,
    string ImageUrl,
    bool HasImage,
    string ImageCaption,
    bool CanReply,
    string ReplyTargetId,
    bool CanReplyFreeText,
    string ReplyNotice,
    string ReplyCaption);
