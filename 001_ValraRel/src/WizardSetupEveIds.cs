/*
 * Lets the user choose a store, cost center, stock type and employee from Eve data, and stores
 * each choice's NameId and ID on AppController. On load, when Eve is off, every picker is disabled
 * and Next is enabled. Otherwise, if the connection holds, each empty box is filled by an
 * AppController.GetX fetch followed by the matching PopulateX, which also preselects a default.
 * The Find buttons repeat that fetch and populate for one box, and every fetch or selection change
 * re-runs TestComplete to enable or disable Next. Next re-reads all four boxes and resolves each
 * shown NameId back to its ID before handing on to the base class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using BrisaTra;

namespace ValraRel
{
	/// <summary>
	/// Interaction logic for WizardSetupEveIds.xaml
	/// </summary>
	public partial class WizardSetupEveIds: WizardWindowBase
	{

		public WizardSetupEveIds() : base()
		{

			InitializeComponent();

		}


		/// <summary>
		/// When the window is loaded
		/// </summary>
		protected override void OnWindowLoaded( object sender, RoutedEventArgs e )
		{
			base.OnWindowLoaded( sender, e );

			// TestComplete is bypassed here because it would keep Next disabled while any box has
			// no selection.
			if( AppController.Instance.IniUseEve == false ) {
				comboBoxStore.IsEnabled = false;
				comboBoxCostCenter.IsEnabled = false;
				comboBoxStockType.IsEnabled = false;
				comboBoxEmployee.IsEnabled = false;
				buttonFindStores.IsEnabled = false;
				buttonFindCostCenters.IsEnabled = false;
				buttonFindEmployees.IsEnabled = false;
				buttonFindStockTypes.IsEnabled = false;
				buttonNext.IsEnabled = true;
			} else {
				// Both the earlier connection result and a fresh EnsureConnection must succeed
				// before anything is fetched. The Items.Count checks let a box that already has
				// entries keep them, and its selection, if this runs again.
				if( AppController.Instance.EveConnectionSuccess == true && EveDbController.Instance.EnsureConnection( AppController.Instance.IniEveDatabaseConnectionString ) ) {
					if( comboBoxStore.Items.Count == 0 ) {
						AppController.Instance.GetStores();
						PopulateStores();
					}
					if( comboBoxCostCenter.Items.Count == 0 ) {
						AppController.Instance.GetCostCenters();
						PopulateCostCenters();
					}
					if( comboBoxStockType.Items.Count == 0 ) {
						AppController.Instance.GetStockTypes();
						PopulateStockTypes();
					}
					if( comboBoxEmployee.Items.Count == 0 ) {
						AppController.Instance.GetEmployees();
						PopulateEmployees();
					}
				}
				// If the connection check fails, the boxes stay empty, so Next stays disabled
				// until a Find button fills all four.
				buttonNext.IsEnabled = TestComplete();
			}

		}


		/// <summary>
		/// When the find stores button is clicked
		/// </summary>
		private void ButtonFindStores_Click( object sender, RoutedEventArgs e )
		{
			// Populating rebuilds the list and reapplies the default choice, so any earlier manual
			// selection in this box is replaced.
			AppController.Instance.GetStores();
			PopulateStores();
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the find cost centers button is clicked
		/// </summary>
		private void ButtonFindCostCenters_Click( object sender, RoutedEventArgs e )
		{
			AppController.Instance.GetCostCenters();
			PopulateCostCenters();
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the find stock types button is clicked
		/// </summary>
		private void ButtonFindStockTypes_Click( object sender, RoutedEventArgs e )
		{
			AppController.Instance.GetStockTypes();
			PopulateStockTypes();
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the find employees button is clicked
		/// </summary>
		private void ButtonFindEmployees_Click( object sender, RoutedEventArgs e )
		{
			AppController.Instance.GetEmployees();
			PopulateEmployees();
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// Test completeness
		/// </summary>
		private bool TestComplete()
		{
			// SelectedIndex is -1 when nothing is selected, which is always the case for an empty
			// box, so Next needs all four boxes filled and selected.
			return ( comboBoxStore.SelectedIndex != -1 && comboBoxCostCenter.SelectedIndex != -1 && comboBoxStockType.SelectedIndex != -1 && comboBoxEmployee.SelectedIndex != -1 );
		}


		/// <summary>
		/// Populate the stores
		/// </summary>
		private void PopulateStores()
		{
			try {

				buttonFindStores.IsEnabled = false;
				comboBoxStore.IsEnabled = false;
				comboBoxStore.SelectedIndex = -1;
				comboBoxStore.Items.Clear();
				comboBoxStore.Items.Add( "Loading ..." );
				comboBoxStore.Text = "Loading ...";

				comboBoxStore.Items.Clear();
				// Preselects the first store whose lowercased name contains neither "training" nor
				// "test". For example, with "Test Shop" and then "Main", index 1 is chosen. That
				// store's ID and NameId are written to AppController at once.
				bool selected = false;
				foreach( EveStore store in AppController.Instance.EveStores ) {
					comboBoxStore.Items.Add( store.NameId );

					string n = store.SoStoreNameTx.ToLower();
					if( selected == false && !n.Contains( "training" ) && !n.Contains( "test" ) ) {
						comboBoxStore.SelectedIndex = comboBoxStore.Items.Count - 1;
						AppController.Instance.IniEveStoreId = store.SoStoreId;
						AppController.Instance.IniEveStoreNameId = store.NameId;
						selected = true;
					}
				}
				// Runs when every store name matched "training" or "test": the first entry is
				// selected, and its ID is found by matching the box text against NameId. Only the
				// ID is set on this path.
				if( comboBoxStore.SelectedIndex == -1 && comboBoxStore.Items.Count > 0 ) {
					comboBoxStore.SelectedIndex = 0;
					AppController.Instance.IniEveStoreId = AppController.Instance.EveStores.Find( x => x.NameId.Equals( comboBoxStore.Text ) ).SoStoreId;
				}

				buttonFindStores.IsEnabled = true;
				comboBoxStore.IsEnabled = true;

			} catch( Exception ex ) {

				// On failure the box is emptied but left enabled, with its Find button, so the
				// user can retry after the error is shown.
				comboBoxStore.Text = string.Empty;
				comboBoxStore.Items.Clear();

				buttonFindStores.IsEnabled = true;
				comboBoxStore.IsEnabled = true;

				MainWindow.ShowError( ex );

			}
		}


		/// <summary>
		/// Populate the cost centers
		/// </summary>
		private void PopulateCostCenters()
		{
			try {

				buttonFindCostCenters.IsEnabled = false;
				comboBoxCostCenter.IsEnabled = false;
				comboBoxCostCenter.SelectedIndex = -1;
				comboBoxCostCenter.Items.Clear();
				comboBoxCostCenter.Items.Add( "Loading ..." );
				comboBoxCostCenter.Text = "Loading ...";

				comboBoxCostCenter.Items.Clear();
				// Same default rule as stores, applied to CCCostCenterTx: the first cost center
				// without "training" or "test" is chosen.
				bool selected = false;
				foreach( EveCostCenter costCenter in AppController.Instance.EveCostCenters ) {
					comboBoxCostCenter.Items.Add( costCenter.NameId );

					string n = costCenter.CCCostCenterTx.ToLower();
					if( selected == false && !n.Contains( "training" ) && !n.Contains( "test" ) ) {
						comboBoxCostCenter.SelectedIndex = comboBoxCostCenter.Items.Count - 1;
						AppController.Instance.IniEveCostCenterId = costCenter.CCCostCenterId;
						AppController.Instance.IniEveCostCenterNameId = costCenter.NameId;
						selected = true;
					}
				}
				// Falls back to the first entry when every cost center name matched "training" or
				// "test".
				if( comboBoxCostCenter.SelectedIndex == -1 && comboBoxCostCenter.Items.Count > 0 ) {
					comboBoxCostCenter.SelectedIndex = 0;
					AppController.Instance.IniEveCostCenterId = AppController.Instance.EveCostCenters.Find( x => x.NameId.Equals( comboBoxCostCenter.Text ) ).CCCostCenterId;
				}

				buttonFindCostCenters.IsEnabled = true;
				comboBoxCostCenter.IsEnabled = true;

			} catch( Exception ex ) {

				comboBoxCostCenter.Text = string.Empty;
				comboBoxCostCenter.Items.Clear();

				buttonFindCostCenters.IsEnabled = true;
				comboBoxCostCenter.IsEnabled = true;

				MainWindow.ShowError( ex );

			}
		}


		/// <summary>
		/// Populate the stock types
		/// </summary>
		private void PopulateStockTypes()
		{
			try {

				buttonFindStockTypes.IsEnabled = false;
				comboBoxStockType.IsEnabled = false;
				comboBoxStockType.SelectedIndex = -1;
				comboBoxStockType.Items.Clear();
				comboBoxStockType.Items.Add( "Loading ..." );
				comboBoxStockType.Text = "Loading ...";

				comboBoxStockType.Items.Clear();
				// For each entry in list order, three tests run in turn: a cylinder-or-tank name
				// that also mentions test or inspection, then "servic", then "periodic". The first
				// entry passing any of them wins, not the best match across the list. For example,
				// with "Service" before "Cylinder Test", "Service" at index 0 is chosen.
				bool selected = false;
				foreach( EveStockType stockType in AppController.Instance.EveStockTypes ) {

					string n = stockType.STStockTypeTx.ToLower();
					comboBoxStockType.Items.Add( stockType.NameId );
					if( selected == false ) {
						if( n.Contains( "cylinder" ) || n.Contains( "tank" ) ) {
							if( n.Contains( "test" ) || n.Contains( "inspection" ) ) {
								comboBoxStockType.SelectedIndex = comboBoxStockType.Items.Count - 1;
								AppController.Instance.IniEveStockTypeId = stockType.STStockTypeId;
								AppController.Instance.IniEveStockTypeNameId = stockType.NameId;
								selected = true;
							}
						}
					}
					if( selected == false && n.Contains( "servic" ) ) {
						comboBoxStockType.SelectedIndex = comboBoxStockType.Items.Count - 1;
						AppController.Instance.IniEveStockTypeId = stockType.STStockTypeId;
						AppController.Instance.IniEveStockTypeNameId = stockType.NameId;
						selected = true;
					}
					if( selected == false && n.Contains( "periodic" ) ) {
						comboBoxStockType.SelectedIndex = comboBoxStockType.Items.Count - 1;
						AppController.Instance.IniEveStockTypeId = stockType.STStockTypeId;
						AppController.Instance.IniEveStockTypeNameId = stockType.NameId;
						selected = true;
					}

				}
				// Falls back to the first entry when no stock type name matched any of the three
				// patterns.
				if( comboBoxStockType.SelectedIndex == -1 && comboBoxStockType.Items.Count > 0 ) {
					comboBoxStockType.SelectedIndex = 0;
					AppController.Instance.IniEveStockTypeId = AppController.Instance.EveStockTypes.Find( x => x.NameId.Equals( comboBoxStockType.Text ) ).STStockTypeId;
				}

				buttonFindStockTypes.IsEnabled = true;
				comboBoxStockType.IsEnabled = true;

			} catch( Exception ex ) {

				comboBoxStockType.Text = string.Empty;
				comboBoxStockType.Items.Clear();

				buttonFindStockTypes.IsEnabled = true;
				comboBoxStockType.IsEnabled = true;

				MainWindow.ShowError( ex );

			}
		}


		/// <summary>
		/// Populate the employees
		/// </summary>
		private void PopulateEmployees()
		{
			try {

				buttonFindEmployees.IsEnabled = false;
				comboBoxEmployee.IsEnabled = false;
				comboBoxEmployee.SelectedIndex = -1;
				comboBoxEmployee.Items.Clear();
				comboBoxEmployee.Items.Add( "Loading ..." );
				comboBoxEmployee.Text = "Loading ...";

				comboBoxEmployee.Items.Clear();
				// Unlike the other boxes, a later match here replaces an earlier one. A "cylinder"
				// match is not guarded by selected, so the last such employee wins. Until one is
				// found, each employee whose initials lack "training" and "test" takes the
				// selection in turn. For example, with initials "ab", "test1", "cd" and no
				// cylinder match, "cd" at index 2 ends up selected.
				bool selected = false;
				foreach( EveEmployee employee in AppController.Instance.EveEmployees ) {

					comboBoxEmployee.Items.Add( employee.NameId );

					string n = employee.EmInitialsTx.ToLower();
					if( n.Contains( "cylinder" ) ) {
						comboBoxEmployee.SelectedIndex = comboBoxEmployee.Items.Count - 1;
						AppController.Instance.IniEveEmployeeId = employee.EmEmpId;
						AppController.Instance.IniEveEmployeeNameId = employee.NameId;
						selected = true;
					}
					if( selected == false && ( ! n.Contains( "training" ) && ! n.Contains( "test" ) ) ) {
						comboBoxEmployee.SelectedIndex = comboBoxEmployee.Items.Count - 1;
						AppController.Instance.IniEveEmployeeId = employee.EmEmpId;
						AppController.Instance.IniEveEmployeeNameId = employee.NameId;
					}

				}
				// This fallback selects the last entry rather than the first, and it sets only the
				// ID.
				if( comboBoxEmployee.SelectedIndex == -1 && comboBoxEmployee.Items.Count > 0 ) {
					comboBoxEmployee.SelectedIndex = comboBoxEmployee.Items.Count - 1;
					AppController.Instance.IniEveEmployeeId = AppController.Instance.EveEmployees.Find( x => x.NameId.Equals( comboBoxEmployee.Text ) ).EmEmpId;
				}

				buttonFindEmployees.IsEnabled = true;
				comboBoxEmployee.IsEnabled = true;

			} catch( Exception ex ) {

				comboBoxEmployee.Text = string.Empty;
				comboBoxEmployee.Items.Clear();

				buttonFindEmployees.IsEnabled = true;
				comboBoxEmployee.IsEnabled = true;

				MainWindow.ShowError( ex );

			}
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxStore_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// Also fires while the Populate methods clear and reselect items, so Next is
			// re-checked during loading as well.
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxCostCenter_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxStockType_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the selection changes
		/// </summary>
		private void ComboBoxEmployee_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			buttonNext.IsEnabled = TestComplete();
		}


		/// <summary>
		/// When the next button is clicked
		/// </summary>
		protected override void ButtonNext_Click( object sender, RoutedEventArgs e )
		{
			// Without the database the combo boxes are empty, so there are no IDs to take.
			if( AppController.Instance.IniUseEve == false ) {
				base.ButtonNext_Click( sender, e );
				return;
			}

			// The text each box shows is taken as the final NameId, replacing whatever default the
			// Populate methods stored.
			AppController.Instance.IniEveStoreNameId = comboBoxStore.Text;
			AppController.Instance.IniEveCostCenterNameId = comboBoxCostCenter.Text;
			AppController.Instance.IniEveStockTypeNameId = comboBoxStockType.Text;
			AppController.Instance.IniEveEmployeeNameId = comboBoxEmployee.Text;

			// IDs are resolved again from the shown text, so a manual selection overrides the
			// default IDs. Each lookup takes the first entry whose NameId equals the text and
			// needs every box to show an entry from the loaded lists.
			AppController.Instance.IniEveStoreId = AppController.Instance.EveStores.Find( x => x.NameId.Equals( comboBoxStore.Text ) ).SoStoreId;
			AppController.Instance.IniEveCostCenterId = AppController.Instance.EveCostCenters.Find( x => x.NameId.Equals( comboBoxCostCenter.Text ) ).CCCostCenterId;
			AppController.Instance.IniEveStockTypeId = AppController.Instance.EveStockTypes.Find( x => x.NameId.Equals( comboBoxStockType.Text ) ).STStockTypeId;
			AppController.Instance.IniEveEmployeeId = AppController.Instance.EveEmployees.Find( x => x.NameId.Equals( comboBoxEmployee.Text ) ).EmEmpId;

			// The base handler runs only after all eight values are stored, so it always sees the
			// final choices.
			base.ButtonNext_Click( sender, e );
		}

	}

}
