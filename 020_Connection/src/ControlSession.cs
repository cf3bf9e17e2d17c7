using System;
using System.Collections.Generic;
using SYTELOR.Utilities;
using SYTELOR.Utilities.common;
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
    /// between StartCommandAndControl and EndControl (written from CDC4Connection's calls). While it runs, the
    /// panel's live events go to its observer; it creates the controls its callers ask for.
    /// </summary>
    internal sealed class PanelControlSession : ControlHandle
    {
        /// <summary>
        /// The controls a session creates, by the interface their callers ask for.
        /// </summary>
        private static readonly Dictionary<Type, PanelControlFactory> Controls = new Dictionary<Type, PanelControlFactory>
        {
            { typeof(IControlCDC), CdcController.Create }
        };

        private readonly IPanelStatusObserver observer;

        internal PanelControlSession(CDC4Connection connection, IPanelStatusObserver observer, IDisposable resource)
            : base(connection, observer, resource)
        {
            this.observer = observer;
        }

        internal void StartCommandAndControl()
        {
            RunOnWorker();
        }

        /// <summary>
        /// Creates the control of the kind asked for, on the given devices; a kind no control is written for is
        /// refused.
        /// </summary>
        internal T BeginControl<T>(int[] siteIndices) where T : SYTELOR.Utilities.IPanelControl
        {
            PanelControlFactory factory;
            if (!Controls.TryGetValue(typeof(T), out factory))
            {
                throw new NotSupportedException(typeof(T).Name);
            }
            return (T)factory(this, GetConnection(), siteIndices);
        }

        /// <summary>
        /// Hands the panel's live events to the observer (the command &amp; control controller listens for them).
        /// </summary>
        protected override void DoWork()
        {
            GetConnection().SetLiveEventListener(observer as ILiveEventListener);
        }

        /// <summary>
        /// Runs the session: its work, then the worker's wait for the stop; the live events stop with it.
        /// </summary>
        protected override void RunWorkLoop()
        {
            DoWork();
            try
            {
                base.RunWorkLoop();
            }
            finally
            {
                GetConnection().SetLiveEventListener(null);
            }
        }
    }
}
