/*
 * Collects the connection details for an Eve database on a local or network SQL Server and offers
 * discovered servers in a drop-down. The page is active only when Eve is used and not set to
 * cloud; otherwise its fields are locked and Next passes through. On load it replaces empty or
 * cloud-host settings with local defaults, fills the server list and shows the stored settings.
 * Test writes the fields into AppController and reconnects through EveDbController, and only a
 * success enables Next, which saves the fields again before the base handler runs.
 */
using System.Windows;
using System.Windows.Controls;
using BrisaTra;

namespace ValraRel
{
	// ------------------------------------------------------------------------
	public partial class WizardSetupEveLocal : WizardWindowBase
	{
		// --------------------------------------------------------------------
		#region Constructors ---------------------------------------------------

		public WizardSetupEveLocal()
		{
			InitializeComponent();
		}

		#endregion Constructors

		// --------------------------------------------------------------------
		#region Event Handlers -------------------------------------------------

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			base.OnWindowLoaded(sender, e);

			// This mirrors the cloud page's check: the page is active only when IniUseEve is true
			// and IniUseEveCloud is false.
			if ((!AppController.Instance.IniUseEve) || (AppController.Instance.IniUseEveCloud))
			{
				// Eve is deselected, or cloud
				// ---------------------------

				comboBoxDataSource.IsEnabled = false;
				comboBoxAuthentication.IsEnabled = false;
				textBoxDatabase.IsEnabled = false;
				textBoxUsername.IsEnabled = false;
				passwordBoxPassword.IsEnabled = false;
				buttonTest.IsEnabled = false;
				buttonFind.IsEnabled = false;
				buttonNext.IsEnabled = true;
				return;
			}

			// For example, if the cloud page was loaded earlier, IniEveDataSourceName equals
			// EveCloudHostAddress. In that case the server name is cleared, the database name
			// becomes EveDefaultDabaseName and integrated authentication is switched on.
			if ((string.IsNullOrEmpty(AppController.Instance.IniEveDataSourceName)) ||
				(AppController.Instance.IniEveDataSourceName.Equals(AppController.EveCloudHostAddress)))
			{
				// populate sensible defaults (because otherwise, they are safe and empty)

				AppController.Instance.IniEveDataSourceName = string.Empty;
				AppController.Instance.IniEveDatabaseName = AppController.EveDefaultDabaseName;
				AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = true;
			}

			comboBoxDataSource.Items.Clear();

			PopulateDataSources();

			// The stored server name is set as the text after PopulateDataSources has run, so it
			// takes precedence over any best-guess selection made there.
			if (!string.IsNullOrEmpty(AppController.Instance.IniEveDataSourceName))
			{
				comboBoxDataSource.Items.Add(AppController.Instance.IniEveDataSourceName);
				comboBoxDataSource.Text = AppController.Instance.IniEveDataSourceName;
			}

			textBoxDatabase.Text = AppController.Instance.IniEveDatabaseName;
			comboBoxAuthentication.Text = ((AppController.Instance.IniEveDatabaseUseIntegratedAuthentication) ? "Windows Authentication" : "SQL Server Authentication");
			textBoxUsername.Text = AppController.Instance.IniEveDatabaseUsername;
			passwordBoxPassword.Password = AppController.Instance.IniEveDatabasePassword;

			textBoxUsername.IsEnabled = !AppController.Instance.IniEveDatabaseUseIntegratedAuthentication;
			passwordBoxPassword.IsEnabled = !AppController.Instance.IniEveDatabaseUseIntegratedAuthentication;

			buttonNext.IsEnabled = false;
		}

		private void ButtonTest_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					AppController.Instance.EveConnectionSuccess = false;
					AppController.Instance.IniEveDriverName = OdbcHelper.GetBestSqlServerDriver();
					AppController.Instance.IniEveDataSourceName = comboBoxDataSource.Text;
					AppController.Instance.IniEveDatabaseName = textBoxDatabase.Text;
					// Integrated authentication is chosen only when the shown text is exactly
					// "Windows Authentication"; any other text means SQL Server authentication
					// with the username and password.
					AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = (comboBoxAuthentication.Text == "Windows Authentication");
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
			catch (System.Exception ex)
			{
				MainWindow.ShowError(ex);
			}

