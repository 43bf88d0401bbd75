namespace TelsaLor.Core.Operator;

/// <summary>
/// 가입창 입력 폼이 단계를 진행해도 되는지 판단하는 규칙.
/// 입력값을 받아 가능 여부를 돌려주는 순수 함수로 두었습니다.
/// </summary>
public static class SignupRules
{
    public const int ResendCooldownSeconds = 60;

    public static bool EmailLooksValid(string email)
    {
        var at = email.IndexOf('@');
        return at > 0 && email[(at + 1)..].Contains('.') && !email.Contains(' ');
    }

    public static bool PasswordsMatch(string password, string confirm) =>
        password.Length >= 8 && password == confirm;

    public static string DigitsOnly6(string input) =>
        new(input.Where(char.IsAsciiDigit).Take(6).ToArray());

    public static bool CanSendCode(string email, int cooldown, bool busy) =>
        EmailLooksValid(email) && cooldown == 0 && !busy;

    public static bool CanFinish(bool sent, string code, string password, string confirm, bool busy) =>
        sent && code.Length == 6 && PasswordsMatch(password, confirm) && !busy;

    /// <summary>확인 칸이 비어 있으면 아무것도 보이지 않습니다 — 입력하기도 전에
    /// "불일치"부터 보이면 검사를 받는 기분이 듭니다.</summary>
    public static string? PasswordHint(string password, string confirm) =>
        confirm.Length == 0 || PasswordsMatch(password, confirm) ? null
        : password.Length >= 8 ? "비밀번호가 일치하지 않습니다."
        : "비밀번호는 8자 이상이어야 합니다.";
}
