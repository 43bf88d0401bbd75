/*
 * Lets the user pick a backup file, decodes it and applies the chosen sections to local data.
 * ShowAsync is the entry point: it reads and decodes the file and returns an error message, or
 * null once the dialog has been shown. On success it calls Load to build one row per section kind
 * before showing the dialog. The primary button runs OnImportAsync, which applies the selected
 * kinds, imports subscriptions and then switches to the result panel, where each channel row can
 * be confirmed through OnConfirmSubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Backup;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace TelsaLor.App.Dialogs;

public sealed partial class BackupImportDialog : ContentDialog
{
    /// <summary>
    /// Set by Load before the dialog is shown; OnImportAsync depends on that.
    /// </summary>
    private BackupFile _file = null!;
    private readonly List<BackupKindRow> _rows = [];
    /// <summary>
    /// Observable so rows added after the subscription await show up in the bound list.
    /// </summary>
    private readonly System.Collections.ObjectModel.ObservableCollection<SubscriptionResultRow> _subscriptionRows = [];

    public BackupImportDialog()
    {
        InitializeComponent();
        SubscriptionRows.ItemsSource = _subscriptionRows;
        PrimaryButtonClick += OnImportAsync;
    }

    private void Load(BackupFile file, string fileName)
    {
        _file = file;
        FileLine.Text = $"{fileName} · {file.Source.Platform}에서 내보냄";
        ModeBox.SelectedIndex = 0;

        foreach (var kind in BackupSection.All)
        {
            // A null count means the file lacks that section, so its row starts unselected and
            // cannot be ticked; a count of 3 gives the label followed by " 3".
            var count = BackupSection.CountIn(kind, file);
            _rows.Add(new BackupKindRow
            {
                Kind = kind,
                Label = count is { } n ? $"{BackupSection.Label(kind)} {n}" : $"{BackupSection.Label(kind)} — 파일에 없음",
                CanSelect = count is not null,
                IsSelected = count is not null,
            });
        }
        Kinds.ItemsSource = _rows;
        SyncModeHint();
    }

    /// <summary>
    /// Only index 1 means Replace; every other index, including -1, gives Merge.
    /// </summary>
    private BackupMode Mode => ModeBox.SelectedIndex == 1 ? BackupMode.Replace : BackupMode.Merge;

    private void OnModeChanged(object sender, SelectionChangedEventArgs e)
    {
        // Guards against the event firing before ModeHint has been created.
        if (ModeHint is not null) SyncModeHint();
    }

    private void SyncModeHint()
    {
        ModeHint.Text = Mode == BackupMode.Merge
            ? "파일 쪽이 더 최신인 항목만 갱신하고, 없는 항목을 더합니다."
            : "고른 종류의 기존 항목을 파일 내용으로 대체합니다. 고르지 않은 종류는 그대로 둡니다.";
    }

    private async void OnImportAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The deferral holds the click open across the awaits, and Cancel keeps the dialog open so
        // the result panel can replace the selection panel.
        var deferral = args.GetDeferral();
        args.Cancel = true;

        var selected = _rows.Where(r => r.IsSelected).Select(r => r.Kind).ToHashSet();

        SetBusy(true, "가져오는 중…");
        try
        {
            // Runs synchronously; a section that was not applied comes back null and Add skips it.
            var result = BackupService.Apply(_file, selected, Mode);

            var lines = new List<string>();
            Add(lines, "디데이", result.DDays);
            Add(lines, "할 일", result.Todos);

            // Subscriptions are imported separately, only when selected and the file has at least
            // one.
            if (selected.Contains(BackupSectionKind.Subscriptions) && _file.Sections.Subscriptions is { Count: > 0 } subs)
            {
                // Progress captures the UI context here, so the callback can update BusyText
                // safely.
                var progress = new Progress<(int done, int total)>(
                    p => BusyText.Text = $"구독 채널 {p.done}/{p.total}…");
                IReadOnlyList<SubscriptionImportRow> rows =
                    await BackupService.ImportSubscriptionsAsync(subs, progress, CancellationToken.None);
                foreach (var row in rows) _subscriptionRows.Add(SubscriptionResultRow.From(row));
                lines.Add($"구독 채널 · 성공 {rows.Count(r => SubscriptionImportOutcomes.IsSuccess(r.Outcome))} / {rows.Count}");
            }

            ResultText.Text = lines.Count > 0 ? string.Join("\n", lines) : "적용된 항목이 없습니다.";
        }
        catch (Exception ex)
        {
            CrashLog.Write("backup/import", ex);
            ResultText.Text = "가져오지 못했습니다. 파일을 다시 확인해 주세요.";
        }
        finally
        {
            // Runs even after a failure, so the error text is shown in the result panel; the
            // deferral is completed last.
            SetBusy(false, "");
            ShowResults();
            deferral.Complete();
        }
    }

    private static void Add(List<string> lines, string label, BackupCounts? counts)
    {
        if (counts is null) return;
        var suffix = $"{label} · 추가 {counts.Added} / 갱신 {counts.Updated} / 건너뜀 {counts.Skipped}";
        // Deleted is shown only when nonzero: Added 2, Updated 1, Skipped 0, Deleted 0 gives three
        // parts with no delete part.
        if (counts.Deleted > 0) suffix += $" / 삭제 {counts.Deleted}";
        lines.Add(suffix);
    }

    private void ShowResults()
    {
        SelectPanel.Visibility = Visibility.Collapsed;
        ResultPanel.Visibility = Visibility.Visible;
        // An empty primary text hides that button, so the import cannot be run a second time.
        PrimaryButtonText = "";
        CloseButtonText = "닫기";
    }

    private void SetBusy(bool busy, string text)
    {
        Busy.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        BusyText.Text = text;
        IsPrimaryButtonEnabled = !busy;
    }

    // 백그라운드 파일·네트워크 작업의 예외가 호출자에게 전파되면 .NET이 그대로 종료한다.
    private async void OnConfirmSubscribe(object sender, RoutedEventArgs e)
    {
        // The row comes from the clicked element's data context in the results list.
        if ((sender as FrameworkElement)?.DataContext is not SubscriptionResultRow row) return;
        // Disabled while the request runs; after an exception it stays disabled.
        row.CanConfirm = false;
        row.Status = "구독하는 중…";
        try
        {
            var outcome = await BackupService.ConfirmSubscribeAsync(row.Source);
            row.Status = SubscriptionResultRow.StatusFor(outcome);
            // Re-enabled only for outcomes that offer a retry.
            row.CanConfirm = SubscriptionImportOutcomes.OffersConfirmRetry(outcome);
        }
        catch (Exception ex)
        {
            CrashLog.Write("backup/confirm", ex);
            row.Status = "구독하지 못했습니다.";
        }
    }

    public static Visibility Vis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;

    public static async Task<string?> ShowAsync(XamlRoot root)
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker
        {
            SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary,
        };
        picker.FileTypeFilter.Add(".telsalor");
        picker.FileTypeFilter.Add(".json");
        // A desktop app has to tie the picker to its window handle before showing it.
        WinRT.Interop.InitializeWithWindow.Initialize(picker, App.WindowHandle);
        var file = await picker.PickSingleFileAsync();
        // Cancelling the picker returns null, so no message is shown.
        if (file is null) return null;

        BackupFile decoded;
        try
        {
            var basic = await file.GetBasicPropertiesAsync();
            // Lets an oversized file be rejected before its contents are read.
            BackupCodec.CheckSize((long)basic.Size);
            var buffer = await Windows.Storage.FileIO.ReadBufferAsync(file);
            var bytes = new byte[buffer.Length];
            using (var reader = Windows.Storage.Streams.DataReader.FromBuffer(buffer)) reader.ReadBytes(bytes);
            decoded = BackupCodec.Decode(bytes);
        }
        catch (BackupDecodeException ex)
        {
            // Known decode errors get specific messages; any other decode error gets the generic
            // one.
            return ex.Error switch
            {
                BackupDecodeError.UnsupportedVersion =>
                    $"이 파일(버전 {ex.Version})은 더 새 버전의 앱이 만든 것입니다. 앱을 업데이트해 주세요.",
                BackupDecodeError.TooLarge => "파일이 너무 큽니다. TelsaLor 백업이 맞는지 확인해 주세요.",
                _ => "TelsaLor 백업 파일이 아닙니다.",
            };
        }
        catch (Exception ex)
        {
            CrashLog.Write("backup/read", ex);
            return "파일을 읽지 못했습니다.";
        }

        var dialog = new BackupImportDialog { XamlRoot = root };
        dialog.Load(decoded, file.Name);
        await DialogHost.ShowAsync(dialog);
        // Null means nothing failed; import results are shown inside the dialog itself.
        return null;
    }
}
