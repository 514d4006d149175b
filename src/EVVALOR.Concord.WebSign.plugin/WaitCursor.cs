/*
 * Sets the application-wide WPF override cursor to the wait cursor on construction, and Dispose
 * puts back whatever override was there before; repeated Dispose calls restore that same saved
 * cursor each time.
 */
using System;
using System.Windows.Input;

namespace EVVALOR.Concord.WebSign.plugin
{
    /// <summary>
    /// WaitCursor shows/hides wait cursor using "using" statement keyword
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }

        #endregion
    }
}