			// This line is reached after success, failure or a caught exception. Because
			// EveConnectionSuccess was reset at the start, only a connection opened in this
			// attempt enables Next.
			buttonNext.IsEnabled = AppController.Instance.EveConnectionSuccess;
		}

		private async void ButtonFind_Click(object sender, RoutedEventArgs e)
		{
			comboBoxDataSource.Items.Clear();
			// The list is rebuilt only after FindDataSourcesAsync completes, and the await resumes
			// on the UI thread, so PopulateDataSources can update the controls.
			using (new DisableControl(buttonFind, comboBoxDataSource))
			{
				using (new WaitCursor())
				{
					await AppController.Instance.FindDataSourcesAsync();
					PopulateDataSources();
				}
			}
		}

		/// <summary>
		/// Null and empty names are skipped. The first entry equal to BestGuessLocalDataSource is
		/// selected. For example, with sources A, B, C and best guess B, index 1 is chosen, and
		/// later matches are ignored because the index is no longer -1. With no match, a single
		/// entry is selected automatically, while several entries leave nothing selected.
		/// </summary>
		private void PopulateDataSources()
		{
			comboBoxDataSource.Items.Clear();
			foreach (string dataSource in AppController.Instance.DataSources)
			{
				if (!string.IsNullOrEmpty(dataSource))
				{
					comboBoxDataSource.Items.Add(dataSource);
					if ((comboBoxDataSource.SelectedIndex == -1) &&
						(!string.IsNullOrEmpty(AppController.Instance.BestGuessLocalDataSource)) &&
						(dataSource.Equals(AppController.Instance.BestGuessLocalDataSource)))
					{
						comboBoxDataSource.Text = dataSource;
						comboBoxDataSource.SelectedIndex = comboBoxDataSource.Items.Count - 1;
					}
				}
			}

			if ((comboBoxDataSource.SelectedIndex == -1) && (comboBoxDataSource.Items.Count == 1))
			{
				comboBoxDataSource.SelectedIndex = 0;
			}
		}

		private void ComboBoxAuthentication_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only the first entry of the authentication list counts as integrated authentication,
			// and the setting is written to AppController as soon as the selection changes.
			AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = (comboBoxAuthentication.SelectedIndex == 0);
			textBoxUsername.IsEnabled = !AppController.Instance.IniEveDatabaseUseIntegratedAuthentication;
			passwordBoxPassword.IsEnabled = !AppController.Instance.IniEveDatabaseUseIntegratedAuthentication;
		}

		private void ComboBoxDataSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Copies the chosen item into Text, which the Test and Next handlers read. A cleared
			// selection (index -1) leaves typed text as it is.
			if ((comboBoxDataSource.SelectedIndex != -1) && (comboBoxDataSource.Items.Count > 0))
			{
				comboBoxDataSource.Text = comboBoxDataSource.Items.GetItemAt(comboBoxDataSource.SelectedIndex).ToString();
			}
		}

		protected override void ButtonNext_Click(object sender, RoutedEventArgs e)
		{
			// Eve is deselected, or cloud: the locked fields are not taken, the page is passed through.
			if ((!AppController.Instance.IniUseEve) || (AppController.Instance.IniUseEveCloud))
			{
				base.ButtonNext_Click(sender, e);
				return;
			}

			AppController.Instance.IniEveDriverName = OdbcHelper.GetBestSqlServerDriver();
			AppController.Instance.IniEveDataSourceName = comboBoxDataSource.Text;
			AppController.Instance.IniEveDatabaseName = textBoxDatabase.Text;
			AppController.Instance.IniEveDatabaseUseIntegratedAuthentication = (comboBoxAuthentication.Text == "Windows Authentication");
			AppController.Instance.IniEveDatabaseUsername = textBoxUsername.Text;
			AppController.Instance.IniEveDatabasePassword = passwordBoxPassword.Password;
			AppController.Instance.BuildConnectionString();

			base.ButtonNext_Click(sender, e);
		}

		#endregion Event Handlers
	}
}
