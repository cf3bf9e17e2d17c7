using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ZalvaRel.Extensions;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace GUIClient {
    // The timer services of the main window, as PanelExplorer.MagicMessageVariant.cs (an older variant,
    // left out of the build) has them.
    partial class PanelExplorer {
        #region Timer services
        /// <summary>
        /// Releases the device locks that the locker selects, working on a snapshot of the panel
        /// list.
        /// </summary>
        private class ReleaseDevicesCheckTimerService {
            private readonly PanelExplorer parent;

            private bool processing;

            internal ReleaseDevicesCheckTimerService(PanelExplorer parent) {
                this.parent = parent;
            }

            /// <summary>
            /// The processing flag drops overlapping timer ticks while a run is still queued or
            /// running. It is not synchronized, so two nearly simultaneous ticks could both pass.
            /// </summary>
            internal void Start() {
                if(this.processing) {
                    return;
                }
                this.processing = true;
                var data = this.parent.panelList.CloneMap();
                ThreadPool.QueueUserWorkItem(this.Execute, data);
            }

            private void Execute(object state) {
                try {
                    // Runs on a thread pool thread. The release itself is marshalled back to the
                    // UI thread.
                    var data = state as IDictionary<int, SysPanelData>;
                    var toRelease = this.parent.deviceLocker.SelectDevicesToBeReleased(data.Keys);
                    this.parent.InvokeIfRequired(() => this.parent.ReleaseDevices(toRelease));
                }
                catch(Exception) { }
                finally {
                    // The flag is cleared even after a failure, so the next tick can retry.
                    // Exceptions are swallowed.
                    this.processing = false;
                }
            }
        }

        /// <summary>
        /// Reads panel account codes off the UI thread, then completes the progress update on the
        /// UI thread.
        /// </summary>
        private class ProgressTimerService {
            private readonly IUdDbConnectionFactory appDbFactory;
            private readonly IUdFailureLog failureLog;
            private readonly ILog log;
            private readonly PanelExplorer parent;

            private bool processing;

            internal ProgressTimerService(IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, ILog log, PanelExplorer parent) {
                this.appDbFactory = appDbFactory;
                this.failureLog = failureLog;
                this.log = log;
                this.parent = parent;
            }

            internal void Start() {
                if(this.processing) {
                    return;
                }
                this.processing = true;
                var data = this.parent.panelList.CloneMap();
                ThreadPool.QueueUserWorkItem(this.Execute, data);
            }

            private void Execute(object state) {
                try {
                    var panels = state as IDictionary<int, SysPanelData>;
                    var codes = SysPanelData.GetPanelAccountCodes(this.appDbFactory, this.failureLog, this.log, panels.Keys);
                    this.parent.InvokeIfRequired(() => this.parent.panelProgressTimer_Complete(panels, codes));
                    // This runs on the pool thread, not through InvokeIfRequired.
                    this.parent.UpdatePanelGroups(panels);
                }
                catch(Exception) { }
                finally {
                    this.processing = false;
                }
            }
        }
        #endregion

    }
}
