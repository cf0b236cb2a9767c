/*
 * Dialog that gets an API key from the BraneZa server for the entered email and password. It first
 * asks for an existing key and creates one if none comes back. OK stays disabled until ApiKey
 * holds a non-empty key, so a caller that sees DialogResult true can read the key from that
 * property. When remember-me is set, saved credentials fill the fields on load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrisaTra;

namespace ValraRel
{
	public class User
	{
		public string Email { get; set; }
		public string Password { get; set; }
	}

    public partial class RetrieveApiKeyDialog : Window
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ApiKey { get; set; }

        public RetrieveApiKeyDialog()
        {
            InitializeComponent();

            // Get Key starts as the default button so Enter requests a key; OK becomes the default
            // only after a key is found.
            buttonOk.IsEnabled = false;
            buttonOk.IsDefault = false;
            buttonGetKey.IsDefault = true;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception while reading settings is swallowed, leaving the fields empty.
                if (BraneZaSettings.Instance.BraneZaServerRememberMe)
                {
                    textBoxEmail.Text = BraneZaSettings.Instance.BraneZaServerUsername;
                    passwordBoxPassword.Password = BraneZaSettings.Instance.BraneZaServerPassword;
                }
            }
            catch (Exception)
            {
            }
        }

        private async void Button_GetKey_Click(object sender, RoutedEventArgs e)
        {
            buttonOk.IsEnabled = false;
            buttonGetKey.IsEnabled = false;
            labelApiKey.Content = "";
            labelStatus.Content = "Please wait ...";

            try
            {
                using (new WaitCursor())
                {
                    ApiKey = await BraneZaApiController.Instance.GetApiKeyAsync(textBoxEmail.Text, passwordBoxPassword.Password);

                    // A null or empty lookup result counts as no key, so the create call follows.
                    if (string.IsNullOrEmpty(ApiKey))
                    {
                        ApiKey = await BraneZaApiController.Instance.CreateApiKeyAsync(textBoxEmail.Text, passwordBoxPassword.Password);
                    }

                    labelApiKey.Content = ApiKey;

                    if (string.IsNullOrEmpty(ApiKey))
                    {
                        labelStatus.Content = "Failure";
                        MessageBox.Show("Error. Could not retrieve API Key", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        labelStatus.Content = "Success";
                        buttonGetKey.IsDefault = false;
                        buttonOk.IsEnabled = true;
                        buttonOk.IsDefault = true;
                    }
                }
            }
            catch (Exception ex)
            {
                labelStatus.Content = "Failure";
                MessageBox.Show("Error. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Runs after both success and failure so the user can retry; OK is enabled only on
            // success.
            buttonGetKey.IsEnabled = true;
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
