using Microsoft.UI.Xaml;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// 로그인과 가입 다이얼로그를 오가는 계정 흐름.
/// WantsLogin이면 로그인 다이얼로그를, Failed면 가입 다이얼로그를 다시 열고,
/// 그 밖의 결과가 나오면 그 결과를 돌려준다.
/// </summary>
public static class AccountFlow
{
    public static async Task<AccountDialogOutcome> RunAsync(XamlRoot root,
        AccountDialogOutcome start,
        string? signupSource = null)
    {
        var outcome = start;
        while (outcome is AccountDialogOutcome.WantsSignup or AccountDialogOutcome.WantsLogin)
        {
            outcome = outcome == AccountDialogOutcome.WantsLogin
                ? await LoginDialog.ShowAsync(root)
                : await SignupDialog.ShowAsync(root, signupSource);
        }
        return outcome;
    }
}
