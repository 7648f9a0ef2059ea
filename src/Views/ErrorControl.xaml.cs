/*
 * Popup content that shows an error and offers to close or send feedback. Feedback opens a
 * prefilled email with the app version and ErrorMessage, which the creator sets. Closing works
 * only when a popup was passed to the constructor.
 */
using Microsoft.Phone.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using taldeTor.SnapACalorie.Resources;

namespace taldeTor.SnapACalorie
{
    public partial class ErrorControl : UserControl
    {
        private Popup popup;
        /// <summary>
        /// Set this before feedback is sent; a null message is formatted as an empty string in the
        /// email body.
        /// </summary>
        public string ErrorMessage
        {
            get;
            set;
        }

        public ErrorControl() : this(null) { }

        public ErrorControl(Popup popup)
        {
            InitializeComponent();
            this.popup = popup;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            if (popup != null) { popup.IsOpen = false; }
        }

        private void btnSubmitFeedback_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            string version = Localization.Version;
            emailComposeTask.Subject = "Error: Snap a Calorie";
            // The body carries Localization.Version in parentheses, followed by the error text.
            emailComposeTask.Body = String.Format("We encountered the following error ({0}): {1}", version, ErrorMessage);
            emailComposeTask.To = "Support Team <support@support.example>";
            // Show only opens the mail composer; the user can still edit or discard the message
            // before anything is sent.
            emailComposeTask.Show();
        }
    }
}
