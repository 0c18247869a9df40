/*
 * Shows the wait cursor until disposed: it saves the current override cursor, sets the wait
 * cursor, and Dispose puts the saved one back, so nested uses unwind in order.
 */
using System;
using System.Windows.Input;

namespace WELVALIA.Management.MMC.UI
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
