/*
 * A dialog that shows a loading, failed, done or form panel based on the store's remind state, and
 * redraws whenever the store raises Changed. The first time the form appears with loaded detail,
 * it fills the title and body once with a reminder draft built from the original message. The
 * primary button retries loading with the stored message id after a failure; otherwise it sends
 * the trimmed text. The dialog stays open until the send returns no error.
 */
using TelsaLor.App.Services;
using TelsaLor.Core.Operator;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Threading.Tasks;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// 미응답 대상자에게만 다시 보내는 재알림 다이얼로그.
/// </summary>
public sealed partial class RemindDialog : ContentDialog, Microsoft.UI.Xaml.Markup.IComponentConnector
{
    private readonly MyChannelStore _store;
    private bool _prefilled;   // 원본 내용을 한 번만 복사해 채운다.
    private bool _sending;

    public RemindDialog(MyChannelStore store)
    {
        _store = store;
        InitializeComponent();

        PrimaryButtonClick += OnPrimaryAsync;
        _store.Changed += OnStoreChanged;
        // Unsubscribing on close stops the store from calling Render on a dialog that is no longer
        // shown.
        Closed += (_, _) => _store.Changed -= OnStoreChanged;
        Render();
    }

    private void OnStoreChanged(object sender, EventArgs e)
        => DispatcherQueue.TryEnqueue(Render);

    private void Render()
    {
        var store = _store;
        int count = store.RemindTargets.Count;

        LoadingPanel.Visibility = store.RemindLoading ? Visibility.Visible : Visibility.Collapsed;
        FailedPanel.Visibility = !store.RemindLoading && store.RemindLoadFailed
            ? Visibility.Visible : Visibility.Collapsed;
        // Only one panel is visible at a time. Loading wins, then failure, then a target count of
        // zero shows Done; for example, 3 targets and no failure shows the form.
        DonePanel.Visibility = !store.RemindLoading && !store.RemindLoadFailed && count == 0
            ? Visibility.Visible : Visibility.Collapsed;
        FormPanel.Visibility = !store.RemindLoading && !store.RemindLoadFailed && count > 0
            ? Visibility.Visible : Visibility.Collapsed;

        if (store.RemindLoadFailed)
        {
            PrimaryButtonText = "다시 시도";
            // Keeping the button disabled while _sending is set stops a second click from starting
            // another retry or send.
            IsPrimaryButtonEnabled = !_sending;
        }
        else if (!store.RemindLoading && count > 0)
        {
            PrimaryButtonText = $"{count}명에게 보내기";
            IsPrimaryButtonEnabled = !_sending;
            CountText.Text = $"미응답 {count}명에게 다시 알리기";
            PrefillIfReady();
        }
        else
        {
            PrimaryButtonText = "보내기";
            IsPrimaryButtonEnabled = false;
        }
    }

    private void PrefillIfReady()
    {
        // Once filled, later renders leave the user's edits alone; only a retry clears the flag.
        if (_prefilled || _store.RemindLoading) return;
        var detail = _store.RemindDetail;
        if (detail is null) return;
        _prefilled = true;

        // A null expiry passes null into the draft instead of a formatted local time.
        string? expiresText = detail.ExpiresAt?.LocalDateTime.ToString("M월 d일 HH:mm");
        var (title, body) = MyChannelLogic.ReminderDraft(detail.Title, detail.Body, expiresText);
        TitleBox.Text = title;
        BodyBox.Text = body;
    }

    private async void OnPrimaryAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        args.Cancel = true;   // 보내기가 성공할 때까지 닫지 않는다
        // Cancel keeps the dialog open by default, and the deferral holds the click open until the
        // awaited work finishes.
        var deferral = args.GetDeferral();
        try
        {
            if (_store.RemindLoadFailed)
            {
                string? messageId = _store.RemindMessageId;
                if (messageId is not null)
                {
                    // Clearing the flag lets the fields refill from the reloaded detail.
                    _prefilled = false;
                    _store.OpenRemind(messageId);
                }
                return;
            }

            _sending = true;
            Busy.Visibility = Visibility.Visible;
            ErrorBar.IsOpen = false;
            // Rendering with _sending set disables the primary button during the send.
            Render();

            string? error = await _store.SendRemindAsync(TitleBox.Text.Trim(), BodyBox.Text.Trim());
            if (error is null)
            {
                args.Cancel = false;
                Hide();
                return;
            }
            ErrorBar.Message = error;
            ErrorBar.IsOpen = true;
        }
        catch (Exception ex)
        {
            CrashLog.Write("remind/send", ex);
            ErrorBar.Message = "서버에 연결할 수 없습니다.";
            ErrorBar.IsOpen = true;
        }
        finally
        {
            // This runs on every path, including the early retry return and after Hide.
            _sending = false;
            Busy.Visibility = Visibility.Collapsed;
            Render();
            deferral.Complete();
        }
    }

    public static async Task ShowAsync(XamlRoot root, MyChannelStore store)
    {
        // XamlRoot is set before the dialog is handed to the host to show.
        await DialogHost.ShowAsync(new RemindDialog(store) { XamlRoot = root });
    }
}
