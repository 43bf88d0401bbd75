/*
 * Paints the response screen for one sent message from the state held in a MyChannelStore: the
 * message card, the tally with its progress bar, the per-choice distribution, the filter chips and
 * one row per recipient. Bind must run before Enter, Render or any handler, because they all read
 * _store. Enter records the message id, clears the render caches and starts loading thread
 * summaries. Render shows a loading ring until both the detail and the stats exist, then calls the
 * three section painters in turn. Those painters compare the store's current objects by reference
 * with the ones they last drew and rebuild child elements only when these differ. The button
 * handlers pass the message id or a row's subscription id back to the store.
 */
using TelsaLor.App.Icons;
using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using System.Collections.Generic;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace TelsaLor.App.Controls;

/// Response view for one-way and ask cards.
public sealed partial class ChannelResponseView : UserControl
{
    /// <summary>
    /// Assigned only by Bind. Until then it is null, and Enter, Render and the handlers would throw
    /// when they dereference it.
    /// </summary>
    private MyChannelStore _store = null!;
    /// <summary>
    /// Set by Enter. The remind, resend, CSV and chat handlers do nothing while it is null.
    /// </summary>
    private string? _messageId;
    /// <summary>
    /// These caches hold the objects that were last drawn, and they are compared with
    /// ReferenceEquals. A new object with equal contents therefore still forces a rebuild, while a
    /// change made inside the same instance is not picked up.
    /// </summary>
    private object? _renderedRecipients;
    private object? _renderedSummaries;
    private IReadOnlySet<string>? _renderedUnseen;
    private object? _renderedStats;
    private object? _renderedChipStats;
    private string? _renderedFilter;
    /// <summary>
    /// The failure whose retry band is on screen now. The band is rebuilt only when a different
    /// failure value arrives. Enter does not clear this field, unlike the other caches.
    /// </summary>
    private ImageFetchFailure? _renderedBand;

    public ChannelResponseView() => InitializeComponent();

    public void Bind(MyChannelStore store) => _store = store;

    /// (Re)entering the mode resets the cached render state so the next
    /// Render() paints fresh data instead of comparison-skipping.
    public void Enter(string messageId)
    {
        // Clearing every cache makes the next Render rebuild the chips, the distribution and the
        // rows even if the store still holds the same objects.
        _messageId = messageId;
        _renderedRecipients = null;
        _renderedSummaries = null;
        _renderedUnseen = null;
        _renderedStats = null;
        _renderedChipStats = null;
        _renderedFilter = null;
        // The task is discarded, so Enter returns before the summaries arrive. A later Render call
        // draws them once the store holds them.
        _ = _store.LoadThreadSummariesAsync(messageId);
    }

    /// <summary>
    /// Plain texts and visibilities are rewritten on every call. Only the distribution, the chips,
    /// the recipient rows and the image band are guarded by the reference caches.
    /// </summary>
    public void Render()
    {
        var s = _store;
        ErrorText.Text = s.ErrorMessage ?? "";
        ErrorText.Visibility = s.ErrorMessage == null ? Visibility.Collapsed : Visibility.Visible;

        var detail = s.ResponseDetail;
        var st = s.ResponseStats;
        // Both the detail and the stats are needed, because every section reads them. If either is
        // missing, the body stays hidden and nothing below runs.
        if (detail == null || st == null)
        {
            LoadingRing.IsActive = true;
            LoadingRing.Visibility = Visibility.Visible;
            BodyPanel.Visibility = Visibility.Collapsed;
            return;
        }

        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;
        BodyPanel.Visibility = Visibility.Visible;

        // The time is read once so that the expiry check, the remind rule and the share rule in
        // RenderResult all use the same instant.
        var now = DateTimeOffset.Now;
        RenderMessage(detail, st);
        RenderResult(detail, st, now);
        RenderRecipients(detail, st);
    }

