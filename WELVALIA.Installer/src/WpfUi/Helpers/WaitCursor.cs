/*
 * Shows the wait cursor for the lifetime of a using block, then restores whatever override cursor
 * was set before, so nested uses unwind in order.
 */
using System;
using System.Windows.Input;

namespace WELVALIA.Installer.WpfUi.Helpers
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
