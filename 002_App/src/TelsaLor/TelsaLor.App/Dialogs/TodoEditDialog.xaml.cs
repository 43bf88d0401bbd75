using System;
using TelsaLor.App.Services;
using TelsaLor.Core.Local;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TelsaLor.App.Dialogs;

/// <summary>할 일 새로 만들기·편집.</summary>
public sealed partial class TodoEditDialog : ContentDialog
{
    /// <summary>
    /// Null means a new to-do, so Build creates a fresh Guid id and stamps CreatedAt with the
    /// current UTC time.
    /// </summary>
    LocalTodo? _editing;

    public TodoEditDialog()
    {
        InitializeComponent();
    }

    void Load(LocalTodo? todo, bool isDraft)
    {
        _editing = todo;
        Title = todo == null ? "새 할 일" : isDraft ? "할 일로 저장" : "할 일 편집";

        var now = DateTimeOffset.Now;
        // The default is 9:00 today at the local offset; if it is already past, say at 10:30, it
        // moves to 9:00 tomorrow.
        var defaultAt = new DateTimeOffset(now.Year, now.Month, now.Day, 9, 0, 0, now.Offset);
        if (defaultAt <= now) defaultAt = defaultAt.AddDays(1);

        TitleBox.Text = todo?.Title ?? "";
        NotesBox.Text = todo?.Notes ?? "";
        ImportantSwitch.IsOn = todo?.Important ?? false;

        var due = todo?.DueAt?.ToLocalTime();
        DueSwitch.IsOn = due != null;
        // The pickers get the default even when the switch is off, so turning the switch on later
        // shows a usable value.
        DueDate.Date = due ?? defaultAt;
        DueTimeSwitch.IsOn = todo?.HasTime ?? false;
        DueTime.Time = (due ?? defaultAt).TimeOfDay;

        var remind = todo?.ReminderAt?.ToLocalTime();
        ReminderSwitch.IsOn = remind != null;
        ReminderDate.Date = remind ?? defaultAt;
        ReminderTime.Time = (remind ?? defaultAt).TimeOfDay;

        SyncPanels();
        // A title of only whitespace keeps the primary button disabled; OnTitleChanged keeps
        // applying the same check while the user types.
        IsPrimaryButtonEnabled = TitleBox.Text.Trim().Length > 0;
    }

    // 토글이 OFF인 영역은 숨김
    void SyncPanels()
    {
        DuePanel.Visibility = DueSwitch.IsOn ? Visibility.Visible : Visibility.Collapsed;
        DueTime.Visibility = DueTimeSwitch.IsOn ? Visibility.Visible : Visibility.Collapsed;
        ReminderPanel.Visibility = ReminderSwitch.IsOn ? Visibility.Visible : Visibility.Collapsed;
    }

    void OnDueToggled(object sender, RoutedEventArgs e) => SyncPanels();
    void OnDueTimeToggled(object sender, RoutedEventArgs e) => SyncPanels();
    void OnReminderToggled(object sender, RoutedEventArgs e) => SyncPanels();

    void OnTitleChanged(object sender, TextChangedEventArgs e)
        => IsPrimaryButtonEnabled = TitleBox.Text.Trim().Length > 0;

    LocalTodo Build()
    {
        var now = DateTimeOffset.UtcNow;
        DateTimeOffset? due = null;
        if (DueSwitch.IsOn && DueDate.Date != null)
        {
            var d = DueDate.Date.Value;
            // d.Date drops the time of day, so without the time switch the due moment is the start
            // of the picked date.
            due = DueTimeSwitch.IsOn ? d.Date + DueTime.Time : d.Date;
        }
        DateTimeOffset? remind = null;
        if (ReminderSwitch.IsOn && ReminderDate.Date != null)
        {
            var d = ReminderDate.Date.Value;
            // Unlike the due date, the reminder always includes the picked time.
            remind = d.Date + ReminderTime.Time;
        }

        return new LocalTodo
        {
            Id = _editing?.Id ?? Guid.NewGuid().ToString(),
            Title = TitleBox.Text.Trim(),
            Notes = NotesBox.Text.Trim() is { Length: > 0 } n ? n : null,
            DueAt = due,
            HasTime = DueSwitch.IsOn && DueTimeSwitch.IsOn,
            ReminderAt = remind,
            Done = _editing?.Done ?? false,
            CompletedAt = _editing?.CompletedAt,
            Important = ImportantSwitch.IsOn,
            SourceAppId = _editing?.SourceAppId,
            SourceAppName = _editing?.SourceAppName,
            SourceAppIcon = _editing?.SourceAppIcon,
            CreatedAt = _editing?.CreatedAt ?? now
        };
    }

    /// <summary>prepare: 표시 직전에 대화상자를 추가로 조정하는 콜백.</summary>
    public static async System.Threading.Tasks.Task ShowAsync(XamlRoot root,
        LocalTodo? editing = null, bool isDraft = false,
        DateTimeOffset? initialDue = null, bool initialHasTime = false,
        System.Action<ContentDialog>? prepare = null)
    {
        var dialog = new TodoEditDialog { XamlRoot = root };
        dialog.Load(editing, isDraft);
        // prepare sees the controls already filled by Load, but the seeded due values below run
        // after it and override its changes to those controls.
        prepare?.Invoke(dialog);
        // 새 할 일이면 주어진 초기 마감을 미리 채움.
        if (editing == null && initialDue is { } seeded)
        {
            var local = seeded.ToLocalTime();
            dialog.DueSwitch.IsOn = true;
            dialog.DueDate.Date = local;
            dialog.DueTimeSwitch.IsOn = initialHasTime;
            dialog.DueTime.Time = local.TimeOfDay;
        }
        var result = await DialogHost.ShowAsync(dialog);
        // Any result other than the primary button discards the edits without saving.
        if (result == ContentDialogResult.Primary)
            TodoService.Save(dialog.Build());
    }
}