    private void RenderMessage(ConsoleMessageDetail d, ResponseStats st)
    {
        // Only the exact string "ask" counts as an ask card. Any other kind is drawn in the
        // one-way style, with a transparent pill and a stroke border.
        var ask = d.Kind == "ask";
        KindText.Text = ResponseText.KindPill(d.Kind);
        KindPill.Background = ask ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"] : new SolidColorBrush(Colors.Transparent);
        KindPill.BorderBrush = ask ? new SolidColorBrush(Colors.Transparent) : (Brush)ThemeRes.Current["ControlStrokeColorDefaultBrush"];
        KindText.Foreground = (Brush)ThemeRes.Current[ask ? "TextOnAccentFillColorPrimaryBrush" : "TextFillColorSecondaryBrush"];

        // Shows the creation time in local time in Korean date form, followed by the recipient
        // total from ResponseText.Total.
        MetaText.Text = $"{d.CreatedAt.LocalDateTime:yyyy년 M월 d일 HH:mm} · 수신 {ResponseText.Total(st)}명";
        var title = d.Title?.Trim() ?? "";
        TitleText.Text = title;
        // Trim makes a whitespace-only title count as empty, and an empty title collapses the
        // title line.
        TitleText.Visibility = title.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
        BodyText.Text = d.Body;

        // Unlike the distribution, the choice chips are rebuilt on every Render. They are shown
        // only for ask cards that have at least one choice; for other kinds they are still built
        // but stay collapsed.
        ChoiceChips.Children.Clear();
        ChoiceChips.Visibility = ask && d.Choices?.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        foreach (var c in d.Choices ?? Array.Empty<string>())
            ChoiceChips.Children.Add(new Border
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(9, 2, 9, 2),
                BorderThickness = new Thickness(1),
                BorderBrush = (Brush)ThemeRes.Current["ControlStrokeColorDefaultBrush"],
                Child = new TextBlock { Text = c, FontSize = 11, Foreground = (Brush)ThemeRes.Current["TextFillColorSecondaryBrush"] },
            });

