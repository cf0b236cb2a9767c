/*
 * Collects the connection details for a cloud-hosted Eve database and checks them before the
 * wizard moves on. On load the page does one of two things. When Eve is off or set to local, it
 * locks its fields and lets Next through. Otherwise it seeds the shared AppController settings
 * with the cloud host address and keeps Next disabled. Test copies the fields into AppController,
 * rebuilds the connection string and opens a fresh EveDbController connection, and only a
 * successful test enables Next. Next copies the same fields again before the base handler runs, so
 * the saved settings match any edits made after testing.
 */
using System;
using System.Windows;
using BrisaTra;

namespace ValraRel
{
	// ------------------------------------------------------------------------
	public partial class WizardSetupEveCloud : WizardWindowBase
	{
		// --------------------------------------------------------------------
		#region Constructors ---------------------------------------------------

		public WizardSetupEveCloud()
		{
			InitializeComponent();
		}

		#endregion Constructors

		// --------------------------------------------------------------------
		#region Event Handlers -------------------------------------------------

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			base.OnWindowLoaded(sender, e);

			// Both flags must hold for the page to be active. For example, IniUseEve true with
			// IniUseEveCloud false means the local page is in use, so this page disables
			// everything and Next simply passes through.
			if ((!AppController.Instance.IniUseEve) || (!AppController.Instance.IniUseEveCloud))
			{
				// Eve is deselected, or local
				// ---------------------------

				textBoxDataSource.IsEnabled = false;
				textBoxDatabase.IsEnabled = false;
				textBoxUsername.IsEnabled = false;
				passwordBoxPassword.IsEnabled = false;
				buttonTest.IsEnabled = false;
				buttonNext.IsEnabled = true;
				return;
			}

			// The local page recognises this cloud host address and replaces it with its own
			// defaults.
			AppController.Instance.IniEveDataSourceName = AppController.EveCloudHostAddress;
			AppController.Instance.IniEveDatabaseName = string.Empty;
			AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = false;

			buttonNext.IsEnabled = false;
		}

		private void ButtonTest_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					// The flag is cleared first, so it stays false if EnsureConnection returns
					// false or anything throws, and that later disables Next.
					AppController.Instance.EveConnectionSuccess = false;
					AppController.Instance.IniEveDriverName = OdbcHelper.GetBestSqlServerDriver();
					AppController.Instance.IniEveDataSourceName = textBoxDataSource.Text;
					AppController.Instance.IniEveDatabaseName = textBoxDatabase.Text;
					AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = false;
					AppController.Instance.IniEveDatabaseUsername = textBoxUsername.Text;
					AppController.Instance.IniEveDatabasePassword = passwordBoxPassword.Password;
					AppController.Instance.BuildConnectionString();

					EveDbController.Instance.CloseConnection();
					if (EveDbController.Instance.EnsureConnection(AppController.Instance.IniEveDatabaseConnectionString))
					{
						AppController.Instance.EveConnectionSuccess = true;
						MainWindow.ShowInformation("Success", "Information");
					}
				}
			}
			catch (Exception ex)
			{
				MainWindow.ShowError(ex);
			}

			buttonNext.IsEnabled = AppController.Instance.EveConnectionSuccess;
		}

		protected override void ButtonNext_Click(object sender, RoutedEventArgs e)
		{
			// Eve is deselected, or local: the locked fields are not taken, the page is passed through.
			if ((!AppController.Instance.IniUseEve) || (!AppController.Instance.IniUseEveCloud))
			{
				base.ButtonNext_Click(sender, e);
				return;
			}

			AppController.Instance.IniEveDriverName = OdbcHelper.GetBestSqlServerDriver();
			AppController.Instance.IniEveDataSourceName = textBoxDataSource.Text;
			AppController.Instance.IniEveDatabaseName = textBoxDatabase.Text;
			AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = false;
			AppController.Instance.IniEveDatabaseUsername = textBoxUsername.Text;
			AppController.Instance.IniEveDatabasePassword = passwordBoxPassword.Password;
			AppController.Instance.BuildConnectionString();

			base.ButtonNext_Click(sender, e);
		}

		#endregion Event Handlers
	}
}
