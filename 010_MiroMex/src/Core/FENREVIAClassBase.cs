/*
 * Gives derived classes one disposal hook. Calling Dispose runs the overridable Dispose(bool) with
 * true and suppresses finalization, and the finalizer calls it with false if Dispose was never
 * called.
 */
using System;

namespace MiroMex.Core
{
    /// <summary>
    /// FENREVIA class base
    /// </summary>
    public abstract class FENREVIAClassBase : IDisposable
    {

        #region - Destructor -

        ~FENREVIAClassBase()
        {
            Dispose(false);
        }

        #endregion

        #region - Implements for IDisposable -

        bool m_disposed;

        public void Dispose()
        {

            DisposeAction(true);
            GC.SuppressFinalize(this);
        }

        void DisposeAction(bool disposing)
        {
            // The flag is set before the override runs, so a repeated Dispose call returns here
            // without running cleanup again.
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;

            Dispose(disposing);
        }

        protected virtual void Dispose(bool disposing)
        {
            /// nothing to do
        }

        #endregion

    }

}
