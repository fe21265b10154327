using System;
using System.Windows.Input;

namespace Jam.UI.Windows.Input
{
    /// <summary>
    ///     Set cursor icon during an operation at the end of a block.
    /// </summary>
    /// <example>
    /// <code>
    ///   using(new CursorSwitch())
    ///   {
    ///     _your code_
    ///    }
    /// </code>
    /// </example>
    public class CursorSwitch : IDisposable
    {
        private readonly Cursor m_OldCursor;
        private bool m_Disposed;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CursorSwitch" /> class.
        /// </summary>
        public CursorSwitch()
            : this(Cursors.Wait)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CursorSwitch" /> class.
        /// </summary>
        /// <param name="pCursorToSet">The cursor to set.</param>
        public CursorSwitch(Cursor pCursorToSet)
        {
            // The replaced override, possibly null, is kept so it can be put back. Nested switches
            // must be disposed in reverse order.
            m_OldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = pCursorToSet;
        }

        /// <summary>
        ///     Finalizes an instance of the <see cref="CursorSwitch" /> class.
        /// </summary>
        ~CursorSwitch()
        {
            Dispose(false);
        }

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose, finalization is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            // The flag limits the restore to one run, so a second Dispose does not overwrite a
            // cursor set later. The finalizer runs off the UI thread and leaves the cursor alone.
            if (!m_Disposed && disposing) {
                Mouse.OverrideCursor = m_OldCursor;
            }

            m_Disposed = true;
        }
    }
}
