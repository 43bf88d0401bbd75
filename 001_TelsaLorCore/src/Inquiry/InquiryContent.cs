using System.Text;

namespace TelsaLor.Core.Inquiry;

/// <summary>문의를 보낼 때 본문 끝에 자동으로 붙는 기기 정보.</summary>
public sealed record InquiryAppInfo(string Platform, string AppVersion, string Build, string OsVersion)
{
    /// <summary>본문 끝에 붙는 한 줄. 예: 'TelsaLor 1.2.0 (1) · Windows 11 (빌드 26100)'</summary>
    public string Line => $"TelsaLor {AppVersion} ({Build}) · {Platform} {OsVersion}";
}

/// <summary>
/// 문의 양식의 형식·값 규칙. 타입 순수 — UI·네트워크 없음.
/// 보내는 주소·제목·내용만 다룬다.
/// </summary>
public static class InquiryForm
{
    /// <summary>제목 최대 바이트(한글 2~3바이트 환산) — 서버와 같은 기준.</summary>
    private const int SubjectMaxBytes = 200;

    /// <summary>본문 최대 바이트(자동 첨부 줄 포함).</summary>
    private const int BodyMaxBytes = 5_000;

    /// <summary>접수 완료 문구.</summary>
    public const string DoneMessage = "문의가 접수되었습니다. 감사합니다!";

    /// <summary>전송된 본문에 실제로 붙는 모습.</summary>
    public static string ComposedBody(string body, InquiryAppInfo info) =>
        body.Trim() + "\n\n—\n" + info.Line;

    /// <summary>보내기 버튼 활성 조건 — 서버와 같은 기준(한쪽이 어긋나면 요청이 거절된다).</summary>
    public static bool CanSubmit(string email, string subject, string body, InquiryAppInfo info)
    {
        var e = email.Trim();
        var s = subject.Trim();
        var b = body.Trim();
        if (!e.Contains('@') || Encoding.UTF8.GetByteCount(e) > 254) return false;
        if (s.Length == 0 || Encoding.UTF8.GetByteCount(s) > SubjectMaxBytes) return false;
        if (b.Length == 0 || Encoding.UTF8.GetByteCount(ComposedBody(b, info)) > BodyMaxBytes) return false;
        return true;
    }

    /// <summary>보내는 주소 기본값. 로그인됐으면 그 주소, 아니면 기기 계정 ID.</summary>
    public static string DefaultEmail(string? loginEmail, string? myId)
    {
        if (!string.IsNullOrEmpty(loginEmail)) return loginEmail;
        var candidate = myId?.Trim();
        return candidate is not null && candidate.Contains('@') ? candidate : "";
    }

    /// <summary>API 오류 코드 → 화면에 보여줄 문구. 클라가 먼저 막는 항목도 받도록 전부 둔다.</summary>
    public static string ErrorMessage(string? code) => code switch
    {
        "invalid_email" => "이메일 주소를 확인해 주세요.",
        "invalid_subject" => "제목을 입력해 주세요.",
        "invalid_body" => "내용을 입력해 주세요.",
        "rate_limited" => "잠시 후 다시 시도해 주세요.",
        "network" => "네트워크 오류입니다. 잠시 후 다시 시도해 주세요.",
        _ => "전송에 실패했습니다. 잠시 후 다시 시도해 주세요.",
    };

    /// <summary>Windows 주버전·빌드 → 화면 표기. 주버전 10에서 빌드 22000 이상은 11, 그 밖은 주버전 값 그대로.</summary>
    public static string WindowsOsVersion(int major, int build)
        => $"{(major == 10 && build >= 22000 ? "11" : $"{major}")} (빌드 {build})";
}
