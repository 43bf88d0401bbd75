using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.ViewModels;

public sealed class HistoryRowVm
{
    public required string MessageId { get; init; }
    public required string Primary { get; init; }
    // 부가 설명 — 비면 줄 자체를 두지 않는다.
    public required string Secondary { get; init; }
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
}
