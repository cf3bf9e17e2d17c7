using System;

namespace Components.Framework.Mvvm.Implementations
{
    /// <summary>
    /// Queues actions on the dispatcher of the thread that built it.
    /// </summary>
    internal sealed class Dispatcher : IDispatcher
    {
        private readonly System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        public void BeginInvoke(Action action)
        {
            dispatcher.BeginInvoke(action);
        }
    }
}
