/*
 * Handles subscribing with a code. The subscribe button is enabled only when a code is entered
 * and, once the ID panel is visible, an ID as well. Pressing it calls the subscription API,
 * resyncs the list, and closes the dialog on success. API errors keep the dialog open and show a
 * message. Some errors also set a confirmation flag or reveal the ID panel, so the next press can
 * retry with the user's consent.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using TelsaLor.App.Services;
using TelsaLor.Core.Api;

namespace TelsaLor.App.Dialogs;

public sealed partial class AddCodeDialog : ContentDialog
{
    /// <summary>
    /// Set by an external_id_duplicate error, then sent with the next press to confirm moving the
    /// ID to this device.
    /// </summary>
    private bool _confirmDuplicate;
    /// <summary>
    /// Set by a device_bound_to_other error, then sent with the next press to confirm switching
    /// this device to the account.
    /// </summary>
    private bool _confirmRebind;

    public AddCodeDialog()
    {
        InitializeComponent();
        PrimaryButtonClick += OnSubscribeAsync;
        // The button starts disabled because the code box is empty; OnInputChanged enables it once
        // input is entered.
        IsPrimaryButtonEnabled = false;
    }

    private void OnInputChanged(object sender, TextChangedEventArgs e)
    {
        var hasCode = CodeBox.Text.Trim().Length > 0;
        var idReady = ExternalIdPanel.Visibility != Visibility.Visible
            || ExternalIdBox.Text.Trim().Length > 0;
        IsPrimaryButtonEnabled = hasCode && idReady;
    }

    private async void OnSubscribeAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        var deferral = args.GetDeferral();
        // Cancel is set first so the dialog stays open on every failure; only the success path
        // clears it before Hide.
        args.Cancel = true;
        SetBusy(true);

        try
        {
            string? externalId = ExternalIdPanel.Visibility == Visibility.Visible
                ? ExternalIdBox.Text.Trim()
                : null;
            await AppServices.Api.SubscribeAsync(CodeBox.Text.Trim(), externalId,
                _confirmDuplicate, _confirmRebind);

            // 구독이 됐으니 목록을 새로 받아 온다.
            try
            {
                // A sync failure is only logged, because the subscription already succeeded and
                // the dialog should still close.
                await AppServices.Sync.SyncAsync();
            }
            catch (Exception syncEx)
            {
                CrashLog.Write("AddCodeDialog.Sync", syncEx);
            }

            args.Cancel = false;
            Hide();
        }
        catch (ApiException ex)
        {
            HandleApiError(ex);
        }
        catch (Exception ex)
        {
            CrashLog.Write("AddCodeDialog.Subscribe", ex);
            ShowError("연결하지 못했습니다. 네트워크를 확인해 주세요.");
        }
        finally
        {
            SetBusy(false);
            deferral.Complete();
        }
    }

    private void HandleApiError(ApiException ex)
    {
        switch (ex.Code)
        {
            case "external_id_required":
                // 코드는 맞는 것이다 — 아이디만 모르는 상황. 같은 코드를 다시 쓰지 않게 열어 둔다.
                ExternalIdPanel.Visibility = Visibility.Visible;
                ExternalIdHint.Text = ex.Prompt ?? "이 채널은 구독할 때 아이디가 필요합니다.";
                ShowError("아이디를 입력한 뒤 다시 시도해 주세요.");
                // The ID box is still empty, so the button stays off until OnInputChanged sees an
                // ID.
                IsPrimaryButtonEnabled = false;
                break;

            case "external_id_duplicate":
                _confirmDuplicate = true;
                ExternalIdPanel.Visibility = Visibility.Visible;
                ExternalIdHint.Text = ex.Prompt ?? "";
                ShowError("이미 다른 기기에 등록된 아이디입니다. 다시 누르면 이 기기로 옮깁니다.");
                break;

            case "device_bound_to_other":
                _confirmRebind = true;
                ShowError($"이 기기는 다른 계정({ex.BoundAccount})의 알림을 받고 있습니다. "
                        + "다시 누르면 이 계정으로 바꿉니다.");
                break;

            case "not_found":
                ShowError("알 수 없는 구독 코드입니다.");
                break;

            case "gone":
                ShowError("이 링크는 만료됐거나 이미 사용됐습니다.");
                break;

            default:
                ShowError(ex.Message);
                break;
        }
    }

    private void ShowError(string message)
    {
        ErrorBar.Message = message;
        ErrorBar.IsOpen = true;
    }

    // 작업 중에는 입력칸과 구독 버튼을 잠근다.
    private void SetBusy(bool busy)
    {
        Busy.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        // This uses the same rule as OnInputChanged, so leaving the busy state restores the button
        // to match the current input.
        IsPrimaryButtonEnabled = !busy && CodeBox.Text.Trim().Length > 0
            && (ExternalIdPanel.Visibility != Visibility.Visible
                || ExternalIdBox.Text.Trim().Length > 0);
        CodeBox.IsEnabled = !busy;
        ExternalIdBox.IsEnabled = !busy;
    }

    public static async Task ShowAsync(XamlRoot root)
    {
        await DialogHost.ShowAsync(new AddCodeDialog { XamlRoot = root });
    }
}
