using TelsaLor.App.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// "로그인" — email + password. Stays open until the credentials work.
/// </summary>
public sealed partial class LoginDialog : ContentDialog
{
    /// <summary>How the dialog ended: signed in, or the operator chose "회원가입" instead.</summary>
    public AccountDialogOutcome Outcome { get; private set; }

    public LoginDialog()
    {
        InitializeComponent();

        PrimaryButtonClick += OnLoginAsync;
        IsPrimaryButtonEnabled = false;
        AppServices.Account.ClearError();
    }

    private void OnInputChanged(object sender, RoutedEventArgs e) => UpdatePrimary();

    private void UpdatePrimary()
    {
        IsPrimaryButtonEnabled = Busy.Visibility != Visibility.Visible
            && EmailBox.Text.Trim().Length > 0
            && PasswordBox.Password.Length > 0;
    }

    private async void OnLoginAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        var deferral = args.GetDeferral();

        // The dialog closes only once the session is live; on failure it stays
        // open so the operator can correct the input in place.
        args.Cancel = true;
        SetBusy(true);

        try
        {
            if (await AppServices.Account.LoginAsync(EmailBox.Text.Trim(), PasswordBox.Password))
            {
                Outcome = AccountDialogOutcome.Done;
                args.Cancel = false;
                Hide();
                return;
            }

            ShowError(AppServices.Account.ErrorMessage ?? "로그인하지 못했습니다.");
        }
        finally
        {
            SetBusy(false);
            deferral.Complete();
        }
    }

    private void OnSignupClick(object sender, RoutedEventArgs e)
    {
        Outcome = AccountDialogOutcome.WantsSignup;
        Hide();
    }

    private void ShowError(string message)
    {
        ErrorBar.Message = message;
        ErrorBar.IsOpen = true;
    }

    private void SetBusy(bool busy)
    {
        Busy.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        EmailBox.IsEnabled = !busy;
        PasswordBox.IsEnabled = !busy;
        SignupLink.IsEnabled = !busy;
        UpdatePrimary();
    }

    public static async Task<AccountDialogOutcome> ShowAsync(XamlRoot root)
    {
        var dialog = new LoginDialog { XamlRoot = root };
        await DialogHost.ShowAsync(dialog);
        return dialog.Outcome;
    }
}
