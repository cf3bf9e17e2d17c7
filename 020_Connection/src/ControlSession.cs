using System;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;

namespace SYTELOR.Panel.Connection
{
    /// <summary>
    /// A session that owns the panel connection while it runs (written from its callers: ControlHandle
    /// derives from it, CDC4Connection holds the running one through SetActiveControl/ReleaseActiveControl).
    /// </summary>
    internal abstract class ControlSession
    {
        private readonly CDC4Connection connection;
        private readonly IUdProgressIndicator progressIndicator;

        protected ControlSession(CDC4Connection connection, IUdProgressIndicator progressIndicator)
        {
            this.connection = connection;
            this.progressIndicator = progressIndicator;
        }

        internal CDC4Connection GetConnection()
        {
            return connection;
        }

        internal IUdProgressIndicator GetProgressIndicator()
        {
            return progressIndicator;
        }

        protected abstract void RunWorkLoop();

        /// <summary>
        /// Takes the connection for this session, runs its work and releases the connection.
        /// </summary>
        protected void Run(object state)
        {
            connection.SetActiveControl(this);
            try
            {
                RunWorkLoop();
            }
            finally
            {
                connection.ReleaseActiveControl(this);
            }
        }
    }

    /// <summary>
    /// The command &amp; control session on a connected panel: a worker that owns the connection
    /// between StartCommandAndControl and EndControl (written from CDC4Connection's calls).
    /// </summary>
    internal sealed class PanelControlSession : ControlHandle
    {
        internal PanelControlSession(CDC4Connection connection, IPanelStatusObserver observer, IDisposable resource)
            : base(connection, observer, resource)
        {
        }

        internal void StartCommandAndControl()
        {
            RunOnWorker();
        }

        internal T BeginControl<T>(int[] siteIndices) where T : SYTELOR.Utilities.IPanelControl
        {
            // The panel's control classes (IControlCDC's door, lift and reader commands) exist nowhere in the tree.
            throw new NotSupportedException(typeof(T).Name);
        }

        protected override void DoWork()
        {
        }
    }
}
