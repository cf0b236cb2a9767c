/*
 * Base window for wizard pages. On load it fills the page counter and shows or enables Back, Next
 * and Finish from the page's WindowNumber and the shared static totals. It passes each navigation
 * button click to AppController. Every page shares the static counts, and a page reads them when
 * it loads.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ValraRel
{
	public class WizardWindowBase : Window
	{
		public int WindowNumber;
		public static int WindowNumbersTotal;
		public static int WindowNumbersMax;

		protected virtual void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			var labelNumber = (Label)FindName("labelNumber");
			var buttonBack = (Button)FindName("buttonBack");
			var buttonNext = (Button)FindName("buttonNext");
			var buttonFinish = (Button)FindName("buttonFinish");

			if (labelNumber != null)
			{
				int number = WindowNumber;
				// When fewer pages are in use than the maximum, pages after the third are numbered
				// down by the gap; with WindowNumber 5, total 4 and max 6, the label reads 3/4.
				if (number > 3 && WindowNumbersTotal < WindowNumbersMax)
				{
					number = WindowNumber + WindowNumbersTotal - WindowNumbersMax;
				}

				labelNumber.Content = string.Format("{0}/{1}", number, WindowNumbersTotal);
			}

			if (buttonBack != null)
			{
				buttonBack.IsEnabled = (WindowNumber > 1);
				buttonBack.Visibility = (buttonBack.IsEnabled) ? Visibility.Visible : Visibility.Hidden;
			}

			if (buttonNext != null)
			{
				buttonNext.IsEnabled = (WindowNumber < WindowNumbersMax);
				buttonNext.Visibility = (buttonNext.IsEnabled) ? Visibility.Visible : Visibility.Hidden;
			}

			if (buttonFinish != null)
			{
				// Finish is only disabled, not hidden, on pages before the last.
				buttonFinish.IsEnabled = (WindowNumber == WindowNumbersMax);
			}
		}

		protected virtual void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
		protected virtual void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.WizardCancel(this);
		}

		protected virtual void ButtonNext_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.WizardNext(this);
		}

		protected virtual void ButtonBack_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.WizardBack(this);
		}

		protected virtual void ButtonFinish_Click(object sender, RoutedEventArgs e)
		{
			AppController.Instance.WizardFinish(this);
		}
	}
}
