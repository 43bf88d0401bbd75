/*
 * Shows one message thread from a MyChannelStore, with a composer for sending a follow-up. Bind
 * must come before Render, RenderTurns, OnSend or OnRetry, because they dereference _store with
 * the null-forgiving operator. Enter clears the per-thread fields and inputs. Render then reads
 * the store's loading, failure, continuation and turn state, and rebuilds the turn list only when
 * the turns reference or the ImageStamp fingerprint changes. The composer checkboxes go through
 * FollowUpKind to pick the follow-up kind and whether choices are sent, and OnSend passes these to
 * SendFollowUpAsync, with _sending blocking overlapping sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelsaLor.App.Services;
using TelsaLor.Core.Local;
using TelsaLor.Core.Operator;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace TelsaLor.App.Controls;

/// <summary>
/// 쪽지 스레드와 후속 쪽지 입력창. 발신한 쪽지는 오른쪽, 받은 답신은
/// 왼쪽에 놓이고, 날짜가 바뀌는 자리에는 날짜 구분선을 넣는다.
/// 이어 보낼 수 없는 스레드에서는 확인 항목 대신 잠금 안내를 보인다.
/// </summary>
public sealed partial class ChannelThreadView : UserControl
{
    MyChannelStore? _store;
    string? _messageId;
    string? _subscriptionId;
    /// <summary>
    /// Holds the turns list last drawn, compared by reference in Render; Enter sets it to null so
    /// the next Render always redraws.
    /// </summary>
    object? _renderedTurns;
    /// <summary>
    /// True while SendFollowUpAsync is pending; it keeps the send button disabled and makes OnSend
    /// return early.
    /// </summary>
    bool _sending;

    /// <summary>
    /// 스레드에 붙은 이미지 지문(-/이미지 없음, L/받는 중,
    /// R/준비됨, G/만료, T/받지 못함). 이 지문이 달라지면 그 국면에
    /// 맞는 그림을 새로 그린다. turns 참조만 비교하면 이미지 상태가
    /// 바뀌어도 다시 그려지지 않는다.
    /// </summary>
    static string ImageStamp(IReadOnlyList<TelsaLor.Core.Api.ConsoleThreadTurn> turns)
    {
        // Capacity equals the turn count because exactly one character is appended per turn.
        var sb = new System.Text.StringBuilder(turns.Count);

        foreach (var turn in turns)
        {
            // A cached image gives 'R' before any recorded failure is checked; an image with
            // neither a cached result nor a failure gives 'L'. For example, three turns with no
            // image, a loaded image and a gone image yield "-RG".
            sb.Append(string.IsNullOrEmpty(turn.Image)
                ? '-'
                : AttachmentImages.TryGet(turn.MessageId) != null
                    ? 'R'
                    : AttachmentImages.FailureOf(turn.MessageId) switch
                    {
                        ImageFetchFailure.Gone => 'G',
                        ImageFetchFailure.Transient => 'T',
                        _ => 'L',
                    });
        }

        return sb.ToString();
    }

    /// <summary>
    /// Starts empty; the first Render after Enter redraws anyway, because _renderedTurns is null.
    /// </summary>
    string _renderedImageStamp = "";

    public ChannelThreadView()
    {
        this.InitializeComponent();
    }

    public void Bind(MyChannelStore store)
    {
        _store = store;
    }

    public void Enter(string? messageId, string? subscriptionId)
    {
        _messageId = messageId;
        _subscriptionId = subscriptionId;
        // Enter only resets state and does not start loading; the caller still has to load the
        // thread and call Render.
        _renderedTurns = null;
        Turns.Children.Clear();
        DraftBox.Text = "";
        ChoiceBox.Text = "";
        ErrorText.Visibility = Visibility.Collapsed;
        // These defaults match the state OnSend restores after a successful send.
        WantsReplyCheck.IsChecked = true;
        WantsChoicesCheck.IsChecked = false;
        ClosingCheck.IsChecked = false;
    }

    public void Render()
    {
        // Requires Bind to have been called; otherwise this throws on the first member access.
        var s = _store!;

        LoadingRing.IsActive = s.ThreadLoading;
        LoadingRing.Visibility = s.ThreadLoading ? Visibility.Visible : Visibility.Collapsed;
        FailedPanel.Visibility = s.ThreadLoadFailed ? Visibility.Visible : Visibility.Collapsed;

        // A thread that cannot continue swaps the checkbox panel for the lock notice; this is the
        // same flag RenderComposerState uses to hide the choice box.
        var locked = !s.ThreadCanContinue;
        ChecksPanel.Visibility = locked ? Visibility.Collapsed : Visibility.Visible;
        LockedPanel.Visibility = locked ? Visibility.Visible : Visibility.Collapsed;

        // Composer state is refreshed on every Render, even when the turn list is left as it is.
        RenderComposerState();

        // 스레드 내용이나 이미지 상태가 바뀐 경우에만 다시 그린다. typing,
        // 폴링 등으로 불필요하게 다시 그리면 첨부 그림이 깜빡인다
        //
        // turns 가 새 배열일 때만으로는 부족하다. 첨부 그림은 받아 오기가
        // 늦게 끝나 상태가 바뀌는 경우가 있어서, turns 참조가 그대로여도 이미지
        // 상태가 달라지면 다시 그려야 한다. 아래는 스레드에 붙은 이미지의
        // 상태를 한 지문으로 묶은 것이다
        var imageStamp = ImageStamp(s.ThreadTurns);

        if (!ReferenceEquals(_renderedTurns, s.ThreadTurns) ||
            _renderedImageStamp != imageStamp)
        {
            // Both the reference and the stamp are recorded before drawing, so the next Render
            // compares against what is now on screen.
            _renderedTurns = s.ThreadTurns;
            _renderedImageStamp = imageStamp;
            RenderTurns();
        }
    }

    void RenderTurns()
    {
        // The whole list is rebuilt from scratch, including the image elements that OperatorBubble
        // recreates.
        Turns.Children.Clear();

        var turns = _store!.ThreadTurns;
        // One flag per turn, computed from the turns' CreatedAt values in order.
        var daySeparators = ResponseText.DaySeparatorFlags(turns.Select(static t => t.CreatedAt).ToList());

        for (int i = 0; i < turns.Count; i++)
        {
            var turn = turns[i];

            // The Count guard means a flag list shorter than the turns simply adds no separator
            // for the remaining turns.
            if (i < daySeparators.Count && daySeparators[i])
            {
                Turns.Children.Add(new TextBlock
                {
                    Text = ResponseText.DayLabel(turn.CreatedAt),
                    FontSize = 11,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Foreground = ThemeRes.Current["TextFillColorSecondaryBrush"] as Brush,
                });
            }

            // 발신한 쪽지는 오른쪽, 받은 답신은 왼쪽 열을 차지한다
            Turns.Children.Add(OperatorBubble(turn));

            // A turn without a reply shows only the operator bubble.
            if (turn.Reply is { } reply)
                Turns.Children.Add(RecipientBubble(reply));
        }

        // 레이아웃이 끝난 뒤 맨 아래로 스크롤한다
        DispatcherQueue.TryEnqueue(() =>
        {
            // Forces layout first so that ScrollableHeight includes the children just added before
            // ChangeView uses it.
            Scroller.UpdateLayout();
            Scroller.ChangeView(null, Scroller.ScrollableHeight, null);
        });
    }

    FrameworkElement OperatorBubble(TelsaLor.Core.Api.ConsoleThreadTurn turn)
    {
        var grid = new Grid { ColumnSpacing = 6 };
        // The star column takes the free space on the left, pushing the meta column (1) and the
        // bubble column (2) to the right edge.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 40 });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var meta = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, VerticalAlignment = VerticalAlignment.Bottom };
        // The status text and its brush depend only on whether ReadAt is null.
        meta.Children.Add(new TextBlock
        {
            Text = turn.ReadAt == null ? "전달됨" : "읽음",
            FontSize = 10,
            FontWeight = Microsoft.UI.Text.FontWeights.Bold,
            Foreground = ThemeRes.Current[turn.ReadAt == null ? "TextFillColorSecondaryBrush" : "AccentTextFillColorPrimaryBrush"] as Brush,
        });
        meta.Children.Add(new TextBlock
        {
            Text = turn.CreatedAt.LocalDateTime.ToString("HH:mm"),
            FontSize = 10,
            Foreground = ThemeRes.Current["TextFillColorSecondaryBrush"] as Brush,
        });
        Grid.SetColumn(meta, 1);
        grid.Children.Add(meta);

        var content = new StackPanel { Spacing = 6 };

        var text = new TextBlock { Text = turn.Body, TextWrapping = TextWrapping.Wrap };
        AutomationProperties.SetAutomationId(text, "OperatorTurn-" + turn.MessageId);
        content.Children.Add(text);

        // 첨부가 있을 때만 이미지 영역을 만들고 받아 오기를 시작한다.
        // 받아 오지 못했으면 그 사유에 맞는 안내 띠를 보인다.
        if (!string.IsNullOrEmpty(turn.Image))
        {
            // Called on every redraw of a turn that has an image.
            AttachmentImages.Ensure(turn.MessageId, turn.Image);

            // A recorded failure replaces the image box with a band whose retry action calls Retry
            // for this message id.
            if (AttachmentImages.FailureOf(turn.MessageId) is { } failure)
                content.Children.Add(
                    ImageBands.Build(failure, () => AttachmentImages.Retry(turn.MessageId)));
            else
                content.Children.Add(new Border
                {
                    MaxWidth = 260,
                    Height = 160,
                    CornerRadius = new CornerRadius(6),
                    Background = ThemeRes.Current["SubtleFillColorSecondaryBrush"] as Brush,
                    // 다시 그릴 때 이미 받아 둔 그림이 있으면 그대로 보여 준다
                    Child = new Image
                    {
                        Source = AttachmentImages.TryGet(turn.MessageId),
                        Stretch = Stretch.Uniform,
                    },
                });
        }

        // Chips are drawn only for a non-empty choice list; null or empty shows none.
        if (turn.Choices is { Count: > 0 } choices)
        {
            var chips = new WrapPanel { HorizontalSpacing = 6, VerticalSpacing = 6 };
            foreach (var turnChoice in choices)
            {
                // A chip is selected when the reply's choice string equals its text exactly.
                var selected = turn.Reply?.Choice == turnChoice;
                var chipBorder = new Border
                {
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(8, 2, 8, 2),
                    BorderThickness = new Thickness(1),
                    Background = selected
                        ? ThemeRes.Current["AccentFillColorDefaultBrush"] as Brush
                        : new SolidColorBrush(Microsoft.UI.Colors.Transparent),
                    BorderBrush = ThemeRes.Current["AccentFillColorDefaultBrush"] as Brush,
                    Opacity = turn.Reply?.Choice == null || selected ? 1 : 0.4,
                };
                var label = new TextBlock
                {
                    Text = turnChoice,
                    FontSize = 11,
                    FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
                    Foreground = ThemeRes.Current[selected ? "TextOnAccentFillColorPrimaryBrush" : "TextFillColorPrimaryBrush"] as Brush,
                };
                if (selected)
                {
                    var check = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
                    // Only the selected chip gets the icon, placed before its label in a
                    // horizontal panel.
                    check.Children.Add(Icons.IconLabel.Icon(
                        "M17.3299 4.5689C17.5666 4.8201 17.5549 5.2156 17.3036 5.4524L7.3914 14.7948C7.0947 15.0744 6.6289 15.0657 6.3427 14.7754L2.9923 11.3749C2.75 11.1291 2.753 10.7333 2.9988 10.4911C3.2447 10.2488 3.6404 10.2517 3.8827 10.4976L6.8899 13.5497L16.4464 4.5427C16.6975 4.306 17.0931 4.3177 17.3299 4.5689Z",
                        10,
                        ThemeRes.Current["TextOnAccentFillColorPrimaryBrush"] as Brush));
                    check.Children.Add(label);
                    chipBorder.Child = check;
                }
                else
                    chipBorder.Child = label;
                chips.Children.Add(chipBorder);
            }
            content.Children.Add(chips);
        }

        var bubble = new Border
        {
            MaxWidth = 460,
            Padding = new Thickness(12, 9, 12, 9),
            CornerRadius = new CornerRadius(12, 12, 3, 12),
            Background = ThemeRes.Current["KindNoticeBackgroundBrush"] as Brush,
            Child = content,
        };
        Grid.SetColumn(bubble, 2);
        grid.Children.Add(bubble);
        return grid;
    }

    FrameworkElement RecipientBubble(TelsaLor.Core.Api.ConsoleThreadReply reply)
    {
        var grid = new Grid { ColumnSpacing = 6 };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        // This mirrors OperatorBubble: bubble in column 0, time in column 1, and a star column 2
        // that pushes them to the left.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 40 });

        var bubble = new Border
        {
            MaxWidth = 460,
            Padding = new Thickness(12, 9, 12, 9),
            CornerRadius = new CornerRadius(12, 12, 12, 3),
            Background = ThemeRes.Current["SubtleFillColorSecondaryBrush"] as Brush,
            BorderThickness = new Thickness(1),
            BorderBrush = ThemeRes.Current["CardStrokeColorDefaultBrush"] as Brush,
            Child = new TextBlock
            {
                Text = reply.Body ?? reply.Choice ?? "",
                TextWrapping = TextWrapping.Wrap,
            },
        };
        AutomationProperties.SetAutomationId(bubble.Child, "RecipientReply");
        grid.Children.Add(bubble);

        var timeText = new TextBlock
        {
            Text = reply.CreatedAt.LocalDateTime.ToString("HH:mm"),
            FontSize = 10,
            VerticalAlignment = VerticalAlignment.Bottom,
            Foreground = ThemeRes.Current["TextFillColorSecondaryBrush"] as Brush,
        };
        Grid.SetColumn(timeText, 1);
        grid.Children.Add(timeText);
        return grid;
    }

    void RenderComposerState()
    {
        var locked = !_store!.ThreadCanContinue;
        var closing = ClosingCheck.IsChecked == true;
        var wantsReply = WantsReplyCheck.IsChecked == true;

        // Closing disables the reply checkbox, and choices further require a reply to be wanted.
        WantsReplyCheck.IsEnabled = !closing;
        WantsChoicesCheck.IsEnabled = !closing && wantsReply;

        // Choices are shown only if the thread is not locked, FollowUpKind allows them and the
        // checkbox is checked; OnSend applies the same rule when building the list.
        var showChoices = !locked && FollowUpKind.AllowsChoices(wantsReply, closing, locked)
            && WantsChoicesCheck.IsChecked == true;
        ChoiceBox.Visibility = showChoices ? Visibility.Visible : Visibility.Collapsed;

        // A draft that is only whitespace keeps the button disabled, matching the trim check in
        // OnSend.
        SendButton.IsEnabled = !_sending && DraftBox.Text.Trim().Length > 0;
    }

    void OnDraftChanged(object sender, TextChangedEventArgs e) => RenderComposerState();

    void OnEmojiPicked(object? sender, string emoji)
    {
        EmojiInsert.Into(DraftBox, emoji);
    }

    /// <summary>
    /// 이모지 팔레트 전체를 연 뒤에는 입력 칸으로 포커스를 돌려준다.
    /// </summary>
    void OnEmojiFullPalette(object? sender, EventArgs e)
    {
        DraftBox.Focus(FocusState.Programmatic);
    }

    void OnCheckChanged(object sender, RoutedEventArgs e) => RenderComposerState();

    /// <summary>
    /// 종료하는 후속은 답신과 선택지를 만들지 않으므로 두 확인을 끈다.
    /// 종료를 풀면 답신 받기를 다시 켠다.
    /// </summary>
    void OnClosingChanged(object sender, RoutedEventArgs e)
    {
        if (ClosingCheck.IsChecked == true)
        {
            WantsReplyCheck.IsChecked = false;
            WantsChoicesCheck.IsChecked = false;
        }
        else
            WantsReplyCheck.IsChecked = true;

        // Re-evaluates enable states after the checkboxes have been changed programmatically.
        RenderComposerState();
    }

    void OnLocked(object sender, RoutedEventArgs e)
    {
        ThreadLockTip.IsOpen = true;
    }

    /// <summary>
    /// 잠긴 스레드 안내에서 업그레이드 안내를 연다.
    /// </summary>
    async void OnUpgradeGuide(TeachingTip sender, object args)
    {
        sender.IsOpen = false;
        await UpgradeLink.OpenAsync();
    }

    async void OnSend(object sender, RoutedEventArgs e)
    {
        var text = DraftBox.Text.Trim();

        // This repeats the button's enable rule, in case the handler runs while a send is pending
        // or the draft is blank.
        if (text.Length == 0 || _sending)
            return;

        var locked = !_store!.ThreadCanContinue;
        var wantsReply = WantsReplyCheck.IsChecked == true;
        var closing = ClosingCheck.IsChecked == true;
        // The kind is resolved from the checkbox state at the moment of sending, not from an
        // earlier render.
        var kind = FollowUpKind.Resolve(wantsReply, closing, locked);
        // Entries are comma-separated, trimmed and stripped of blanks. For example, " yes, no ,,"
        // becomes ["yes","no"]. The result is null when choices are not allowed or unchecked, but
        // an empty list if they are checked and the box holds only separators.
        List<string>? choices = FollowUpKind.AllowsChoices(wantsReply, closing, locked)
            && WantsChoicesCheck.IsChecked == true
                ? ChoiceBox.Text.Split(',')
                    .Select(static c => c.Trim())
                    .Where(static c => c.Length > 0)
                    .ToList()
                : null;

        // The flag is set before RenderComposerState so that the button is disabled during the
        // await.
        _sending = true;
        SendButton.Content = "보내는 중";
        RenderComposerState();
        ErrorText.Visibility = Visibility.Collapsed;

        try
        {
            var error = await _store!.SendFollowUpAsync(kind, text, choices);

            // A null result means success, and the composer returns to its default state; on error
            // the draft is kept so it can be resent.
            if (error == null)
            {
                DraftBox.Text = "";
                ChoiceBox.Text = "";
                WantsChoicesCheck.IsChecked = false;
                ClosingCheck.IsChecked = false;
                WantsReplyCheck.IsChecked = true;
            }
            else
            {
                ErrorText.Text = error;
                ErrorText.Visibility = Visibility.Visible;
            }
        }
        finally
        {
            // Runs even if SendFollowUpAsync throws, so the button is never left disabled; the
            // exception itself is not caught here.
            _sending = false;
            SendButton.Content = "보내기";
            RenderComposerState();
        }
    }

    async void OnRetry(object sender, RoutedEventArgs e)
    {
        // Does nothing unless Enter supplied both ids.
        if (_messageId is { } id && _subscriptionId is { } sub)
            await _store!.LoadThreadAsync(id, sub);
    }

    /// <summary>
    /// 대화 폭을 넓은 창에서도 720px 이내로 유지한다.
    /// </summary>
    void OnScrollerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The width is clamped to the range 0–720. For example, a 1000px scroller gives 720, and
        // 500px gives 500.
        RootPanel.Width = Math.Max(0, Math.Min(e.NewSize.Width, 720));
    }
}
