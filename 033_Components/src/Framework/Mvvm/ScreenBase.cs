namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Screen that moves through New, Activated, Deactivated, Closing and Closed; derived screens
    /// hook the OnActivateScreen, OnDeactivateScreen and OnDisposeScreen steps.
    /// </summary>
    public abstract class ScreenBase : ViewModelBase, IScreen
    {
        private ScreenState screenState = ScreenState.New;
        private string displayName;
        private bool isDisposed;

        public event ScreenStateChangedEventHandler ScreenStateChanged;

        public ScreenState ScreenState
        {
            get { return screenState; }
            private set
            {
                var oldState = screenState;
                if (Set(ref screenState, value))
                {
                    NotifyPropertyChanged(nameof(IsActive));
                    ScreenStateChanged?.Invoke(this, new ScreenStateChangedEventArgs(oldState, value));
                }
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            protected set { Set(ref displayName, value); }
        }

        public IScreen Parent { get; set; }

        public bool IsActive => screenState == ScreenState.Activated;

        public void Activate()
        {
            if (IsActive || screenState == ScreenState.Closing || screenState == ScreenState.Closed)
            {
                return;
            }
            ScreenState = ScreenState.Activated;
            OnActivateScreen();
        }

        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }
            ScreenState = ScreenState.Deactivated;
            OnDeactivateScreen();
        }

        public void Close()
        {
            if (screenState == ScreenState.Closing || screenState == ScreenState.Closed)
            {
                return;
            }
            Deactivate();
            ScreenState = ScreenState.Closing;
            ScreenState = ScreenState.Closed;
            Dispose();
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            OnDisposeScreen();
        }

        protected virtual void OnActivateScreen()
        {
        }

        protected virtual void OnDeactivateScreen()
        {
        }

        protected virtual void OnDisposeScreen()
        {
        }
    }
}
