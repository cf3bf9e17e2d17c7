/*
 * Queues an action to run through BeginInvoke.
 */
using System;

namespace Components.Framework.Mvvm
{
    public interface IDispatcher
    {
        void BeginInvoke(Action action);
    }
}
