/*
 * Lets the user choose whether inspections are printed, which printer to use and how many copies,
 * and stores these choices in AppController. On load the page shows the stored settings, and it
 * discovers printers only if none are known yet; Find repeats the discovery. Finish is enabled
 * only while TestFinish holds, and this is re-checked whenever either drop-down changes. Clicking
 * Finish writes all three settings before the base handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrisaTra;

namespace ValraRel
{
	// ------------------------------------------------------------------------
	public partial class WizardSetupPrinting : WizardWindowBase
	{
		// --------------------------------------------------------------------
		#region Constructors ---------------------------------------------------

		public WizardSetupPrinting()
		{
			InitializeComponent();
		}

		#endregion Constructors

		// --------------------------------------------------------------------
		#region Event Handlers -------------------------------------------------

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			base.OnWindowLoaded(sender, e);

			// The first entry means print and the second means do not print; TestFinish and
			// ButtonFinish_Click rely on the same order.
			comboBoxPrintInspections.SelectedIndex = AppController.Instance.IniPrintInspections ? 0 : 1;

			if ((AppController.Instance.Printers == null) || (AppController.Instance.Printers.Count == 0))
			{
				AppController.Instance.FindPrinters();
			}
			PopulatePrinters();

			if (!string.IsNullOrEmpty(AppController.Instance.IniPrinterName))
			{
				// A stored printer name overrides the default chosen by PopulatePrinters.
				comboBoxPrinter.Text = AppController.Instance.IniPrinterName;
			}

			comboBoxPrintCopies.Text = AppController.Instance.IniPrintCopyCount.ToString();

			buttonFinish.IsEnabled = TestFinish();
		}

		private void ButtonFind_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.FindPrinters();
			PopulatePrinters();
		}

		private void PopulatePrinters()
		{
			using (new DisableControl(buttonFind, comboBoxPrinter))
			{
				comboBoxPrinter.SelectedIndex = -1;
				comboBoxPrinter.Items.Clear();
				comboBoxPrinter.Items.Add("Loading ...");
				comboBoxPrinter.Text = "Loading ...";

				comboBoxPrinter.Items.Clear();
				// The entry equal to DefaultPrinterName is selected, and if no entry matches, the
				// first printer is selected instead.
				foreach (string printer in AppController.Instance.Printers)
				{
					comboBoxPrinter.Items.Add(printer);
					if (printer == AppController.Instance.DefaultPrinterName)
						comboBoxPrinter.SelectedIndex = comboBoxPrinter.Items.Count - 1;
				}

				if (comboBoxPrinter.SelectedIndex == -1)
					comboBoxPrinter.SelectedIndex = 0;
			}
		}

		private async void ButtonTest_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.IniPrinterName = comboBoxPrinter.Text;
			await AppController.Instance.TestPrinterAsync();
		}

		protected override void ButtonFinish_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.IniPrintInspections = (comboBoxPrintInspections.SelectedIndex == 0);
			AppController.Instance.IniPrinterName = comboBoxPrinter.Text;
			// Convert.ToInt32 throws on text that is not a whole number, and in that case the base
			// Finish handler is not reached.
			AppController.Instance.IniPrintCopyCount = Convert.ToInt32(comboBoxPrintCopies.Text);

			base.ButtonFinish_Click(sender, e);
		}

		private bool TestFinish()
		{
			// For example, with index 1 (do not print) Finish is allowed whatever the printer.
			// With index 0 a printer must be selected, so index -1 keeps Finish disabled.
			return (
				(comboBoxPrintInspections.SelectedIndex == 1) ||
				((comboBoxPrintInspections.SelectedIndex == 0) && (comboBoxPrinter.SelectedIndex != -1))
			);
		}

		private void ComboBoxPrintInspections_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			buttonFinish.IsEnabled = TestFinish();
		}

		private void ComboBoxPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			buttonFinish.IsEnabled = TestFinish();
		}

		#endregion Event Handlers
	}
}
