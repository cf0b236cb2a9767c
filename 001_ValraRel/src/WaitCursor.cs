/*
 * Shows the wait cursor across the application while a using block runs, then restores whatever
 * override cursor was set before, so nested uses unwind correctly.
 */
using System;
using System.Windows.Input;

namespace ValraRel
{
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
