/*
 * Asks whether Eve is used at all and records the answer in AppController.IniUseEve, which the Eve
 * setup pages check to decide whether to lock themselves.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValraRel
{
	// ------------------------------------------------------------------------
	public partial class WizardUseEve : WizardWindowBase
	{
		// --------------------------------------------------------------------
		#region Constructors ---------------------------------------------------

		public WizardUseEve()
		{
			InitializeComponent();
		}

		#endregion Constructors

		// --------------------------------------------------------------------
		#region Event Handlers -------------------------------------------------

		protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			base.OnWindowLoaded(sender, e);

			// Next stays disabled, so the page is left only through Yes or No, which set the flag
			// and then call ButtonNext_Click directly.
			buttonNext.IsEnabled = false;
		}

		private void ButtonYes_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.IniUseEve = true;
			ButtonNext_Click(sender, e);
		}

		private void ButtonNo_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.IniUseEve = false;
			ButtonNext_Click(sender, e);
		}

		#endregion Event Handlers
	}
}