        // The attachment has three states. With no image, both the button and the band are hidden.
        // A failed fetch shows the retry band. Otherwise the image button shows whatever TryGet
        // returns.
        if (!string.IsNullOrEmpty(d.Image))
        {
            // Ensure runs on every Render, keyed by the message id, before the failure and the
            // image are looked up.
            AttachmentImages.Ensure(d.Id, d.Image);
            if (AttachmentImages.FailureOf(d.Id) is { } failure)
            {
                ImageButton.Visibility = Visibility.Collapsed;
                // The band, with its retry callback, is rebuilt only when the failure value
                // changes, so repeated Render calls keep the same band element.
                if (_renderedBand != failure)
                {
                    _renderedBand = failure;
                    AttachBandHost.Content = ImageBands.Build(failure,
                        () => AttachmentImages.Retry(d.Id));
                }
                AttachBandHost.Visibility = Visibility.Visible;
            }
            else
            {
                // Clearing the cache means that if the same failure comes back after a success,
                // the band is built again instead of being skipped.
                _renderedBand = null;
                AttachBandHost.Visibility = Visibility.Collapsed;
                AttachedImage.Source = AttachmentImages.TryGet(d.Id);
                ImageButton.Visibility = Visibility.Visible;
            }
        }
        else
        {
            _renderedBand = null;
            ImageButton.Visibility = Visibility.Collapsed;
            AttachBandHost.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Texts, the progress bar and the button states update on every call. The per-choice rows are
    /// rebuilt only when the stats object is new.
    /// </summary>
    private void RenderResult(ConsoleMessageDetail d, ResponseStats st, DateTimeOffset now)
    {
        var ask = d.Kind == "ask";
        var total = ResponseText.Total(st);
        var done = ResponseText.Done(d.Kind, st);
        var pending = ResponseText.Pending(st);
        var expired = ResponseText.IsExpired(d, now);

        VerdictText.Text = MyChannelLogic.VerdictLine(d.Kind, st, total);
        ProgressText.Text = $"{done} / {total}";
        ProgressLabel.Text = ask ? "명 응답" : "명 읽음";
        // Only ask cards with an ExpiresAt value get deadline text. An expired card reads "· 마감됨";
        // otherwise the text shows the local month, day and time.
        DeadlineText.Text = ask && d.ExpiresAt is { } e ? (expired ? "· 마감됨" : $"· {e.LocalDateTime:M월 d일 HH:mm} 마감") : "";
        // The hint appears only on an open ask card that still has someone pending. With 3 pending
        // it reads "3명이 답하면 확정할 수 있습니다".
        PendingHint.Text = ask && pending > 0 && !expired ? $"{pending}명이 답하면 확정할 수 있습니다" : "";

        // Star widths split the bar in proportion. With done 3 and total 5, the columns are 3* and
        // 2*, so 60% is filled. If done exceeds total, Math.Max keeps the rest column at 0.
        BarDone.Width = new GridLength(done, GridUnitType.Star);
        BarRest.Width = new GridLength(Math.Max(0, total - done), GridUnitType.Star);

        // Rows are built from st.Choices only when a new stats instance arrives. The visibility
        // line after the block still runs on every call.
        if (!ReferenceEquals(_renderedStats, st))
        {
            _renderedStats = st;
            Distribution.Children.Clear();
            foreach (var c in st.Choices)
            {
                var row = new StackPanel { Spacing = 3 };
                var fit = new FitPanel { Spacing = 6 };
                fit.Children.Add(new TextBlock { Text = c.Label, TextTrimming = TextTrimming.CharacterEllipsis, Tag = "fit" });
                fit.Children.Add(new TextBlock { Text = c.Count.ToString(), FontWeight = FontWeights.Bold, FontFamily = new FontFamily("Consolas") });
                row.Children.Add(fit);
                var track = new Border
                {
                    Height = 8,
                    CornerRadius = new CornerRadius(4),
                    Background = (Brush)ThemeRes.Current["SubtleFillColorSecondaryBrush"],
                };
                var bar = new Grid();
                // Each choice bar is scaled against the total number of recipients, not against
                // the number of answers. A count of 2 out of 8 gives columns of 2* and 6*, which
                // is a quarter of the track.
                bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(c.Count, GridUnitType.Star) });
                bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(0, total - c.Count), GridUnitType.Star) });
                bar.Children.Add(new Border
                {
                    CornerRadius = new CornerRadius(4),
                    MinWidth = 3,
                    Background = c.Index == 0 ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"] : (Brush)ThemeRes.Current["TextFillColorTertiaryBrush"],
                });
                track.Child = bar;
                row.Children.Add(track);
                Distribution.Children.Add(row);
            }
        }
        Distribution.Visibility = ask && st.Choices.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        FreeTextCount.Text = $"자유 응답 {st.FreeTextCount}건";
        FreeTextCount.Visibility = st.FreeTextCount > 0 ? Visibility.Visible : Visibility.Collapsed;

        RemindButton.Visibility = ask ? Visibility.Visible : Visibility.Collapsed;
        // Whether the buttons are enabled, and the share tooltip, come from ResponseText rules
        // evaluated at the same captured time.
        RemindButton.IsEnabled = ResponseText.CanRemind(d, st, now);
        ToolTipService.SetToolTip(RemindButton, expired ? "마감이 지났습니다" : "미응답 구성원에게만 공지를 보냅니다");

        ResultShareButton.Visibility = ask ? Visibility.Visible : Visibility.Collapsed;
        ResultShareButton.IsEnabled = ResponseText.CanShareResult(d, st, now);
        ToolTipService.SetToolTip(ResultShareButton, ResponseText.ShareResultTip(d, st, now));
    }

    private void RenderRecipients(ConsoleMessageDetail d, ResponseStats st)
    {
        var s = _store;
        // The chips are rebuilt when the stats object changes, when the store's filter differs
        // from the one last drawn, or when the panel is empty, as it is on the first paint.
        if (!ReferenceEquals(_renderedChipStats, st)
            || _renderedFilter != s.RecipientFilter
            || FilterChips.Children.Count == 0)
        {
            _renderedChipStats = st;
            _renderedFilter = s.RecipientFilter;
            FilterChips.Children.Clear();
            // Filter keys: null means all, "choice:{Index}" selects one choice, and "none" selects
            // recipients who have not answered. Only ask cards get the choice and no-answer chips.
            AddChip(null, "전체", "FilterAll");
            if (d.Kind == "ask")
            {
                foreach (var c in st.Choices)
                    AddChip($"choice:{c.Index}", $"{c.Label} {c.Count}", $"FilterChoice{c.Index}");
                AddChip("none", "미응답", "FilterNone", warn: true);
            }
        }

        // Rows are rebuilt only when the recipient list, the thread summaries or the unseen set is
        // a different instance from the one last drawn.
        if (ReferenceEquals(_renderedRecipients, s.Recipients)
            && ReferenceEquals(_renderedSummaries, s.ThreadSummaries)
            && ReferenceEquals(_renderedUnseen, s.UnseenRecipients))
            return;
        _renderedRecipients = s.Recipients;
        _renderedSummaries = s.ThreadSummaries;
        _renderedUnseen = s.UnseenRecipients;

        RecipientRows.Children.Clear();
        NoRecipientsText.Visibility = s.Recipients.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        foreach (var r in s.Recipients)
            RecipientRows.Children.Add(BuildRecipientRow(
                r, s.SummaryFor(r.SubscriptionId), s.UnseenRecipients.Contains(r.Id)));
    }

    /// <summary>
    /// A chip is checked and bold when the store's current filter equals its key, with null
    /// matching the all chip. The warning colour is applied only while the chip is not active.
    /// </summary>
    private void AddChip(string? filter, string label, string id, bool warn = false)
    {
        var active = _store.RecipientFilter == filter;
        var chip = new ToggleButton
        {
            Content = label,
            Tag = filter ?? "",
            IsChecked = active,
            Padding = new Thickness(10, 3, 10, 3),
            CornerRadius = new CornerRadius(12),
            FontSize = 11,
            FontWeight = active ? FontWeights.Bold : FontWeights.Normal,
        };
        if (warn && !active) chip.Foreground = (Brush)ThemeRes.Current["WarningTextBrush"];
        AutomationProperties.SetAutomationId(chip, id);
        // A handler is attached to each new chip. The old chips leave with
        // FilterChips.Children.Clear when the set is rebuilt.
        chip.Click += OnChipClick;
        FilterChips.Children.Add(chip);
    }

    /// <summary>
    /// The all chip stores "" in Tag because the filter is null. The pattern maps an empty or
    /// non-string tag back to null before calling the store.
    /// </summary>
    private async void OnChipClick(object sender, RoutedEventArgs e)
    {
        if (sender is ToggleButton chip)
            await _store.ApplyRecipientFilterAsync(chip.Tag as string is { Length: > 0 } f ? f : null);
    }

    /// <summary>
    /// Builds a five-column row: avatar, name, a star-width status column, the turn badge and the
    /// chat button. The last two exist only when a thread and a subscription id are both present.
    /// </summary>
    private FrameworkElement BuildRecipientRow(
        ConsoleRecipient r, ConsoleThreadSummary? thread, bool unseen)
    {
        var name = ResponseText.DisplayName(r);
        // A recipient with neither an owner display name nor an external id gets its name in the
        // secondary colour.
        var placeholder = string.IsNullOrEmpty(r.OwnerDisplayName) && string.IsNullOrEmpty(r.ExternalId);

        var row = new Grid
        {
            ColumnSpacing = 10,
            Padding = new Thickness(0, 6, 0, 6),
            BorderThickness = new Thickness(0, 0, 0, 1),
            BorderBrush = (Brush)ThemeRes.Current["DividerStrokeColorDefaultBrush"],
        };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var avatar = new Grid { Width = 26, Height = 26, VerticalAlignment = VerticalAlignment.Center };
        avatar.Children.Add(new Border
        {
            CornerRadius = new CornerRadius(6.5),
            Background = AvatarBrushes.Pastel(Avatar.ColorFor(r.Id)),
            Child = new TextBlock
            {
                Text = Avatar.InitialOf(name),
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 0x3F, 0x3F, 0x46)),
            },
        });
        if (unseen)
        {
            var dot = new Border
            {
                Width = 9,
                Height = 9,
                CornerRadius = new CornerRadius(4.5),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, -2, -2, 0),
                BorderThickness = new Thickness(1.5),
                Background = (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"],
                BorderBrush = (Brush)ThemeRes.Current["CardBackgroundFillColorDefaultBrush"],
            };
            // The invisible zero-width text gives the dot a child element that can carry an
            // automation id and the accessible name "새 응답", without showing any text.
            dot.Child = new TextBlock { Text = "\u200B", FontSize = 1, Opacity = 0 };
            AutomationProperties.SetAutomationId(dot.Child, "UnseenDot");
            AutomationProperties.SetName(dot.Child, "새 응답");
            avatar.Children.Add(dot);
        }
        row.Children.Add(avatar);

        var nameText = new TextBlock
        {
            Text = name,
            FontWeight = FontWeights.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = (Brush)ThemeRes.Current[placeholder ? "TextFillColorSecondaryBrush" : "TextFillColorPrimaryBrush"],
        };
        AutomationProperties.SetAutomationId(nameText, "recipient-" + r.Id);
        Grid.SetColumn(nameText, 1);
        row.Children.Add(nameText);

        TextBlock stat;
        // A thread summary takes precedence. Its preview line is green unless ResponseText reports
        // that there is no reply. Without a thread, the recipient's own status is shown instead.
        if (thread != null)
        {
            var (line, none) = ResponseText.ThreadPreview(thread);
            stat = new TextBlock
            {
                Text = line,
                FontSize = 12,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = (Brush)ThemeRes.Current[none ? "TextFillColorSecondaryBrush" : "SuccessTextBrush"],
            };
        }
        else
        {
            // The tone picks the brush: Good is success, Warn is warning, Bad is critical, and any
            // other tone falls back to secondary text.
            var (line, tone) = ResponseText.RecipientStatus(r);
            stat = new TextBlock
            {
                Text = line,
                FontSize = 12,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = (Brush)ThemeRes.Current[
                    tone == StatusTone.Good ? "SuccessTextBrush"
                        : tone == StatusTone.Warn ? "WarningTextBrush"
                        : tone == StatusTone.Bad ? "SystemFillColorCriticalBrush"
                        : "TextFillColorSecondaryBrush"],
            };
        }
        stat.VerticalAlignment = VerticalAlignment.Center;
        stat.HorizontalAlignment = HorizontalAlignment.Right;
        AutomationProperties.SetAutomationId(stat, "RecipientStatus");
        Grid.SetColumn(stat, 2);
        row.Children.Add(stat);

        // The badge and the chat button need both a thread summary and a SubscriptionId, because
        // the id becomes the button's Tag that OnChatClick reads back.
        if (thread != null && r.SubscriptionId is { } sid)
        {
            // The "mine" state gets accent colours on the badge and the accent button style, and
            // uses the tooltip "대화" instead of "대화 보기".
            var mine = thread.State == "mine";
            var badge = new Border
            {
                CornerRadius = new CornerRadius(9),
                Padding = new Thickness(7, 1, 7, 1),
                VerticalAlignment = VerticalAlignment.Center,
                Background = mine ? (Brush)ThemeRes.Current["AccentFillColorDefaultBrush"] : (Brush)ThemeRes.Current["SubtleFillColorSecondaryBrush"],
                Child = new TextBlock
                {
                    Text = ResponseText.TurnBadge(thread.State),
                    FontSize = 10,
                    FontWeight = FontWeights.Bold,
                    Foreground = (Brush)ThemeRes.Current[mine ? "TextOnAccentFillColorPrimaryBrush" : "TextFillColorSecondaryBrush"],
                },
            };
            Grid.SetColumn(badge, 3);
            row.Children.Add(badge);

            var tip = mine ? "대화" : "대화 보기";
            var chat = new Button
            {
                Content = IconLabel.Create(
                    "M17.2742 6.7847C18.2005 8.0324 18.75 9.5766 18.75 11.25C18.75 12.5269 18.4262 13.7282 17.8626 14.7815L18.728 17.9602C18.7886 18.1825 18.7221 18.4207 18.5547 18.5791C18.3872 18.7374 18.1459 18.7911 17.9273 18.7183L14.9976 17.7405C13.8944 18.379 12.6159 18.75 11.25 18.75C9.5776 18.75 8.0333 18.2021 6.7859 17.2766C7.4176 17.4221 8.075 17.5 8.75 17.5C9.2118 17.5 9.665 17.4627 10.1075 17.3937C10.478 17.4622 10.8597 17.5 11.25 17.5C12.4801 17.5 13.6254 17.1441 14.5924 16.5308C14.7625 16.4229 14.9372 16.4244 15.1245 16.4649L17.2156 17.1619L16.5906 14.8706C16.5466 14.709 16.5697 14.5356 16.6541 14.3909C17.1916 13.4682 17.5 12.396 17.5 11.25C17.5 10.8596 17.4622 10.478 17.3939 10.1074C17.4627 9.665 17.5 9.2118 17.5 8.75C17.5 8.0739 17.4194 7.4167 17.2742 6.7847ZM8.75 1.25C12.8921 1.25 16.25 4.6079 16.25 8.75C16.25 12.8921 12.8921 16.25 8.75 16.25C7.3841 16.25 6.1057 15.879 5.0025 15.2405L2.0728 16.2183C1.8542 16.2911 1.6128 16.2374 1.4453 16.0791C1.278 15.9207 1.2115 15.6825 1.272 15.4603L2.1375 12.2815C1.5738 11.2283 1.25 10.0269 1.25 8.75C1.25 4.6079 4.6079 1.25 8.75 1.25ZM8.75 2.5C5.2983 2.5 2.5 5.2982 2.5 8.75C2.5 9.896 2.8084 10.9682 3.346 11.8909C3.4303 12.0356 3.4535 12.209 3.4095 12.3706L2.7845 14.6619L4.8755 13.9649C5.0629 13.9244 5.2376 13.9229 5.4078 14.0308C6.3746 14.6441 7.5199 15 8.75 15C12.2018 15 15 12.2018 15 8.75C15 5.2982 12.2018 2.5 8.75 2.5Z",
                    tip, 13, 11),
                Padding = new Thickness(10, 3, 10, 3),
                Tag = sid,
                VerticalAlignment = VerticalAlignment.Center,
            };
            AutomationProperties.SetName(chat, tip);
            if (mine) chat.Style = (Style)ThemeRes.Current["AccentButtonStyle"];
            AutomationProperties.SetAutomationId(chat, "ChatButton-" + sid);
            chat.Click += OnChatClick;
            Grid.SetColumn(chat, 4);
            row.Children.Add(chat);
        }

        return row;
    }

    private void OnChatClick(object sender, RoutedEventArgs e)
    {
        // Opens a thread only when the button carries a string subscription id and a message has
        // been entered.
        if (sender is FrameworkElement fe && fe.Tag is string sid && _messageId is { } mid)
            _store.OpenThread(mid, sid);
    }

    private void OnRemind(object sender, RoutedEventArgs e)
    {
        if (_messageId != null) _store.OpenRemind(_messageId);
    }

    /// <summary>
    /// Unlike the other handlers, this one does not depend on _messageId.
    /// </summary>
    private void OnResultShare(object sender, RoutedEventArgs e) => _store.OpenResultShare();

    private void OnResend(object sender, RoutedEventArgs e)
    {
        // The task is discarded, so the click returns at once.
        if (_messageId != null) _ = _store.OpenComposerResendingAsync(_messageId);
    }

    private void OnCopySummary(object sender, RoutedEventArgs e)
    {
        // When the store has no summary line, nothing is copied and no toast is shown.
        if (_store.ResponseSummaryLine is not { } line) return;
        var pkg = new DataPackage();
        pkg.SetText(line);
        Clipboard.SetContent(pkg);
        _store.ShowToast("결과 요약을 복사했습니다");
    }

    /// <summary>
    /// The save location is picked first and the CSV is fetched only after that, so cancelling the
    /// picker downloads nothing. Any exception is logged and reported by a toast, which keeps it
    /// from escaping this async void handler.
    /// </summary>
    private async void OnCsv(object sender, RoutedEventArgs e)
    {
        if (_messageId is not { } id) return;
        try
        {
            var picker = new FileSavePicker
            {
                SuggestedStartLocation = PickerLocationId.DocumentsLibrary,
                SuggestedFileName = $"recipients-{id[..Math.Min(8, id.Length)]}.csv",
            };
            picker.FileTypeChoices.Add("CSV", [".csv"]);
            // The picker is tied to the app's window handle before it is shown.
            WinRT.Interop.InitializeWithWindow.Initialize(picker, App.WindowHandle);
            var file = await picker.PickSaveFileAsync();
            if (file == null) return;
            var csv = await _store.CsvAsync(id);
            if (csv == null) { _store.ShowToast("CSV를 받지 못했습니다"); return; }
            // The write is bracketed by DeferUpdates and CompleteUpdatesAsync on the same file, so
            // the file is written and completed as one update.
            CachedFileManager.DeferUpdates(file);
            await FileIO.WriteBytesAsync(file, csv);
            await CachedFileManager.CompleteUpdatesAsync(file);
            _store.ShowToast("CSV를 저장했습니다");
        }
        catch (Exception ex)
        {
            CrashLog.Write("response/csv", ex);
            _store.ShowToast("CSV를 저장하지 못했습니다");
        }
    }

    private async void OnImageClick(object sender, RoutedEventArgs e)
    {
        // Only an image string that parses as an absolute URI is launched; anything else is
        // ignored.
        if (_store.ResponseDetail?.Image is not { } url || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return;
        await Windows.System.Launcher.LaunchUriAsync(uri);
    }

    private void OnScrollerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Caps the content width at 760 while following narrower viewports: a width of 1000 gives
        // 760, and a width of 500 gives 500.
        RootPanel.Width = Math.Max(0, Math.Min(e.NewSize.Width, 760));
    }
}
