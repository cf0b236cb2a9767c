/*
 * Disables one or two controls for the lifetime of a using block, then Dispose puts back the
 * enabled state each control had before.
 */
using System;
using System.Windows.Controls;

namespace ValraRel
{
    public class DisableControl : IDisposable
    {
        private Control _control1;
        private Control _control2;
        /// <summary>
        /// This default only matters when the matching control was null, and Dispose skips that
        /// control anyway.
        /// </summary>
        private bool _previousState1 = true;
        private bool _previousState2 = true;

        public DisableControl(Control control1, Control control2 = null)
        {
            if (control1 != null)
            {
                _control1 = control1;
                // Captured before disabling, so a control that was already disabled stays disabled
                // after Dispose.
                _previousState1 = _control1.IsEnabled;
                _control1.IsEnabled = false;
            }
            if (control2 != null)
            {
                _control2 = control2;
                _previousState2 = _control2.IsEnabled;
                _control2.IsEnabled = false;
            }
        }

        public void Dispose()
        {
            if (_control1 != null)
            {
                _control1.IsEnabled = _previousState1;
            }

            if (_control2 != null)
            {
                _control2.IsEnabled = _previousState2;
            }
        }
    }
}
