/*
 * Displays a modal message with a single hyperlink. The static Show sets the title and the
 * Message, LinkText and LinkUri properties before calling ShowDialog, and OnWindowLoaded copies
 * those properties into the controls once the window loads. The properties therefore have to be
 * set before the window is shown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ValraRel
{
    public partial class HyperlinkMessageBox : Window
    {
        public string Message { get; set; }
        public string LinkText { get; set; }
        public string LinkUri { get; set; }

        public HyperlinkMessageBox()
        {
            this.InitializeComponent();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception here is swallowed, and controls after the failing step keep their
                // XAML values; for example, a LinkUri that is null or that Uri cannot parse leaves
                // the link text unset.
                this.labelMessage.Content = this.Message;
                this.linkUri.NavigateUri = new Uri(this.LinkUri);
                this.linkText.Text = this.LinkText;
            }
            catch (Exception)
            {
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the clicked link's absolute URI through Process.Start and marks the event
            // handled.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        public static void Show(string message, string linkUri, string linkText, string title = "Information", HyperlinkMessageBoxButton button = HyperlinkMessageBoxButton.OK, HyperlinkMessageBoxImage icon = HyperlinkMessageBoxImage.Asterisk)
        {
            HyperlinkMessageBox showDialog = new HyperlinkMessageBox();

            showDialog.Title = title;
            showDialog.Message = message;
            showDialog.LinkText = linkText;
            showDialog.LinkUri = linkUri;

            showDialog.ShowDialog();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
