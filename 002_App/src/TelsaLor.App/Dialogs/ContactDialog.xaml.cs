/*
 * Shows a contact form whose email, subject and body are sent with app and OS details to the API
 * as an inquiry. The constructor builds those details, prefills the email from the signed-in
 * account or a stored setting, and hooks the primary button to sending. UpdatePrimary enables
 * sending only when the form is not done, not busy, and InquiryForm.CanSubmit accepts the input.
 * Text changes and SetBusy both call it again. On success the form is replaced by a done message.
 * On an API or network failure an error bar opens and the form stays editable.
 */
using TelsaLor.App.Services;
using TelsaLor.Core.Api;
using TelsaLor.Core.Inquiry;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelsaLor.App.Dialogs
{
    /// <summary>WinUI 3 ContentDialog.</summary>
    public sealed partial class ContactDialog : ContentDialog
    {
        /// <summary>
        /// Key of the local setting passed to InquiryForm.DefaultEmail along with the account
        /// email.
        /// </summary>
        private const string ExternalIdKey = "myExternalID";
        private readonly InquiryAppInfo _info;
        /// <summary>
        /// Set after a successful send, so the send button stays disabled from then on.
        /// </summary>
        private bool _done;

        public ContactDialog()
        {
            InitializeComponent();
            var v = Environment.OSVersion.Version;
            _info = new InquiryAppInfo("Windows", UpdateChecker.InstalledVersion, UpdateChecker.InstalledBuild.ToString(),
                InquiryForm.WindowsOsVersion(v.Major, v.Build));
            var account = AppServices.Account.Me?.Email;
            EmailBox.Text = InquiryForm.DefaultEmail(account, LocalSettings.GetString(ExternalIdKey));
            InfoText.Text = "함께 보내는 정보: " + _info.Line +
                            (string.IsNullOrEmpty(account) ? "" : "\n로그인한 계정 이메일을 미리 채웠습니다. 바꿔도 됩니다.");
            PrimaryButtonClick += OnSendAsync;
            UpdatePrimary();
        }

        private void OnInputChanged(object sender, TextChangedEventArgs e) => UpdatePrimary();

        private void UpdatePrimary()
        {
            // The Busy indicator doubles as the in-flight flag, so clicks during a send cannot
            // submit twice.
            IsPrimaryButtonEnabled = !_done && Busy.Visibility != Visibility.Visible &&
                InquiryForm.CanSubmit(EmailBox.Text, SubjectBox.Text, BodyBox.Text, _info);
        }

        private async void OnSendAsync(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            var deferral = args.GetDeferral();
            // Cancelling keeps the dialog open after both success and failure. The deferral makes
            // the dialog wait for the await.
            args.Cancel = true;
            SetBusy(true);
            ErrorBar.IsOpen = false;
            try
            {
                await AppServices.Api.SubmitInquiryAsync(
                    EmailBox.Text.Trim(),
                    SubjectBox.Text.Trim(),
                    InquiryForm.ComposedBody(BodyBox.Text.Replace("\r\n", "\n").Replace('\r', '\n'), _info),
                    "windows");
                ShowDone();
            }
            catch (ApiException ex)
            {
                ShowError(InquiryForm.ErrorMessage(ex.Code));
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
            {
                ShowError(InquiryForm.ErrorMessage("network"));
            }
            finally
            {
                SetBusy(false);
                deferral.Complete();
            }
        }

        private void ShowDone()
        {
            _done = true;
            FormPanel.Visibility = Visibility.Collapsed;
            DoneText.Text = "문의가 접수되었습니다. 감사합니다!";
            DoneText.Visibility = Visibility.Visible;
            // An empty text removes the send button, leaving only Close.
            PrimaryButtonText = "";
            CloseButtonText = "닫기";
            DefaultButton = ContentDialogButton.Close;
        }

        private void ShowError(string message)
        {
            ErrorBar.Message = message;
            ErrorBar.IsOpen = true;
        }

        private void SetBusy(bool busy)
        {
            Busy.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
            EmailBox.IsEnabled = SubjectBox.IsEnabled = BodyBox.IsEnabled = !busy;
            UpdatePrimary();
        }

        /// <summary>
        /// Sets XamlRoot before DialogHost shows the dialog.
        /// </summary>
        public static Task ShowAsync(XamlRoot root) => DialogHost.ShowAsync(new ContactDialog { XamlRoot = root });
    }
}
