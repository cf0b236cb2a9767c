/*
 * Shows a modal information window whose hyperlinks are opened through Process.Start and whose OK
 * button closes it; callers use the static Show, which blocks until the window is dismissed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace ValraRel
{
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            this.InitializeComponent();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's absolute URI to Process.Start; marking the event handled stops WPF
            // from routing it any further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        public static void Show()
        {
            AboutDialog aboutDialog = new AboutDialog();

            aboutDialog.ShowDialog();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
