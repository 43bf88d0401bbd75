/*
 * Builds a read-only row for one sent message in the history list. From derives the badge text and
 * its good flag from the send status, the kind and the delivery counts. It asks AttachmentImages
 * to ensure the image before reading the cached thumbnail and the failure state. The Has*
 * properties give bindings simple visibility flags.
 */
using Microsoft.UI.Xaml.Media;
using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;

namespace TelsaLor.App.ViewModels;

public sealed class HistoryRowVm
{
    public required string MessageId { get; init; }
    public required string Primary { get; init; }
    // 부가 설명 — 비면 줄 자체를 두지 않는다.
    public required string Secondary { get; init; }
    /// <summary>
    /// An empty Secondary hides the second line.
    /// </summary>
    public bool HasSecondary => Secondary.Length > 0;
    public required string BadgeText { get; init; }
    public required bool BadgeGood { get; init; }
    public required string Meta { get; init; }
    // 이미지 섬네일 — 없으면 숨김.
    public ImageSource? Thumb { get; init; }
    public bool HasThumb => Thumb is not null;
    public bool ThumbFailed { get; init; }
    // 미확인 변경 수 신호 — 0이면 숨김.
    public int Unseen { get; init; }
    public bool HasUnseen => Unseen > 0;
    public string UnseenText => Unseen.ToString();

    /// <summary>보낸 메시지 한 건의 행. 배지는 질문이면 응답 수, 공지면 읽음 수를 대상자 수와 함께 보인다.</summary>
    public static HistoryRowVm From(ConsoleHistoryItem item, DateTimeOffset now, int unseen)
    {
        // Total comes from the delivery counts and is the denominator for both badge forms.
        var total = MyChannelLogic.Total(item.Deliveries);
        var failed = item.Status == "failed";
        // A failed status overrides kind. For example, an ask with 3 replies out of 5 recipients
        // reads "응답 3/5", while a notice shows its read count instead.
        var badge = failed ? "전송 실패"
            : item.Kind == "ask" ? $"응답 {item.ReplyCount}/{total}"
            : $"읽음 {item.Deliveries.Read}/{total}";
        // Ensure runs before TryGet and FailureOf, which read whatever image state exists at that
        // moment.
        if (item.Image is not null) AttachmentImages.Ensure(item.MessageId, item.Image);
        return new HistoryRowVm
        {
            MessageId = item.MessageId,
            Primary = HistoryRowText.Primary(item.Title, item.BodyPreview),
            Secondary = HistoryRowText.Secondary(item.Title, item.BodyPreview) ?? "",
            BadgeText = badge,
            BadgeGood = !failed && item.Deliveries.Failed == 0,
            Meta = RelativeTime.Format(item.CreatedAt, now),
            Thumb = item.Image is null ? null : AttachmentImages.TryGet(item.MessageId),
            ThumbFailed = item.Image is not null && AttachmentImages.FailureOf(item.MessageId) is not null,
            Unseen = unseen,
        };
    }
}
