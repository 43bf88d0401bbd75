/*
 * Static data for a developer guide: six fixed use-case cards and the four numbered integration
 * steps, each with display text. ById picks a card, falling back to the first one. The step
 * extensions give each step's number, title, hint and placement text. For Send, Placement takes
 * its text from the chosen card, so the same step reads differently per use case.
 */
namespace TelsaLor.Core.Developer;

/// <summary>유즈케이스 카드 하나. SampleTitle·Body는 스니펫의 샘플 값으로도 쓰입니다.</summary>
public sealed record DevUseCase(
    string Id, string Title, string Icon,
    string SampleTitle, string SampleBody,
    string Placement, string IdHint, bool IsAsk)
{
    public static IReadOnlyList<string> ApprovalChoices { get; } = ["승인", "반려"];

    /// <summary>
    /// Matches Id exactly, case-sensitively; an unknown or null id returns All[0] ("order") instead
    /// of null, e.g. ById("xyz") gives the order card.
    /// </summary>
    public static DevUseCase ById(string id) => All.FirstOrDefault(u => u.Id == id) ?? All[0];

    /// <summary>
    /// The first entry doubles as the ById fallback, so reordering changes that default; only
    /// "approval" sets IsAsk.
    /// </summary>
    public static IReadOnlyList<DevUseCase> All { get; } =
    [
        new("order", "주문·배송", "Box", "○○몰", "주문하신 운동화가 출발했습니다. 내일 도착 예정입니다.",
            "주문 상태가 «배송 중»으로 바뀌는 곳", "주문한 회원", false),
        new("booking", "예약 리마인더", "Clock", "○○치과", "내일 오후 3시 진료 예약이 있습니다.",
            "예약 하루 전에 도는 스케줄러", "예약한 회원", false),
        new("billing", "결제·청구", "Payment", "○○학원", "10월 수강료 150,000원이 결제되었습니다.",
            "결제 승인 응답을 받는 곳", "결제한 회원", false),
        new("approval", "승인 요청·답 받기", "CheckmarkCircle", "○○그룹웨어", "휴가 신청 1건을 승인하시겠습니까?",
            "결재 요청이 생기는 곳 + 응답을 기다리는 작업", "결재할 사람", true),
        new("school", "수업·학원 공지", "HatGraduation", "○○수학", "오늘 수업은 30분 늦게 시작합니다.",
            "반 공지를 올리는 관리 화면", "수강생", false),
        new("ops", "장애·작업 완료", "Server", "○○클라우드", "백업 작업이 끝났습니다.",
            "배치 작업이 끝나는 곳", "담당자", false),
    ];
}

/// <summary>알림이 흐르는 순서. 숫자가 곧 UI 표시 번호입니다.</summary>
public enum IntegrationStep
{
    /// <summary>① 고객과 연결</summary>
    Connect = 1,
    /// <summary>② 알림 보내기</summary>
    Send = 2,
    /// <summary>③ 읽음·응답 확인</summary>
    Status = 3,
    /// <summary>④ 연결 해제</summary>
    Disconnect = 4,
}

public static class IntegrationSteps
{
    /// <summary>
    /// Returns the backing value, which is also the displayed step number, e.g. Status gives 3.
    /// </summary>
    public static int Number(this IntegrationStep step) => (int)step;

    /// <summary>
    /// Null or undefined values fall back to Send: Parse(3) gives Status, while Parse(null) or
    /// Parse(7) gives Send.
    /// </summary>
    public static IntegrationStep Parse(int? raw) =>
        raw is { } n && Enum.IsDefined(typeof(IntegrationStep), n) ? (IntegrationStep)n : IntegrationStep.Send;

    /// <summary>
    /// Enum.GetValues sorts by value, so the list runs Connect through Disconnect (1–4).
    /// </summary>
    public static IReadOnlyList<IntegrationStep> All { get; } = Enum.GetValues<IntegrationStep>();

    /// <summary>
    /// The discard arm covers Disconnect and any undefined value cast to the enum; Hint and
    /// Placement do the same.
    /// </summary>
    public static string Title(this IntegrationStep step) => step switch
    {
        IntegrationStep.Connect => "고객 연결",
        IntegrationStep.Send => "알림 보내기",
        IntegrationStep.Status => "읽음·응답 확인",
        _ => "연결 해제",
    };

    public static string Hint(this IntegrationStep step) => step switch
    {
        IntegrationStep.Connect => "구독 링크 · QR · 6자리 코드",
        IntegrationStep.Send => "to: \"ext:회원ID\"",
        IntegrationStep.Status => "선택지로 물었다면 응답 롱폴링",
        _ => "탈퇴 · 알림 끄기 · 로그아웃",
    };

    /// <summary>각 단계가 내 서비스의 어디서 일어나는지. Send는 유즈케이스 카드의 배치 문구를 씁니다.</summary>
    public static string Placement(this IntegrationStep step, DevUseCase uc) => step switch
    {
        IntegrationStep.Connect => "회원가입·로그인 뒤 「알림 받기」 버튼을 누르는 곳 — 받은 url을 버튼이나 QR로 보여 줍니다. 고객은 TelsaLor 앱을 설치하고 누르면 연결됩니다.",
        IntegrationStep.Send => uc.Placement,
        IntegrationStep.Status => "선택지로 물었다면 응답을 기다리는 작업. 읽음·전달 수는 GET /v1/messages/{id}로 봅니다.",
        _ => "회원 탈퇴·「알림 끄기」. 로그아웃은 연결만 끊습니다(DELETE /v1/subscriptions/external?external_id=).",
    };
}
