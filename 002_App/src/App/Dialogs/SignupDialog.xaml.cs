/*
 * A signup dialog where the user enters an email, requests a six-digit code, then types the code
 * and a password twice; the primary button checks them through the shared account service.
 * UpdateState works out every enabled flag, hint and cooldown line from the fields plus _sent,
 * _busy and _cooldown. The input handlers, the one-second timer and SetBusy all call it. A
 * successful send starts a countdown that the timer runs down, and finishing keeps the dialog open
 * until verification returns. Outcome tells ShowAsync's caller how the dialog ended.
 */
using System;
using TelsaLor.App.Services;
using TelsaLor.Core.Operator;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Dialogs;

public sealed partial class SignupDialog : ContentDialog
{
    /// <summary>
    /// Keeps its default value unless verification succeeds or the login link is clicked.
    /// </summary>
    public AccountDialogOutcome Outcome { get; private set; }

    /// <summary>
    /// 유입 경로. 가입 확인 요청에 함께 보낸다.
    /// </summary>
    public string? SignupSource { get; set; }

    private bool _sent;
    /// <summary>
    /// Address of the last successful send; a resend is used only while the typed email still
    /// matches it.
    /// </summary>
    private string? _sentEmail;
    private bool _busy;
    /// <summary>
    /// Seconds left before another send is allowed; it blocks CanSendCode while above zero.
    /// </summary>
    private int _cooldown;

    private readonly DispatcherQueueTimer _tick;

    public SignupDialog()
    {
        InitializeComponent();
        PrimaryButtonClick += OnFinishAsync;
        IsPrimaryButtonEnabled = false;
        // Clears the shared service's error state at open, since failed calls here show its
        // ErrorMessage.
        AppServices.Account.ClearError();

        _tick = DispatcherQueue.GetForCurrentThread().CreateTimer();
        _tick.Interval = TimeSpan.FromSeconds(1);
        _tick.IsRepeating = true;
        // Counts the cooldown down once a second and stops at zero; starting from 3, the third
        // tick reaches 0 and stops the timer.
        _tick.Tick += (_, _) =>
        {
            if (_cooldown > 0) _cooldown--;
            if (_cooldown == 0) _tick.Stop();
            UpdateState();
        };
        // Stops the timer on close so it no longer calls UpdateState on a closed dialog.
        Closed += (_, _) => _tick.Stop();
    }

    private void OnInputChanged(object sender, RoutedEventArgs e) => UpdateState();

    private void OnCodeChanged(object sender, TextChangedEventArgs e)
    {
        // 숫자 6자리만 받는다 — 붙여넣은 값도 여기서 걸러낸다.
        string filtered = SignupRules.DigitsOnly6(CodeBox.Text);
        // Text is rewritten only when filtering changed it, because assigning Text raises
        // TextChanged again; the second pass finds nothing to change. The caret moves to the end.
        if (filtered != CodeBox.Text)
        {
            CodeBox.Text = filtered;
            CodeBox.SelectionStart = filtered.Length;
        }
        UpdateState();
    }

