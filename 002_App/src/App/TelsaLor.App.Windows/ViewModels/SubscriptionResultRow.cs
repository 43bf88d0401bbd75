/*
 * Wraps one subscription import result as an observable row for the screen. From copies the row's
 * outcome into Status through StatusFor and sets CanConfirm through
 * SubscriptionImportOutcomes.OffersConfirmRetry. Name reads straight through to Source, which is
 * fixed at init.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TelsaLor.Core.Backup;

namespace TelsaLor.App.ViewModels;

/// <summary>가져오기로 다시 만들 구독 한 건. 화면은 이름과 상태·버튼만 보여 주고,
/// 나머지 값은 이 줄을 단 SubscriptionImportRow에 그대로 남는다.</summary>
public partial class SubscriptionResultRow : ObservableObject
{
    public required SubscriptionImportRow Source { get; init; }
    public string Name => Source.Name;

    /// <summary>
    /// Empty until From or a caller assigns it.
    /// </summary>
    [ObservableProperty] public partial string Status { get; set; } = "";
    [ObservableProperty] public partial bool CanConfirm { get; set; }

    /// <summary>가져오기 결과 한 건으로 줄을 만든다.</summary>
    public static SubscriptionResultRow From(SubscriptionImportRow row) => new()
    {
        Source = row,
        Status = StatusFor(row.Outcome),
        CanConfirm = SubscriptionImportOutcomes.OffersConfirmRetry(row.Outcome),
    };

    /// <summary>
    /// Any outcome without its own case falls to the discard arm and is shown as a network failure.
    /// </summary>
    public static string StatusFor(SubscriptionImportOutcome outcome) => outcome switch
    {
        SubscriptionImportOutcome.Subscribed => "구독됨",
        SubscriptionImportOutcome.AlreadySubscribed => "이미 구독 중",
        SubscriptionImportOutcome.DuplicateId => "다른 기기에 등록된 아이디입니다 — 「구독 채널 ＋」에서 다른 아이디로 시도하세요",
        SubscriptionImportOutcome.DuplicateConfirmable => "아이디가 다른 기기에도 있습니다",
        SubscriptionImportOutcome.IdRequired => "아이디가 필요합니다 — 「구독 채널 ＋」에서 코드로 구독하세요",
        SubscriptionImportOutcome.CodeGone => "코드가 만료됐습니다",
        SubscriptionImportOutcome.DuplicateInFile => "파일에 두 번 실려 한 번만 처리",
        _ => "실패 — 네트워크를 확인해 주세요",
    };
}
