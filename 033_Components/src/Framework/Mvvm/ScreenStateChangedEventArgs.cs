using System;

namespace Components.Framework.Mvvm
{
    public class ScreenStateChangedEventArgs : EventArgs
    {
        public ScreenStateChangedEventArgs(ScreenState oldState, ScreenState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public ScreenState OldState { get; private set; }
        public ScreenState NewState { get; private set; }
    }
}
