/*
 * Base for disposable types: IsDisposed is set before the override runs, so any repeated Dispose
 * call returns at once.
 */
using System;

namespace ValleFen.Core
{
    public abstract class DisposableObject : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