    private void UpdateState()
    {
        SendCodeButton.IsEnabled = SignupRules.CanSendCode(EmailBox.Text.Trim(), _cooldown, _busy);
        SendCodeButton.Content = _sent ? "다시 받기" : "코드 받기";

        // 코드는 보낸 뒤부터만 입력한다.
        CodeBox.IsEnabled = _sent && !_busy;

        bool canFinish = SignupRules.CanFinish(_sent, CodeBox.Text, PasswordBox.Password,
                                                ConfirmBox.Password, _busy);
        IsPrimaryButtonEnabled = canFinish;

        string? hint = SignupRules.PasswordHint(PasswordBox.Password, ConfirmBox.Password);
        // The hint is held back while the error bar is open, since ShowError hid the notice on
        // purpose.
        if (hint is not null && !ErrorBar.IsOpen)
        {
            NoticeText.Text = hint;
            NoticeText.Visibility = Visibility.Visible;
        }
        else if (hint is null && (NoticeText.Text == "비밀번호는 8자 이상이어야 합니다."
            || NoticeText.Text == "비밀번호가 일치하지 않습니다."))
        {
            NoticeText.Visibility = Visibility.Collapsed;
        }

        CooldownText.Text = $"코드가 오지 않으면 {_cooldown}초 후에 다시 받을 수 있습니다.";
        CooldownText.Visibility = _cooldown > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void OnSendCodeClick(object sender, RoutedEventArgs e)
    {
        string email = EmailBox.Text.Trim();
        if (!SignupRules.CanSendCode(email, _cooldown, _busy)) return;

        // 처음 보낼 때는 가입 코드 발송, 다시 받을 때는 재발송.
        bool wasSent = _sent && email == _sentEmail;
        SetBusy(true);
        try
        {
            bool ok;
            if (wasSent)
            {
                ok = await AppServices.Account.ResendSignupCodeAsync(email);
            }
            else
            {
                ok = await AppServices.Account.SendSignupCodeAsync(email);
            }

            if (ok)
            {
                _sent = true;
                _sentEmail = email;
                // Each successful send restarts the cooldown and the timer.
                _cooldown = SignupRules.ResendCooldownSeconds;
                _tick.Start();
                ErrorBar.IsOpen = false;
                NoticeText.Text = wasSent
                    ? $"코드를 다시 보냈습니다."
                    : $"{email} 주소로 보냈습니다. 10분 안에 입력해 주세요.";
                NoticeText.Visibility = Visibility.Visible;
            }
            else
            {
                ShowError(AppServices.Account.ErrorMessage ?? "코드를 보내지 못했습니다.");
            }
        }
        finally
        {
            // Busy is cleared even if the service call throws.
            SetBusy(false);
        }
    }

    private async void OnFinishAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The deferral and Cancel = true keep the dialog open during the await. Cancel becomes
        // false only on success, so a failure leaves the dialog open with the error shown.
        var deferral = args.GetDeferral();
        args.Cancel = true;
        SetBusy(true);
        try
        {
            bool ok = await AppServices.Account.VerifySignupAsync(EmailBox.Text.Trim(), CodeBox.Text,
                                                                   PasswordBox.Password, SignupSource);
            if (ok)
            {
                Outcome = AccountDialogOutcome.Done;
                args.Cancel = false;
                Hide();
            }
            else
            {
                ShowError(AppServices.Account.ErrorMessage ?? "가입하지 못했습니다.");
            }
        }
        finally
        {
            SetBusy(false);
            // Completing the deferral in finally lets the dialog resume whether the call failed or
            // threw.
            deferral.Complete();
        }
    }

    private void OnLoginClick(object sender, RoutedEventArgs e)
    {
        Outcome = AccountDialogOutcome.WantsLogin;
        Hide();
    }

    private void ShowError(string message)
    {
        ErrorBar.Message = message;
        ErrorBar.IsOpen = true;
        NoticeText.Visibility = Visibility.Collapsed;
    }

    private void SetBusy(bool busy)
    {
        _busy = busy;
        Busy.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        EmailBox.IsEnabled = !busy;
        PasswordBox.IsEnabled = !busy;
        ConfirmBox.IsEnabled = !busy;
        LoginLink.IsEnabled = !busy;
        UpdateState();
    }

    /// <summary>
    /// Shows the dialog through DialogHost and returns its Outcome after it closes.
    /// </summary>
    public static async System.Threading.Tasks.Task<AccountDialogOutcome> ShowAsync(
        XamlRoot root, string? signupSource = null)
    {
        var dialog = new SignupDialog { XamlRoot = root, SignupSource = signupSource };
        await DialogHost.ShowAsync(dialog);
        return dialog.Outcome;
    }
}
