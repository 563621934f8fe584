using System;

namespace AxMRDLLST91.Class
{
    // The base of the classes that hold outside resources (RuntimeDLL): the usual dispose pattern.
    public class DisposeClass : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
