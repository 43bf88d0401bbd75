/*
 * Collects a channel name and optional description, and enables the Create button only while the
 * name is non-blank and no request is running. On click, a deferral keeps the dialog open while
 * the account service creates the channel. The dialog closes on a returned ID and otherwise shows
 * an error. ShowAsync returns that ID, or null.
 */
using Microsoft.UI.Xaml.Controls;
using TelsaLor.App.Services;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// 새 마이채널 만들기.
/// </summary>
public sealed partial class ChannelCreateDialog : ContentDialog
{
    /// <summary>생성에 성공하면 서버가 부여한 채널 ID가 담긴다.</summary>
    public string? CreatedId { get; private set; }

    /// <summary>새 채널 만들기 대화상자를 만든다.</summary>
    public ChannelCreateDialog()
    {
        InitializeComponent();
        PrimaryButtonClick += OnCreateAsync;
        IsPrimaryButtonEnabled = false;
        // Clears any earlier error so the error bar shows only this attempt's message.
        AppServices.Account.ClearError();
    }

    private void OnInputChanged(object sender, TextChangedEventArgs e) => UpdatePrimary();

    private void UpdatePrimary()
    {
        // The busy state is read from the spinner's visibility, so SetBusy must change the spinner
        // before calling this.
        IsPrimaryButtonEnabled = Busy.Visibility != Microsoft.UI.Xaml.Visibility.Visible
                                 && NameBox.Text.Trim().Length > 0;
    }

    private async void OnCreateAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        var deferral = args.GetDeferral();
        // The dialog stays open by default on failure; only success resets this.
        args.Cancel = true;
        SetBusy(true);
        try
        {
            var desc = DescBox.Text.Trim();
            // An all-whitespace description is sent as null.
            var id = await AppServices.Account.CreateChannelAsync(
                NameBox.Text.Trim(), desc.Length == 0 ? null : desc);
            if (id is not null)
            {
                CreatedId = id;
                args.Cancel = false;
                Hide();
                return;
            }

            ErrorBar.Message = AppServices.Account.ErrorMessage ?? "채널을 만들지 못했습니다.";
            ErrorBar.IsOpen = true;
        }
        finally
        {
            SetBusy(false);
            // Runs in finally so the button click completes even if creation throws.
            deferral.Complete();
        }
    }

    private void SetBusy(bool busy)
    {
        Busy.Visibility = busy ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        NameBox.IsEnabled = !busy;
        DescBox.IsEnabled = !busy;
        UpdatePrimary();
    }

    /// <summary>
    /// 대화상자를 띄우고 만들어진 채널 ID를 돌려준다(취소면 null).
    /// </summary>
    public static async System.Threading.Tasks.Task<string?> ShowAsync(Microsoft.UI.Xaml.XamlRoot root)
    {
        var dialog = new ChannelCreateDialog { XamlRoot = root };
        await DialogHost.ShowAsync(dialog);
        return dialog.CreatedId;
    }
}
