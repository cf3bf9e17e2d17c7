namespace SYTELOR.Utilities.Cache
{
    using System;

    /// <summary>
    /// A value created on first use and held only weakly, so it is created again after the garbage
    /// collector has taken it.
    /// </summary>
    public abstract class LazyWeakReference<T>
        where T : class
    {
        private readonly WeakReference reference = new WeakReference(null);
        private readonly object syncRoot = new object();

        public T Value
        {
            get
            {
                lock (syncRoot)
                {
                    T value = reference.Target as T;
                    if (value == null)
                    {
                        value = CreateInstance();
                        reference.Target = value;
                    }
                    return value;
                }
            }
        }

        protected abstract T CreateInstance();

        /// <summary>
        /// Disposes the value if it is still held and disposable, and forgets it, so the next use
        /// creates it again.
        /// </summary>
        public void Release()
        {
            lock (syncRoot)
            {
                (reference.Target as IDisposable)?.Dispose();
                reference.Target = null;
            }
        }
    }
}
