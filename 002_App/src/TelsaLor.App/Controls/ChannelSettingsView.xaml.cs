/*
 * Shows the store's current channel in an editable settings form and saves edits back through the
 * store. Bind must run before Render, Reload or Save, because `_store` starts unset. Render fills
 * the fields once per channel id, and Reload forces a refill. Text edits keep Save enabled only
 * while the name is nonblank. OnSave builds a patch with ChannelSettingsPatch and sends it unless
 * it is empty, then shows a brief saved notice or the store's error. The subscribe code can be
 * copied, and the copy button shows a copied state for a short time.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;
using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;
using TelsaLor.App.Services;

namespace TelsaLor.App.Controls;

public sealed partial class ChannelSettingsView : UserControl
{
    MyChannelStore _store = null!;
    /// <summary>
    /// Holds the id of the channel whose values are in the form; while it matches, Render skips
    /// reloading so repeated renders don't overwrite typed edits.
    /// </summary>
    string? _loadedFor;
    DispatcherQueueTimer? _savedTimer, _copiedTimer;

    public ChannelSettingsView()
    {
        InitializeComponent();
    }

    public void Bind(MyChannelStore store) => _store = store;

    public void Render()
    {
        var ch = _store.Channel;
        // With no channel, the form is left as it is.
        if (ch == null || ch.Id == _loadedFor) return;
        _loadedFor = ch.Id;
        LoadFields(ch);
    }

    public void Reload()
    {
        // Clearing the id makes Render call LoadFields even for the channel already shown.
        _loadedFor = null;
        Render();
    }

    void LoadFields(ConsoleAppDetail ch)
    {
        NameBox.Text = ch.Name;
        AvatarPicker.Load(ch.Id, ch.Name, ch.DefaultIcon);
        DescBox.Text = ch.Description ?? "";
        WelcomeTitleBox.Text = ch.WelcomeTitle ?? "";
        WelcomeBodyBox.Text = ch.WelcomeMessage ?? "";
        ExtPromptBox.Text = ch.ExternalIdPrompt ?? "";
        CodeText.Text = ch.SubscribeCode ?? "";
        CodeRow.Visibility = CodeText.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        // Any mode other than "optional" or "required", including null, selects index 0; this
        // relies on the combo items being in that order.
        ExtModeCombo.SelectedIndex = ch.ExternalIdMode switch { "optional" => 1, "required" => 2, _ => 0 };
        SavedPanel.Visibility = Visibility.Collapsed;
        ErrorText.Visibility = Visibility.Collapsed;
        UpdateSaveEnabled();
    }

    /// <summary>
    /// If nothing is selected or the tag is not a string, the mode reads as "off".
    /// </summary>
    string ExtMode => ((ExtModeCombo.SelectedItem as ComboBoxItem)?.Tag as string) ?? "off";

    void OnExtModeChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
    {
        ExtPromptBox.Visibility = ExtMode == "off" ? Visibility.Collapsed : Visibility.Visible;
    }

    void OnAnyChanged(object sender, TextChangedEventArgs e)
    {
        // Keeps the avatar picker in step with the typed name.
        AvatarPicker.SetChannelName(NameBox.Text);
        UpdateSaveEnabled();
    }

    void OnAvatarChanged(object? sender, EventArgs e)
    {
        UpdateSaveEnabled();
    }

    void UpdateSaveEnabled()
    {
        // A whitespace-only name disables Save: "  " trims to length 0.
        SaveButton.IsEnabled = NameBox.Text.Trim().Length > 0;
    }

    async void OnSave(object sender, RoutedEventArgs e)
    {
        var ch = _store.Channel;
        if (ch == null) return;
        var fields = ChannelSettingsPatch.Fields(
            ch, NameBox.Text, DescBox.Text, WelcomeTitleBox.Text, WelcomeBodyBox.Text,
            ExtMode, ExtPromptBox.Text, AvatarPicker.Icon);
        ErrorText.Visibility = Visibility.Collapsed;
        if (fields.ContainsKey("default_icon")) AvatarImages.ForgetFailure(AvatarPicker.Icon);
        // An empty patch counts as success without calling the store, so saving an unchanged form
        // still shows the saved notice.
        bool ok = fields.Count == 0 || await _store.PatchChannelAsync(fields);
        if (ok)
        {
            ShowSaved();
            return;
        }
        ErrorText.Text = _store.ErrorMessage ?? "저장하지 못했습니다.";
        ErrorText.Visibility = Visibility.Visible;
    }

    void ShowSaved()
    {
        SavedPanel.Visibility = Visibility.Visible;
        // The timer is created once and reused; Stop restarts the 2-second countdown on each save,
        // and removing the handler before adding it keeps a single Tick handler.
        _savedTimer ??= DispatcherQueue.CreateTimer();
        _savedTimer.Stop();
        _savedTimer.Interval = TimeSpan.FromSeconds(2);
        _savedTimer.IsRepeating = false;
        _savedTimer.Tick -= OnSavedTick;
        _savedTimer.Tick += OnSavedTick;
        _savedTimer.Start();
    }

    void OnSavedTick(DispatcherQueueTimer sender, object args)
    {
        SavedPanel.Visibility = Visibility.Collapsed;
    }

    void OnCopyCode(object sender, RoutedEventArgs e)
    {
        if (CodeText.Text.Length > 0)
        {
            var package = new DataPackage();
            package.SetText(CodeText.Text);
            Clipboard.SetContent(package);
            _store.ShowToast("구독 코드를 복사했습니다");
            ShowCopied(true);
            // The same pattern as the saved notice, with a 1.5-second timer that restores the copy
            // button.
            _copiedTimer ??= DispatcherQueue.CreateTimer();
            _copiedTimer.Stop();
            _copiedTimer.Interval = TimeSpan.FromSeconds(1.5);
            _copiedTimer.IsRepeating = false;
            _copiedTimer.Tick -= OnCopiedTick;
            _copiedTimer.Tick += OnCopiedTick;
            _copiedTimer.Start();
        }
    }

    void OnCopiedTick(DispatcherQueueTimer sender, object args)
    {
        ShowCopied(false);
    }

    void ShowCopied(bool copied)
    {
        CopyIcon.Visibility = copied ? Visibility.Collapsed : Visibility.Visible;
        CopiedIcon.Visibility = copied ? Visibility.Visible : Visibility.Collapsed;
        CopyLabel.Text = copied ? "복사됨" : "복사";
    }

    void OnScrollerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Caps the content width at 640 and never lets it go below 0.
        RootPanel.Width = Math.Max(0, Math.Min(e.NewSize.Width, 640));
    }
}
