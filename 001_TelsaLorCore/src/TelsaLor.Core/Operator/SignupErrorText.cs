using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>
/// 가입창의 서버 오류를 보여줄 문장으로 옮깁니다.
/// 알려진 코드는 사람의 언어로 다시 쓰고, 그 밖에는 서버 메시지를 그대로 씁니다.
/// </summary>
public static class SignupErrorText
{
    public const string NetworkError = "서버에 연결할 수 없습니다.";

    public static string For(ApiException ex) => For(ex.StatusCode, ex.Code, ex.Message);

    public static string For(int status, string code, string serverMessage) => (status, code) switch
    {
        (400, "weak_password") => "비밀번호는 8자 이상이어야 합니다.",
        (400, "invalid_email") => "올바른 이메일 주소를 입력해 주세요.",
        (400, "invalid_code") => "코드가 올바르지 않습니다.",
        (409, _) => "이미 가입된 이메일입니다.",
        (410, _) => "코드가 만료되었습니다. 다시 받아 주세요.",
        (404, _) => "가입 정보가 없습니다. 처음부터 다시 시도해 주세요.",
        (429, "resend_too_soon") => "잠시 후에 다시 요청해 주세요.",
        _ => serverMessage,
    };
}
