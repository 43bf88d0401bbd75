/*
 * Runs the message composer dialog, which sends or schedules an "ask" or "notify" message through
 * the shared store. The constructor wires store, window and attachment events, presets the
 * deadline and schedule pickers, and fills the form from any stored draft. Edits call RenderKind
 * to show or hide panels, and UpdatePreview to refresh the preview and the send button. Clicking
 * send keeps the dialog open while SubmitAsync validates the form and checks for a link that was
 * typed but not attached. PerformSendAsync then sends or schedules the message and hides the
 * dialog only when the store reports no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelsaLor.App.Controls;
using TelsaLor.App.Icons;
using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace TelsaLor.App.Dialogs;

/// <summary>
/// 발송창 — Windows RecipientPreview 쉘 안에 채널별 발송 폼을 둔다.
/// </summary>
public sealed partial class ComposerDialog
{
    /// <summary>
    /// Supplies the channel, subscribers, attachment state and draft; the dialog subscribes to its
    /// Changed event here and unsubscribes when Closed fires.
    /// </summary>
    readonly MyChannelStore _store;
    /// <summary>
    /// Index k matches the grid at ChoicesPanel.Children[k], because both are appended and removed
    /// together; the add and remove handlers keep the count between 2 and 6.
    /// </summary>
    readonly List<TextBox> _choiceBoxes = [];
    bool _sending;
    /// <summary>
    /// Set only by OnSendWithoutLink; it stays true until the next SubmitAsync, which then skips
    /// the link check once and clears it.
    /// </summary>
    bool _skipUnattachedCheck;
    /// <summary>
    /// Becomes true right after InitializeComponent, so toggle and text handlers ignore any event
    /// raised while the XAML is still loading.
    /// </summary>
    readonly bool _ready;
    /// <summary>
    /// The text box that last took focus, used as the emoji target; BodyBox is used when none has.
    /// </summary>
    TextBox? _lastFocus;

    // ── 매개변수 ────────────────────────────────────────────────
    const double BodyWidth = 740;

    public ComposerDialog(MyChannelStore store)
    {
        _store = store;
        InitializeComponent();
        _ready = true;

        // XamlRoot is assigned by ShowAsync only after the constructor returns, so sizing and the
        // window-resize subscription wait for Opened.
        Opened += (_, _) => { FitToWindow(); XamlRoot.Changed += OnXamlRootChanged; };
        Closed += (_, _) => { XamlRoot.Changed -= OnXamlRootChanged; };

        Attachment.Bind(store);
        Attachment.Changed += (_, _) => UpdatePreview();

        PrimaryButtonClick += OnSendClickAsync;
        // Detaching from the store keeps a closed dialog from reacting to later changes, and
        // clearing the draft lets the next composer start blank.
        Closed += (_, _) => { _store.Changed -= OnStoreChanged; _store.ClearComposerDraft(); };

        _store.Changed += OnStoreChanged;
        // The deadline and schedule defaults share one "now", and both pickers are preset even
        // while their switches are off.
        var now = DateTimeOffset.Now;
        var deadline = ComposerText.DefaultDeadline(now);
        DeadlineDate.Date = deadline;
        DeadlineTime.Time = deadline.TimeOfDay;
        var schedule = ComposerText.DefaultSchedule(now);
        ScheduleDate.Date = schedule;
        ScheduleTime.Time = schedule.TimeOfDay;

        // Two boxes is the minimum OnRemoveChoice keeps; SeedFromDraft only adds more boxes after
        // these.
        AddChoiceBox();
        AddChoiceBox();
        if (_store.ComposerDraft is { } draft) SeedFromDraft(draft);

        RecipientText.Text = ComposerText.RecipientLabel(_store.ComposerPrefill, _store.Subscribers.Count);
        // When scheduled sending is not allowed, the switch is hidden and a locked button is shown
        // instead; RenderKind and ScheduledAt both check the switch's visibility, so a switch left
        // on is ignored.
        var scheduled = _store.CanScheduledSend;
        ScheduleSwitch.Visibility = scheduled ? Visibility.Visible : Visibility.Collapsed;
        ScheduleLockedButton.Visibility = scheduled ? Visibility.Collapsed : Visibility.Visible;
        // RenderKind runs after the choice boxes exist, so the add button's visibility sees the
        // real count; UpdatePreview also sets whether sending is enabled.
        Attachment.Render();
        RenderKind();
        UpdatePreview();
    }

    /// <summary>다시 보내기·결과 안내 초안으로 양식을 채운다. 이미지는 스토어가 초안을 열 때 이미 붙였다.</summary>
    void SeedFromDraft(ComposerDraft d)
    {
        var ask = d.Kind == "ask";
        KindAsk.IsChecked = ask;
        KindNotify.IsChecked = !ask;
        TitleBox.Text = d.Title ?? "";
        BodyBox.Text = d.Body;
        // Notify drafts stop here, because choices and the deadline only apply to ask.
        if (!ask) return;
        // 선택지가 없던 질문은 자유 응답으로 받았다.
        WantsChoicesSwitch.IsOn = d.Choices.Count > 0;
        while (_choiceBoxes.Count < Math.Min(d.Choices.Count, 6)) AddChoiceBox();
        // A draft with 3 choices adds one box (2 to 3) and copies all three; with 8 choices the
        // boxes stop at 6 and only the first 6 are copied.
        for (var i = 0; i < _choiceBoxes.Count && i < d.Choices.Count; i++)
            _choiceBoxes[i].Text = d.Choices[i];
        if (d.ExpiresAt is { } expires)
        {
            // Converted to local time because the pickers show local values, and ExpiresAt
            // rebuilds the value with the local offset.
            var local = expires.ToLocalTime();
            DeadlineSwitch.IsOn = true;
            DeadlineDate.Date = local;
            DeadlineTime.Time = local.TimeOfDay;
        }
    }

    void OnStoreChanged(object? sender, EventArgs e)
    {
        // Queued on the dialog's DispatcherQueue so controls are touched on the UI thread,
        // whatever thread raised Changed.
        DispatcherQueue.TryEnqueue(() => { Attachment.Render(); UpdatePreview(); UpdateSendEnabled(); });
    }

    // ── 종류 선택 ───────────────────────────────────────────────

    string Kind => KindAsk.IsChecked == true ? "ask" : "notify";

    // ── 내부 구현 ───────────────────────────────────────────────

    /// <summary>창 크기에 맞춰 폼 폭을 넓힌다.</summary>
    void FitToWindow()
    {
        // A 600-wide window gives min(740, 520) = 520; a 300-wide window gives 220, which is
        // raised to the 320 floor.
        if (XamlRoot is { } root)
            BodyPanel.Width = Math.Max(320, Math.Min(BodyWidth, root.Size.Width - 80));
    }

    void OnXamlRootChanged(XamlRoot? sender, XamlRootChangedEventArgs args) => FitToWindow();

    void OnKindClick(object sender, RoutedEventArgs e)
    {
        // Both kind buttons share this handler; the sender decides which one is checked, and both
        // are set explicitly so they act as a pair.
        var ask = sender == KindAsk;
        KindAsk.IsChecked = ask;
        KindNotify.IsChecked = !ask;
        RenderKind();
        UpdatePreview();
    }

    void RenderKind()
    {
        var ask = Kind == "ask";
        AskPanel.Visibility = ask ? Visibility.Visible : Visibility.Collapsed;
        BodyBox.PlaceholderText = ask ? "물어볼 내용을 입력하세요" : "알릴 내용을 입력하세요";
        var opts = WantsChoicesSwitch.IsOn;
        ChoicesPanel.Visibility = opts ? Visibility.Visible : Visibility.Collapsed;
        // The add button disappears once 6 boxes exist.
        AddChoiceButton.Visibility = opts && _choiceBoxes.Count < 6 ? Visibility.Visible : Visibility.Collapsed;
        FreeTextHint.Visibility = opts ? Visibility.Collapsed : Visibility.Visible;
        DeadlinePanel.Visibility = DeadlineSwitch.IsOn ? Visibility.Visible : Visibility.Collapsed;
        // The schedule panel and the "예약" label need the switch to be both on and visible.
        SchedulePanel.Visibility = ScheduleSwitch.IsOn && ScheduleSwitch.Visibility == Visibility.Visible
            ? Visibility.Visible : Visibility.Collapsed;
        PrimaryButtonText = ScheduleSwitch.IsOn && ScheduleSwitch.Visibility == Visibility.Visible
            ? "예약" : "보내기";
    }

    void OnTextFocus(object sender, RoutedEventArgs e) => _lastFocus = sender as TextBox;
    void OnEmojiPicked(object? sender, string emoji) => EmojiInsert.Into(_lastFocus ?? BodyBox, emoji);
    void OnEmojiFullPalette(object? sender, EventArgs e) => (_lastFocus ?? BodyBox).Focus(FocusState.Programmatic);

    // ── 선택지 ──────────────────────────────────────────────────

    void OnWantsChoicesToggled(object sender, RoutedEventArgs e)
    {
        if (!_ready) return;
        RenderKind();
        UpdatePreview();
    }

    void OnAnyToggled(object sender, RoutedEventArgs e)
    {
        if (!_ready) return;
        RenderKind();
    }

    void OnAnyChanged(object sender, TextChangedEventArgs e)
    {
        if (!_ready) return;
        UpdatePreview();
    }

    void OnDateChanged(CalendarDatePicker sender, CalendarDatePickerDateChangedEventArgs args)
    {
    }

    void OnTimeChanged(object sender, TimePickerValueChangedEventArgs e)
    {
    }

    /// <summary>
    /// Builds one row: a star-width text box in column 0 and an auto-width remove button in column
    /// 1; placeholder and automation id are numbered from 1.
    /// </summary>
    void AddChoiceBox()
    {
        var index = _choiceBoxes.Count;
        var box = new TextBox { PlaceholderText = $"선택지 {index + 1}" };
        AutomationProperties.SetAutomationId(box, $"ChoiceBox{index + 1}");
        box.TextChanged += OnAnyChanged;

        var grid = new Grid { ColumnSpacing = 6 };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.Children.Add(box);

        var remove = new Button
        {
            Content = IconLabel.Icon("M2.5 10C2.5 5.8579 5.8579 2.5 10 2.5C14.1421 2.5 17.5 5.8579 17.5 10C17.5 14.1421 14.1421 17.5 10 17.5C5.8579 17.5 2.5 14.1421 2.5 10ZM10 1.25C5.1675 1.25 1.25 5.1675 1.25 10C1.25 14.8325 5.1675 18.75 10 18.75C14.8325 18.75 18.75 14.8325 18.75 10C18.75 5.1675 14.8325 1.25 10 1.25ZM6.25 9.375C5.9048 9.375 5.625 9.6548 5.625 10C5.625 10.3452 5.9048 10.625 6.25 10.625H13.75C14.0951 10.625 14.375 10.3452 14.375 10C14.375 9.6548 14.0951 9.375 13.75 9.375H6.25Z", 16,
                (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"]),
            Padding = new Thickness(6, 4, 6, 4),
            // 제거 대상 TextBox를 버튼 Tag에 담는다 — 클릭 시점의 인덱스를 쓰면
            // 앞 칸을 지운 뒤 이 버튼이 엉뚱한 칸을 지웠다(번호 밀림).
            Tag = box,
            VerticalAlignment = VerticalAlignment.Center,
            Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
            BorderThickness = new Thickness(0),
        };
        ToolTipService.SetToolTip(remove, "선택지 지우기");
        AutomationProperties.SetName(remove, "선택지 지우기");
        AutomationProperties.SetAutomationId(remove, "RemoveChoice");
        remove.Click += OnRemoveChoice;
        Grid.SetColumn(remove, 1);
        grid.Children.Add(remove);

        // The list and the panel are appended together so their indices stay aligned for
        // OnRemoveChoice.
        _choiceBoxes.Add(box);
        ChoicesPanel.Children.Add(grid);
        UpdateRemoveButtons();
    }

    void OnAddChoice(object sender, RoutedEventArgs e)
    {
        if (_choiceBoxes.Count >= 6) return; // 6개까지
        AddChoiceBox();
        RenderKind();
    }

    void OnRemoveChoice(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not TextBox target) return;
        // Two choices is the minimum; removal does nothing below three.
        if (_choiceBoxes.Count <= 2) return; // 최소 2개
        var i = _choiceBoxes.IndexOf(target); // 클릭한 줄 — 호버 행이어도 정확하다
        // A box that is no longer in the list was already removed, so nothing happens.
        if (i < 0) return;
        _choiceBoxes.RemoveAt(i);
        // Removes the grid at the same index, relying on the alignment kept by AddChoiceBox.
        ChoicesPanel.Children.RemoveAt(i);
        // 이후 칸은 번호·자동화 이름을 다시 맞춘다(테스트·접근성 셀렉터가 위치를 본다).
        for (var k = 0; k < _choiceBoxes.Count; k++)
        {
            // Removing box 2 of 4 renumbers the old boxes 3 and 4 as ChoiceBox2 and ChoiceBox3.
            _choiceBoxes[k].PlaceholderText = $"선택지 {k + 1}";
            AutomationProperties.SetAutomationId(_choiceBoxes[k], $"ChoiceBox{k + 1}");
        }
        UpdateRemoveButtons();
        RenderKind();
        UpdatePreview();
    }

    void UpdateRemoveButtons()
    {
        foreach (var grid in ChoicesPanel.Children.OfType<Grid>())
        {
            // Children[1] is the remove button added second in AddChoiceBox; it is shown only
            // above two boxes, matching the minimum in OnRemoveChoice.
            if (grid.Children.Count > 1)
                grid.Children[1].Visibility = _choiceBoxes.Count > 2 ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Passes the raw box texts, empty ones included; UpdatePreview filters out empties, while
    /// validation and the send draft get this list as it is.
    /// </summary>
    IReadOnlyList<string> AskChoices =>
        ComposerText.AskChoices(Kind, WantsChoicesSwitch.IsOn, _choiceBoxes.Select(b => b.Text).ToList());

    /// <summary>
    /// Only for ask with the deadline switch on and a date picked: the picked day plus the picked
    /// time, stamped with the current local offset.
    /// </summary>
    DateTimeOffset? ExpiresAt =>
        Kind == "ask" && DeadlineSwitch.IsOn && DeadlineDate.Date is { } d
            ? new DateTimeOffset(d.Date + DeadlineTime.Time, DateTimeOffset.Now.Offset)
            : null;

    /// <summary>
    /// Also needs the switch to be visible, so a channel without scheduled sending always sends at
    /// once.
    /// </summary>
    DateTimeOffset? ScheduledAt =>
        ScheduleSwitch.IsOn && ScheduleSwitch.Visibility == Visibility.Visible && ScheduleDate.Date is { } d
            ? new DateTimeOffset(d.Date + ScheduleTime.Time, DateTimeOffset.Now.Offset)
            : null;

    void UpdatePreview()
    {
        // Empty choices are dropped only for the preview.
        var choices = (AskChoices ?? []).Where(c => c.Length > 0).ToList();
        Preview.Update(
            _store.Channel?.Id ?? "",
            _store.Channel?.Name ?? "",
            TitleBox.Text.Trim(),
            BodyBox.Text.Trim(),
            Attachment.ThumbImage,
            choices);
        UpdateSendEnabled();
    }

    /// <summary>
    /// Sending stays disabled during a send and whenever the store's attachment reports it cannot
    /// send.
    /// </summary>
    void UpdateSendEnabled() => IsPrimaryButtonEnabled = !_sending && _store.Attachment.CanSend;

    async void OnSendClickAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Cancelling keeps the dialog open during validation and sending; PerformSendAsync calls
        // Hide itself on success, and the deferral lasts until SubmitAsync finishes.
        args.Cancel = true;
        var deferral = args.GetDeferral();
        try { await SubmitAsync(); }
        finally { deferral.Complete(); }
    }

    async Task SubmitAsync()
    {
        ErrorBar.IsOpen = false;
        var now = DateTimeOffset.Now;
        // The first non-null error wins, so the schedule is checked only once the content passes;
        // an off choices switch is passed as free-text answering.
        var error = ComposerValidation.Validate(
            Kind, BodyBox.Text, AskChoices, ExpiresAt, !WantsChoicesSwitch.IsOn, now)
            ?? ComposerValidation.ValidateSchedule(ScheduledAt, Kind, ExpiresAt, now);
        if (error is not null) { ShowError(error); return; }

        // A link typed but not attached while the store's attachment is empty opens the bar and
        // stops here; the bar's two buttons then call PerformSendAsync directly.
        if (!_skipUnattachedCheck &&
            ComposerValidation.HasUnattachedLink(Attachment.LinkText, _store.Attachment.IsEmpty))
        {
            UnattachedBar.IsOpen = true;
            return; // 첨부 또는 그대로 발송 선택 대기
        }
        _skipUnattachedCheck = false;
        await PerformSendAsync();
    }

    async Task PerformSendAsync()
    {
        // Disables the send button and shows Busy while awaiting; finally restores both, even
        // after an exception.
        SetSending(true);
        try
        {
            var title = TitleBox.Text.Trim();
            // An empty title becomes null; the target and image URL come from the store.
            var draft = new SendDraft(
                _store.CurrentTarget, Kind, title.Length == 0 ? null : title,
                BodyBox.Text.Trim(), AskChoices, ExpiresAt, _store.Attachment.ImageUrl);
            string? error;
            // A schedule time selects ScheduleAsync; a null error string from either call means
            // success.
            if (ScheduledAt is { } at)
                error = await _store.ScheduleAsync(draft, at);
            else
                error = await _store.SendAsync(draft);
            if (error is null) Hide();
            else ShowError(error);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and replaced with a generic message, and the dialog stays
            // open.
            CrashLog.Write("composer/send", ex);
            ShowError("서버에 연결할 수 없습니다.");
        }
        finally { SetSending(false); }
    }

    async void OnAttachAndSend(object sender, RoutedEventArgs e)
    {
        UnattachedBar.IsOpen = false;
        // When AttachLink returns false nothing is sent and the dialog stays open.
        if (Attachment.AttachLink()) await PerformSendAsync();
    }

    async void OnSendWithoutLink(object sender, RoutedEventArgs e)
    {
        UnattachedBar.IsOpen = false;
        _skipUnattachedCheck = true;
        await PerformSendAsync();
    }

    void OnScheduleLocked(object sender, RoutedEventArgs e) => ScheduleLockTip.IsOpen = true;

    async void OnUpgradeGuide(TeachingTip sender, object args)
    {
        // Closes the tip before opening the upgrade link.
        sender.IsOpen = false;
        await UpgradeLink.OpenAsync();
    }

    void ShowError(string message)
    {
        ErrorBar.Message = message;
        ErrorBar.IsOpen = true;
    }

    void SetSending(bool sending)
    {
        _sending = sending;
        Busy.Visibility = sending ? Visibility.Visible : Visibility.Collapsed;
        UpdateSendEnabled();
    }

    // ── 정적 진입 ───────────────────────────────────────────────

    public static async Task ShowAsync(XamlRoot root, MyChannelStore store)
    {
        // XamlRoot is set by the object initializer after the constructor runs, which is why the
        // constructor defers reading it to Opened.
        await DialogHost.ShowAsync(new ComposerDialog(store) { XamlRoot = root });
    }
}
