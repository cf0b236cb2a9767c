using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using BrisaTra;

namespace ValraRel
{
	/// <summary>
	/// Interaction logic for WizardSetupImportExport.xaml
	/// </summary>
	public partial class WizardSetupImportExport: WizardWindowBase
	{


		public WizardSetupImportExport() : base()
		{

			InitializeComponent();

		}


		/// <summary>
		/// When the window is loaded
		/// </summary>
		protected override void OnWindowLoaded( object sender, RoutedEventArgs e )
		{
			base.OnWindowLoaded( sender, e );

			textBoxArchiveFolder.Text = AppController.Instance.IniBraneZaServiceArchiveFolder;
			if( string.IsNullOrEmpty( textBoxArchiveFolder.Text ) ) {
				// The default folder is "BraneZa" under the user's Documents folder. It is
				// created and opened to everyone only when no folder has been configured yet; a
				// configured folder is never created here.
				AppController.Instance.IniBraneZaServiceArchiveFolder = System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal ), "BraneZa" );
				textBoxArchiveFolder.Text = AppController.Instance.IniBraneZaServiceArchiveFolder;
				if( System.IO.Directory.Exists( textBoxArchiveFolder.Text ) == false ) {
					System.IO.Directory.CreateDirectory( textBoxArchiveFolder.Text );
					AccessPermissions.SetDirectoryFullAccessPermissionsForEveryone( textBoxArchiveFolder.Text );
				}
			}
			// Setting Text on a non-editable combo box selects the item with matching content. A
			// stored value outside 1, 5, 10, 15, 30 and 60 leaves SelectedIndex at -1, which keeps
			// Next disabled.
			comboBoxInterval.Text = Convert.ToString( AppController.Instance.IniBraneZaServiceInterval );

			// check use of Eve
			if( AppController.Instance.IniUseEve == false ) {
				// Index 1 is "No". Without the database, neither import nor export can be turned
				// on.
				comboBoxImportCustomers.SelectedIndex = 1;
				comboBoxImportCustomers.IsEnabled = false;
				comboBoxExportInspections.SelectedIndex = 1;
				comboBoxExportInspections.IsEnabled = false;
			} else {
				// Index 0 is "Yes" and index 1 is "No", matching the item order in the XAML.
				comboBoxImportCustomers.SelectedIndex = ( AppController.Instance.IniEveImportCustomers == true ? 0 : 1 );
				comboBoxExportInspections.SelectedIndex = ( AppController.Instance.IniEveExportInspections == true ? 0 : 1 );
			}

			buttonNext.IsEnabled = TestNext();

		}


		/// <summary>
		/// When the find button is clicked
		/// </summary>
		private void ButtonFind_Click( object sender, RoutedEventArgs e )
		{
			try {

				// show folder browser dialog
				using( FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog() ) {
					// The dialog starts in the current folder only if that folder exists;
					// otherwise it starts in Documents.
					if( System.IO.Directory.Exists( textBoxArchiveFolder.Text ) ) {
						folderBrowserDialog.SelectedPath = textBoxArchiveFolder.Text;
					} else {
						folderBrowserDialog.SelectedPath = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
					}
					// A cancelled dialog leaves the text unchanged.
					if( folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
						textBoxArchiveFolder.Text = folderBrowserDialog.SelectedPath;
					}
				}

			} catch( Exception ex ) {

				MainWindow.ShowError( ex );
			}

		}


		/// <summary>
		/// Test if can proceed
		/// </summary>
		private bool TestNext()
		{
			// The folder is only required to be non-empty. Whether it exists is not checked before
			// Next.
			return ( textBoxArchiveFolder.Text.Length > 0 && comboBoxInterval.SelectedIndex != -1 && comboBoxImportCustomers.SelectedIndex != -1 && comboBoxExportInspections.SelectedIndex != -1 );
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxInterval_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestNext();
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxImportCustomers_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestNext();
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxExportInspections_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestNext();
		}


		/// <summary>
		/// When the text changes
		/// </summary>
		private void TextBoxArchiveFolder_TextChanged( object sender, TextChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestNext();
		}


		/// <summary>
		/// When the next button is clicked
		/// </summary>
		protected override void ButtonNext_Click( object sender, RoutedEventArgs e )
		{
			AppController.Instance.IniBraneZaServiceArchiveFolder = textBoxArchiveFolder.Text;
			// The interval text is one of the listed minute values, for example "15" becomes 15.
			AppController.Instance.IniBraneZaServiceInterval = Convert.ToInt32( comboBoxInterval.Text );
			// Index 0 ("Yes") maps to true, and any other index maps to false.
			AppController.Instance.IniEveImportCustomers = ( comboBoxImportCustomers.SelectedIndex == 0 );
			AppController.Instance.IniEveExportInspections = ( comboBoxExportInspections.SelectedIndex == 0 );

			base.ButtonNext_Click( sender, e );
		}

	}

}
