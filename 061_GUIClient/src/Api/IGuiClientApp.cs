using System;

namespace GUIClient.Api
{
    /// <summary>
    /// The client application: sets up, logs in and runs the main window with the given services.
    /// </summary>
    internal interface IGuiClientApp
    {
        void Main(IServiceProvider serviceProvider);
    }
}
