using TelsaLor.App.Controls;
using TelsaLor.App.Dialogs;
using TelsaLor.App.Services;
using TelsaLor.App.ViewModels;
using TelsaLor.Core.Local;
using TelsaLor.Core.Sync;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace TelsaLor.App.Pages;

/// <summary>
/// 한 앱의 인박스 채팅 화면지니.
/// </summary>
public sealed partial class InboxPage : Page
{
    /// <summary>
    /// Taken from the navigation parameter. It is null when the parameter is not a string, and then
    /// Reload finds no subscription and asks the feed for a null app.
    /// </summary>
    private string? _appId;
    /// <summary>
    /// Holds the subscription id seen by the last Reload. Reload uses it to clear EndedError only
    /// when the subscription changes, and unsubscribe uses it as its target.
    /// </summary>
    private string? _subscriptionId;

    public InboxPage()
    {
        InitializeComponent();
    }

    public string ChannelName { get; private set; } = "";
    public string ChannelSub { get; private set; } = "";
    public string ChannelInitial { get; private set; } = "";
    /// <summary>
    /// Properties here are set in Reload or in the unsubscribe handler, and each of those ends with
    /// Bindings.Update so the view reads the new values.
    /// </summary>
    public bool IsEmpty => Sections.Count == 0;
    public bool IsEnded { get; private set; }
    public string EndedBody => "더 이상 이 채널의 알림을 받을 수 없습니다. 지금까지 받은 알림은 그대로 볼 수 있습니다.";
    public Microsoft.UI.Xaml.Media.Brush AvatarBackground { get; private set; }
        = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent);
    public bool HasNoChannelIcon { get; private set; } = true;
    public IReadOnlyList<FeedSection> Sections { get; private set; } = Array.Empty<FeedSection>();
    /// <summary>종료 사유 한 줄지니.</summary>
    public string EndedTitle { get; private set; } = "";
    /// <summary>
    /// True while UnsubscribeAsync is running, so a second click cannot start a second unsubscribe.
    /// </summary>
    public bool Unsubscribing { get; private set; }
    /// <summary>
    /// Cleared before each unsubscribe attempt and when the subscription changes, so a failure
    /// message survives the reloads that store or image events cause.
    /// </summary>
    public string EndedError { get; private set; } = "";

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        _appId = e.Parameter as string;
        Reload();
        // Each navigation here attaches these handlers once, and OnNavigatedFrom detaches the same
        // three, keeping them balanced.
        AppServices.Store.Changed += OnStoreChanged;
        AvatarImages.Changed += OnAvatarsChanged;
        AttachmentImages.Changed += OnAvatarsChanged;
        // 들어와서 본 알림은 읽음으로 둔다지니. 곧이어 새로고침을 한 번 시도지니(실패는 기록만 남김).
        if (_appId is not null) _ = MarkReadAndRefreshAsync(_appId);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        AppServices.Store.Changed -= OnStoreChanged;
        AvatarImages.Changed -= OnAvatarsChanged;
        AttachmentImages.Changed -= OnAvatarsChanged;
    }

    /// <summary>
    /// Reload is queued on the page's dispatcher rather than run inline, so it touches bindings on
    /// the UI thread whatever thread raised the event.
    /// </summary>
    private void OnStoreChanged(object? sender, EventArgs e)
        => DispatcherQueue.TryEnqueue(Reload);
    private void OnAvatarsChanged(object? sender, EventArgs e)
        => DispatcherQueue.TryEnqueue(Reload);

    /// <summary>
    /// Called fire-and-forget. The refresh runs only after mark-read succeeds; an exception from
    /// either call is logged and otherwise ignored.
    /// </summary>
    private async Task MarkReadAndRefreshAsync(string appId)
    {
        try
        {
            await AppServices.Inbox.MarkAppReadAsync(appId);
            await AppServices.Sync.RefreshAppAsync(appId);
        }
        catch (Exception ex)
        {
            CrashLog.Write("InboxPage.MarkReadAndRefresh", ex);
        }
    }

    private void Reload()
    {
        var subscription = AppServices.Inbox.Subscriptions().FirstOrDefault(s => s.AppId == _appId);
        ChannelName = subscription?.AppName ?? "채널";
        // Takes the first character, so "Alpha" gives "A"; an empty AppName falls back to "?".
        ChannelInitial = string.IsNullOrEmpty(ChannelName) ? "?" : ChannelName[..1];
        if (_subscriptionId != subscription?.SubscriptionId) EndedError = "";
        _subscriptionId = subscription?.SubscriptionId;
        IsEnded = subscription is not null && EndedChannel.IsEnded(subscription);
        EndedTitle = subscription is not null && IsEnded ? EndedChannel.ReasonText(subscription) : "";
        // No subscription gives an empty line and an ended one shows the reason text. Otherwise a
        // non-empty external id is shown with the connected label, then ExternalBound gives plain
        // connected, else connected by subscription code.
        ChannelSub = subscription is null ? "" : !IsEnded
            ? subscription.ExternalId is { Length: > 0 } id ? $"내 아이디: {id} · 연결됨"
              : subscription.ExternalBound ? "연결됨" : "구독 코드로 연결됨"
            : EndedTitle;
        // 프로필 사진이 없으면 이니셜지니.
        var image = _appId is null ? null : AvatarImages.TryGet(_appId);
        HasNoChannelIcon = image is null;
        // With no image, the brush gets the per-app colour from Avatar.ColorFor, and
        // HasNoChannelIcon lets the view show the initial instead.
        AvatarBackground = NavPane.AvatarBrush(
            image, Avatar.ColorFor(_appId ?? ""), IsEnded);
        // Build gets the feed, the current UTC time and the ended flag, so card state can depend
        // on whether the channel has ended.
        Sections = FeedBuilder.Build(AppServices.Inbox.Feed(_appId, 200), DateTimeOffset.UtcNow, IsEnded);
        // Ensure is called for every card on every Reload. An image arriving raises
        // AttachmentImages.Changed, which triggers another Reload and another round of Ensure
        // calls.
        foreach (var card in Sections.SelectMany(s => s.Cards)) AttachmentImages.Ensure(card.MessageId, card.ImageUrl);
        Bindings.Update();
    }

    /// <summary>'...' 메뉴 "할 일로 저장"지니.</summary>
    private async void OnSaveAsTodo(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // Card yields null when the sender has no FeedCard DataContext, and then no dialog opens.
        if (Card(sender) is not { } card) return;
        // Notes keep the body only when it is non-empty and differs from the draft title, so a
        // one-line body that became the title is not repeated.
        await TodoEditDialog.ShowAsync(XamlRoot, new LocalTodo
        {
            Id = Guid.NewGuid().ToString(),
            Title = DraftTitle(card),
            Notes = card.Body is { Length: > 0 } body && body != DraftTitle(card) ? body : null,
            CreatedAt = DateTimeOffset.UtcNow,
            SourceAppId = _appId,
            SourceAppName = ChannelName,
            SourceAppIcon = SourceIcon(),
        });
    }

    /// <summary>'...' 메뉴 "D-day로 저장"지니.</summary>
    private async void OnSaveAsDDay(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (Card(sender) is not { } card) return;
        // The draft date starts at local now, and isDraft marks it as not yet saved.
        await DDayEditDialog.ShowAsync(XamlRoot, new LocalDDay
        {
            Id = Guid.NewGuid().ToString(),
            Title = DraftTitle(card),
            Date = DateTimeOffset.Now,
            CreatedAt = DateTimeOffset.UtcNow,
            SourceAppId = _appId,
            SourceAppName = ChannelName,
            SourceAppIcon = SourceIcon(),
        }, isDraft: true);
    }

    private static FeedCard? Card(object sender)
        => (sender as FrameworkElement)?.DataContext as FeedCard;

    /// <summary>서버 카드 제목이 있으면 그것을, 없으면 본문 첫 줄을 저장 후보 제목으로 쓰지니.</summary>
    private static string DraftTitle(FeedCard card)
    {
        if (card.CardTitle is { Length: > 0 } title) return title;
        // Example: no card title and body "  Call back\nRoom 2" gives "Call back". A first line
        // over 60 characters is cut to its first 60, and an empty first line gives the fallback
        // title.
        var first = card.Body.Split('\n')[0].Trim();
        return first.Length == 0 ? "새 항목"
            : first.Length <= 60 ? first : first[..60];
    }

    /// <summary>
    /// Repeats Reload's subscription lookup at click time instead of using a cached value.
    /// </summary>
    private string? SourceIcon()
        => _appId is null ? null : AppServices.Inbox.Subscriptions().FirstOrDefault(s => s.AppId == _appId)?.AppIcon;

    /// <summary>질문 선택지 버튼이지니.</summary>
    private async void OnChoiceClick(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.DataContext is not FeedChoice choice) return;
        // A blocked choice or an ended channel shows a notice and sends nothing.
        if (IsEnded || choice.Blocked)
        {
            await ShowNoticeAsync("채널 종료", "종료된 채널에는 답할 수 없습니다.");
            return;
        }
        try
        {
            // Only the Expired outcome is reported to the user. An exception is logged and shown
            // as a generic network notice.
            if (await AppServices.Inbox.ReplyChoiceAsync(choice.MessageId, choice.Text) == ReplyOutcome.Expired)
                await ShowNoticeAsync("마감된 질문", "이 질문의 응답 기간이 끝났습니다.");
        }
        catch (Exception ex)
        {
            CrashLog.Write("InboxPage.Reply", ex);
            await ShowNoticeAsync("응답을 보내지 못했습니다", "네트워크를 확인한 뒤 다시 시도해 주세요.");
        }
    }

    private async void OnEndedUnsubscribeClick(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // The id is captured before awaiting the dialog, so a Reload during the dialog cannot
        // change which subscription is removed.
        var id = _subscriptionId;
        if (id is null || Unsubscribing) return;
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "구독을 해지할까요?",
            Content = $"«{ChannelName}» 채널이 목록에서 사라집니다. 받은 알림은 이 기기에 그대로 남습니다.",
            PrimaryButtonText = "해지",
            CloseButtonText = "취소",
            DefaultButton = ContentDialogButton.Close,
        };
        // Only the primary button proceeds; closing or cancelling returns with nothing changed.
        if (await DialogHost.ShowAsync(dialog) != ContentDialogResult.Primary) return;
        Unsubscribing = true;
        EndedError = "";
        // Updated before the await so the busy state and the cleared error show while the call
        // runs.
        Bindings.Update();
        try { await AppServices.Inbox.UnsubscribeAsync(id); }
        catch (Exception ex)
        {
            CrashLog.Write("InboxPage.EndedUnsubscribe", ex);
            EndedError = "구독을 취소하지 못했습니다. 연결을 확인한 뒤 다시 시도해 주십시오.";
        }
        finally { Unsubscribing = false; Bindings.Update(); }
    }

    private void OnReplySendClick(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: FeedCard card } clicked)
            _ = SendReplyAsync(card, FindReplyBox(clicked));
    }

    private void OnReplyKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        // Shift+Enter is left to the text box; plain Enter sends.
        if (e.Key != Windows.System.VirtualKey.Enter || IsShiftDown()) return;
        // Marked handled so the Enter that sends is not also processed by the text box.
        e.Handled = true;
        if (sender is TextBox { DataContext: FeedCard card } box) _ = SendReplyAsync(card, box);
    }

    private static TextBox? FindReplyBox(FrameworkElement clicked)
    {
        if (clicked is TextBox direct) return direct;
        // Otherwise, the first TextBox in the button's parent panel is used. A parent that is not
        // a Panel gives null, and SendReplyAsync then does nothing.
        return clicked.Parent is Panel panel
            ? panel.Children.OfType<TextBox>().FirstOrDefault() : null;
    }

    private async Task SendReplyAsync(FeedCard card, TextBox? box)
    {
        // Nothing is sent without a reply target or when AskReply.CanSend rejects the text.
        if (box is null || card.ReplyTargetId is null
            || !AskReply.CanSend(box.Text)) return;
        // The box is disabled during the send so it cannot be sent twice. The finally block
        // re-enables it after success, expiry or an exception; the text itself is left in place.
        box.IsEnabled = false;
        try
        {
            if (await AppServices.Inbox.ReplyBodyAsync(card.ReplyTargetId, box.Text.Trim())
                == ReplyOutcome.Expired)
                await ShowNoticeAsync("마감된 질문", "이 질문의 응답 기간이 끝났습니다.");
        }
        catch (Exception ex)
        {
            CrashLog.Write("InboxPage.ReplyBody", ex);
            await ShowNoticeAsync("응답을 보내지 못했습니다", "네트워크를 확인한 뒤 다시 시도해 주세요.");
        }
        finally { box.IsEnabled = true; }
    }

    private static bool IsShiftDown()
        => Microsoft.UI.Input.InputKeyboardSource.GetKeyStateForCurrentThread(
            Windows.System.VirtualKey.Shift)
            .HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);

    /// <summary>확인 한 번만 누르고 넘기는 짧은 알림지니.</summary>
    private async Task ShowNoticeAsync(string title, string message)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = title,
            Content = message,
            CloseButtonText = "확인",
        };
        await DialogHost.ShowAsync(dialog);
    }

    private void OnRetryImage(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // The button's Tag carries the message id of the image to fetch again.
        if ((sender as FrameworkElement)?.Tag is string messageId) AttachmentImages.Retry(messageId);
    }

    public static Microsoft.UI.Xaml.Visibility Vis(bool value) => value ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static Microsoft.UI.Xaml.Visibility VisNot(bool value) => value ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
    public static bool Not(bool value) => !value;
    public static double BlockedOpacity(bool blocked) => blocked ? 0.5 : 1.0;
    public static double EndedOpacity(bool ended) => ended ? 0.62 : 1.0;
    public static double EndedAvatarOpacity(bool ended) => NavPane.EndedAvatarOpacity(ended);
    public static Microsoft.UI.Xaml.Visibility VisText(string? text) => text is { Length: > 0 } ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    /// <summary>
    /// Compares the enum's name with a string from markup, so a name matching no CardKind value
    /// always collapses.
    /// </summary>
    public static Microsoft.UI.Xaml.Visibility VisKind(CardKind kind, string name) => kind.ToString() == name ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static Microsoft.UI.Xaml.Media.ImageSource? CardImage(string messageId) => AttachmentImages.TryGet(messageId);
    /// <summary>
    /// For a card with an image, VisImage and VisBand are opposites: the image shows until a
    /// failure is recorded, then the failure band replaces it.
    /// </summary>
    public static Microsoft.UI.Xaml.Visibility VisImage(string messageId, bool hasImage)
        => hasImage && AttachmentImages.FailureOf(messageId) is null
            ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static Microsoft.UI.Xaml.Visibility VisBand(string messageId, bool hasImage)
        => hasImage && AttachmentImages.FailureOf(messageId) is not null
            ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static string BandText(string messageId)
        => AttachmentImages.FailureOf(messageId) is { } failure ? ImageFetch.Text(failure) : "";
    /// <summary>
    /// The retry button appears only for transient failures; any other failure shows the band
    /// without retry.
    /// </summary>
    public static Microsoft.UI.Xaml.Visibility VisRetry(string messageId)
        => AttachmentImages.FailureOf(messageId) == ImageFetchFailure.Transient
            ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    /// <summary>
    /// The caption shows only once the image has loaded, not while it is pending or after a
    /// failure.
    /// </summary>
    public static Microsoft.UI.Xaml.Visibility VisCaption(string messageId, string caption)
        => caption.Length > 0 && AttachmentImages.TryGet(messageId) is not null
            ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static Microsoft.UI.Xaml.Visibility VisAny(IReadOnlyList<FeedChoice> items) => items.Count > 0 ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    public static Microsoft.UI.Xaml.Visibility VisAnyBubbles(IReadOnlyList<FeedBubble> items) => items.Count > 0 ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
}
