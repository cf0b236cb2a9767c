/*
 * Asks whether to use the cloud service, a choice offered only when IniUseEve is on. Yes or No
 * saves IniUseEveCloud and then runs the Next button's handler. When IniUseEve is off, both
 * choices are disabled and Next is the only way forward.
 */
using System.Windows;
using System.Windows.Controls;
using BrisaTra;

namespace ValraRel
{
    /// <summary>
    /// Interaction logic for WizardUseEveCloud.xaml
    /// </summary>
    public partial class WizardUseEveCloud : WizardWindowBase
    {
        public WizardUseEveCloud()
        {
            this.InitializeComponent();
        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            if (AppController.Instance.IniUseEve == false)
            {
                buttonYes.IsEnabled = false;
                buttonNo.IsEnabled = false;
                buttonNext.IsEnabled = true;
            }
            else
            {
                // With IniUseEve on, Next is disabled, so the user has to answer Yes or No.
                buttonNext.IsEnabled = false;
            }
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            AppController.Instance.IniUseEveCloud = true;
            // Calls the Next handler with the same sender and arguments, so a single click both
            // records the answer and does what Next does.
            this.ButtonNext_Click(sender, e);
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            AppController.Instance.IniUseEveCloud = false;
            this.ButtonNext_Click(sender, e);
        }
    }
}
