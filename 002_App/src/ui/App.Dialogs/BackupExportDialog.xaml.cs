/*
 * Shows every backup section with its local count, all preselected, and on confirm asks where to
 * save, then builds, encodes and writes the backup. ShowAsync returns null when the dialog or
 * picker is cancelled, and otherwise a message for the user, including on failure.
 */
using TelsaLor.App.Services;
using TelsaLor.Core.Backup;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT.Interop;
using Windows.Storage;
using Windows.Storage.Pickers;
using Pickers = Windows.Storage.Pickers;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// 내보낼 종류를 고른다. 종류별 개수가 처음부터 보여야 한다.
/// </summary>
public sealed partial class BackupExportDialog : ContentDialog
{
    /// <summary>
    /// The list is bound to the dialog's list control, and each row's IsSelected is read back
    /// through Selected after the dialog closes.
    /// </summary>
    private readonly List<ViewModels.BackupKindRow> _rows;

    public BackupExportDialog()
    {
        InitializeComponent();
        _rows = BackupSection.All
            .Select(k => new ViewModels.BackupKindRow
            {
                Kind = k,
                Label = $"{BackupSection.Label(k)} {BackupService.LocalCount(k)}",
                CanSelect = true,
                IsSelected = true,   // 내보내기는 기본이 전부 — 골라내는 쪽이 드문 경우
            })
            .ToList();
        Kinds.ItemsSource = _rows;
    }

    /// <summary>
    /// Recomputed on each read from the rows' current check state.
    /// </summary>
    private HashSet<BackupSectionKind> Selected => _rows
        .Where(r => r.IsSelected)
        .Select(r => r.Kind)
        .ToHashSet();

    /// <summary>
    /// 파일 이름을 사용자가 정하는 흐름이다.
    /// </summary>
    public static async Task<string?> ShowAsync(XamlRoot root)
    {
        var dlg = new BackupExportDialog { XamlRoot = root };
        var result = await DialogHost.ShowAsync(dlg);
        if (result != ContentDialogResult.Primary) return null;

        var kinds = dlg.Selected;
        // An empty choice returns a message rather than null, and no picker opens.
        if (kinds.Count == 0) return "고른 종류가 없습니다.";

        var picker = new Pickers.FileSavePicker
        {
            SuggestedStartLocation = PickerLocationId.DocumentsLibrary,
            SuggestedFileName = BackupService.SuggestedFileName(DateTimeOffset.Now),
        };
        picker.FileTypeChoices.Add("TelsaLor 백업",
            new List<string> { ".telsalor" });
        // A desktop WinUI picker must be tied to its owner window handle before it is shown.
        InitializeWithWindow.Initialize(picker, App.WindowHandle);

        var file = await picker.PickSaveFileAsync();
        if (file is null) return null;   // 취소

        try
        {
            // 빌드는 여기서 — 메모리에 선 채 사용자가 파일을 고르게 두면
            // 그 사이에 데이터가 바뀐다. 다 만들고 나서 쓰는 것이 시점을 맞춰 준다.
            var bytes = BackupCodec.Encode(BackupService.Build(kinds, DateTimeOffset.Now));
            // Updates to the file are held back until CompleteUpdatesAsync; any status other than
            // Complete or CompleteAndRenamed counts as failure.
            CachedFileManager.DeferUpdates(file);
            await FileIO.WriteBytesAsync(file, bytes);
            var status = await CachedFileManager.CompleteUpdatesAsync(file);
            return status == Windows.Storage.Provider.FileUpdateStatus.Complete
                || status == Windows.Storage.Provider.FileUpdateStatus.CompleteAndRenamed
                ? $"{file.Name} 으로 내보냈습니다."
                : "파일을 저장하지 못했습니다. 다른 위치를 골라 주세요.";
        }
        catch (Exception ex)
        {
            // The exception goes only to the log; the user sees a generic message.
            CrashLog.Write("backup/export", ex);
            return "파일을 저장하지 못했습니다.";
        }
    }
}
