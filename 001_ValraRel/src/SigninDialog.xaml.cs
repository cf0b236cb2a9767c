/*
 * Signs a user in to a regional server and stores the result. On load, the dialog refills its
 * fields from BraneZaSettings when remember-me was saved. Submitting maps the chosen country to a
 * server address, points BraneZaApiController at it and fetches an API key, creating one if none
 * comes back. On success, the key, the address and either the credentials or blanked values are
 * written to BraneZaSettings and mirrored into AppController's Ini properties. The dialog result
 * tells the caller whether sign-in succeeded (true) or the user chose to exit (false).
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using BrisaTra;

namespace ValraRel
{
    /// <summary>
    /// Interaction logic for SigninDialog
    /// </summary>
    public partial class SigninDialog : Window
    {
        public SigninDialog()
        {
            this.InitializeComponent();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The country is restored only when remember-me is set; otherwise the combo box
                // keeps its XAML default while the email and password are blanked.
                if (BraneZaSettings.Instance.BraneZaServerRememberMe == true)
                {
                    this.comboBoxCountry.Text = BraneZaSettings.Instance.BraneZaCountryName;
                    this.textBoxEmail.Text = BraneZaSettings.Instance.BraneZaServerUsername;
                    this.passwordBoxPassword.Password = BraneZaSettings.Instance.BraneZaServerPassword;
                    this.checkBoxRememberMe.IsChecked = true;
                }
                else
                {
                    this.textBoxEmail.Text = string.Empty;
                    this.passwordBoxPassword.Password = string.Empty;
                    this.checkBoxRememberMe.IsChecked = false;
                }
            }

            catch (Exception ex)
            {
                // A failure while reading settings is shown in the status label instead of
                // stopping the dialog from opening.
                this.labelStatus.Content = ex.Message;
            }
        }

        private async void Button_Submit_Click(object sender, RoutedEventArgs e)
        {
            // Both objects are disposed only when this block exits, after the awaited calls below
            // complete or throw, so whatever they set up on the sender lasts for the whole
            // sign-in.
            using (new WaitCursor())
            using (new DisableControl(sender as Control))
            {
                try
                {
                    // Get UI selected country
                    switch (this.comboBoxCountry.Text)
                    {
                        // A country name not listed here leaves BraneZaServerAddress at its
                        // previous value. These addresses have no trailing slash; the ones written
                        // after a successful sign-in do.
                        case "New Zealand":
                            BraneZaSettings.Instance.BraneZaServerAddress = "https://nz.service-portal.example";
                            break;
                        case "Australia":
                            BraneZaSettings.Instance.BraneZaServerAddress = "https://au.service-portal.example";
                            break;
                        case "United States":
                            BraneZaSettings.Instance.BraneZaServerAddress = "https://us.service-portal.example";
                            break;
                        case "Canada":
                            BraneZaSettings.Instance.BraneZaServerAddress = "https://ca.service-portal.example";
                            break;
                    }

                    // Save to local settings storage
                    AppController.Instance.IniBraneZaServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;

                    // Set the base address
                    BraneZaApiController.ServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;

                    // Try to get the API Key
                    var apiKey = await BraneZaApiController.Instance.GetApiKeyAsync(this.textBoxEmail.Text, this.passwordBoxPassword.Password);

                    // If the API key does not exist yet, try to create it
                    if (string.IsNullOrEmpty(apiKey))
                        apiKey = await BraneZaApiController.Instance.CreateApiKeyAsync(this.textBoxEmail.Text, this.passwordBoxPassword.Password);

                    // If the API key was obtained
                    if (string.IsNullOrEmpty(apiKey) == false)
                    {
                        // Reached only when GetApiKeyAsync or the CreateApiKeyAsync fallback
                        // returned a non-empty key. The address was already saved to AppController
                        // before either call, so it persists even when sign-in fails.
                        this.labelStatus.Content = "Success";

                        BraneZaSettings.Instance.BraneZaServerApiKey = apiKey;

                        // Remember-me decides whether the typed country and credentials are kept
                        // or every stored value is blanked, so unticking it erases previously
                        // remembered details.
                        if (this.checkBoxRememberMe.IsChecked == true)
                        {
                            BraneZaSettings.Instance.BraneZaCountryName = this.comboBoxCountry.Text;
                            BraneZaSettings.Instance.BraneZaServerUsername = this.textBoxEmail.Text;
                            BraneZaSettings.Instance.BraneZaServerPassword = this.passwordBoxPassword.Password;
                            BraneZaSettings.Instance.BraneZaServerRememberMe = true;
                        }
                        else
                        {
                            BraneZaSettings.Instance.BraneZaCountryName = string.Empty;
                            BraneZaSettings.Instance.BraneZaServerUsername = string.Empty;
                            BraneZaSettings.Instance.BraneZaServerPassword = string.Empty;
                            BraneZaSettings.Instance.BraneZaServerRememberMe = false;
                        }

                        // Set address and key
                        switch (this.comboBoxCountry.Text)
                        {
                            // Rewrites the address with a trailing slash before it is persisted;
                            // as before, an unlisted country leaves the value unchanged.
                            case "New Zealand":
                                BraneZaSettings.Instance.BraneZaServerAddress = "https://nz.service-portal.example/";
                                break;
                            case "Australia":
                                BraneZaSettings.Instance.BraneZaServerAddress = "https://au.service-portal.example/";
                                break;
                            case "United States":
                                BraneZaSettings.Instance.BraneZaServerAddress = "https://us.service-portal.example/";
                                break;
                            case "Canada":
                                BraneZaSettings.Instance.BraneZaServerAddress = "https://ca.service-portal.example/";
                                break;
                        }

                        // Save to local settings storage
                        AppController.Instance.IniBraneZaServerAddress = BraneZaSettings.Instance.BraneZaServerAddress;
                        // Each Ini property copies the BraneZaSettings value set just above, so
                        // both stores agree after a successful sign-in.
                        AppController.Instance.IniBraneZaServerApiKey = BraneZaSettings.Instance.BraneZaServerApiKey;
                        AppController.Instance.IniBraneZaServerUsername = BraneZaSettings.Instance.BraneZaServerUsername;
                        AppController.Instance.IniBraneZaServerPassword = BraneZaSettings.Instance.BraneZaServerPassword;
                        AppController.Instance.IniBraneZaServerRememberMe = BraneZaSettings.Instance.BraneZaServerRememberMe;

                        // For a window opened with ShowDialog, setting DialogResult hands true
                        // back to the caller and ends the modal loop.
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        // An empty key from both calls is reported here without throwing.
                        this.labelStatus.Content = "Failure";
                    }
                }
                catch (HttpRequestException caughtEx)
                {
                    // When the HttpRequestException wraps another exception, the inner exception's
                    // message is shown, because it carries the more specific cause.
                    this.labelStatus.Content = (caughtEx.InnerException ?? caughtEx).Message;
                }
                catch (Exception caughtEx)
                {
                    this.labelStatus.Content = caughtEx.Message;
                }
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's absolute URI through Process.Start and marks the event handled.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer closes the dialog with a false result; any other answer leaves the
            // sign-in form open.
            if (MainWindow.ShowQuestion("Would you like to exit the Application?", "Please Confirm") == MessageBoxResult.Yes)
            {
                this.DialogResult = false;
                this.Close();
            }
            // The event is marked handled whether or not the dialog closed.
            e.Handled = true;
        }
    }
}
