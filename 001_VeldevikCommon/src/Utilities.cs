using System;

namespace Veldevik.Common
{
    public static class Utilities
    {
        /// <summary>
        /// Disposes the object, if any and disposable, and clears the reference to it.
        /// </summary>
        public static void Dispose<T>(ref T value) where T : class
        {
            var disposable = value as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            value = null;
        }
    }
}
