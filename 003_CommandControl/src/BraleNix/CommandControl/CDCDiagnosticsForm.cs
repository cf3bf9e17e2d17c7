/*
 * Shows a diagnostics window with one button per station row on the left and a
 * CDCCommandControlView for the chosen row on the right. The host drives it through the
 * ColumnSettings interface. UpdateViewSetting stores the context and a DeviceOperation, then on
 * the UI thread queries the rows and builds the buttons and the view. Clicking a button disposes
 * the current view and builds a new one from the pair of ids kept as a List<int> in that button's
 * Tag. Flag updates go to the current view, and SetControlValue matches version replies to
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BraleNix.CommandControl.CDC;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace BraleNix.CommandControl
{
    public class CDCDiagnosticsForm : Form, ColumnSettings
    {
        #region attributes
        /// <summary>
        /// Filters the station query and is passed to each view's Show; UpdateViewSetting fills it
        /// from GetDeviceIdentifier of the context.
        /// </summary>
        private int _organizationIdentifier;
        private Predicate<UdPermissionType> _pPermissionAccessCallback;
        private Func<IUdContext> _pContextProvider;
        /// <summary>
        /// Set by UpdateViewSetting before setStationsMenu runs, because every new view copies it
        /// as DeviceEvents and RunAction reads its callback.
        /// </summary>
        private DeviceOperation _pDiagnosticsActionData;
        /// <summary>
        /// The one view on display; choosing another station replaces it with a new instance rather
        /// than reusing it.
        /// </summary>
        private CDCCommandControlView _oControlView;
        /// <summary>
        /// Rows from the last station query; columns 0 and 2 are cast to int and column 1 is used
        /// as the label.
        /// </summary>
        private List<object[]> devices;
        private readonly IUdFailureLog _failureLog = null;
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Holds one button per distinct DeviceId and is kept across calls; a button with a
        /// repeated DeviceId is still placed on the form but is never listed here, so
        /// SetControlValue never sets its version.
        /// </summary>
        private List<CDCDeviceButton> deviceButtonList = new List<CDCDeviceButton>();

        #endregion

        #region Public
        /// <summary>
        /// Initializes a new instance of the <see cref="CDCDiagnosticsForm"/> class.
        /// </summary>
        /// <param name="failureLog">Logging Service</param>
        public CDCDiagnosticsForm(IUdFailureLog failureLog)
        {
            _failureLog = failureLog;
            InitializeComponent(); ;
        }

        /// <inheritdoc />
        DeviceOperation ColumnSettings.Data
        {
            get { return _pDiagnosticsActionData; }
            set { _pDiagnosticsActionData = value; }
        }

        /// <inheritdoc />
        void ColumnSettings.UpdateDeviceFlags(object[] values)
        {
            // values holds the device id, the station id and the flattened flag states, in that
            // order. The states are rebuilt into a name-to-bool map before they reach the view,
            // which must already exist.
            object deviceIdentifier = values[0];
            int stationIdentifier = (int)values[1];
            Dictionary<string, bool> flags = CdcDeviceCommandHandler.UnflattenStates((object[])values[2]);
            _oControlView.UpdateDeviceFlags((int)deviceIdentifier, stationIdentifier, flags);
        }

        /// <inheritdoc />
        void ColumnSettings.RefreshView()
        {
        }

        /// <inheritdoc />
        void ColumnSettings.CloseView()
        {
            // Goes through InvokeSafely, the same path the UpdateViewSetting comment uses to reach
            // the UI thread.
            ControlExtensions2.InvokeSafely(this, Close);
        }

        /// <inheritdoc />
        void ColumnSettings.UpdateObjectIdentifier(int identifier)
        {

        }

        /// <inheritdoc />
        void ColumnSettings.ResetView()
        {
        }

        /// <inheritdoc />
        void ColumnSettings.UpdateLanguageIdentifier(short identifier)
        {
        }

        /// <inheritdoc />
        void ColumnSettings.UpdatePermissionAccess()
        {
            ControlExtensions2.InvokeSafely(this, () => SetReadOnly());
        }

        /// <inheritdoc />
        void ColumnSettings.UpdateStationIdentifier(int identifier)
        { }

        /// <inheritdoc />
        void ColumnSettings.UpdateViewSetting(IUdContext pContext, int organizationIdentifier, int stationIdentifier, EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> eventHandler)
        {
            // Data is assigned before the stations menu is built, because each view created there
            // copies it.
            _organizationIdentifier = ControlExtensions2.GetDeviceIdentifier(pContext);
            ((ColumnSettings)this).Data = new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(pContext), organizationIdentifier, stationIdentifier, eventHandler);
            // Captured so that the connection factory lookup and every view resolve services from
            // this same context later.
            _pContextProvider = () => pContext;

            // Because it was called from controller command, you need to switch to the UI thread
            var updateStationsAction = new Action(() => setStationsMenu());
            ControlExtensions2.InvokeSafely(this, updateStationsAction);
        }

        /// <inheritdoc />
        bool ColumnSettings.CanRemove(IWin32Window owner)
        {
            ControlExtensions2.InvokeSafely(this, () =>
            {
            });
            // Removal is always refused; the invoked lambda does nothing.
            return false;
        }

        /// <inheritdoc />
        void ColumnSettings.RunAction(object sender, EventArgs e)
        {
            // With no callback stored there is no one to notify, so the call returns without
            // effect.
            if (_pDiagnosticsActionData.Action == null)
            {
                return;
            }

            var handler = _pDiagnosticsActionData.Action;
            // The event is built from the stored identifiers, with no extra argument list.
            handler?.Invoke(this, new UdPluginApi.Events.EventUdDevicePerformOperationParameters(
                _pDiagnosticsActionData.DeviceIdentifier, _pDiagnosticsActionData.DeviceType, _pDiagnosticsActionData.CommandIdentifier, null, 6, Array.Empty<object>()));
        }

        /// <inheritdoc />
        void ColumnSettings.UpdateFailureData(int driverIdentifierInFailureProgress, object stackTrace)
        {
        }

        void ColumnSettings.UpdateCmdResult(int driverIdentifier, object[] args, byte[] buf)
        {
        }

        void ColumnSettings.SetControlValue(object tag)
        {
            // Expects ObjectValue to be an object[] of at least three items whose third item is
            // itself an array holding a message id, a version text and an id to match; any other
            // shape is ignored.
            if (tag is UdPluginApi.Events.EventUdDeviceControlViewChangedParameters)
            {
                var message = (UdPluginApi.Events.EventUdDeviceControlViewChangedParameters)tag;
                if (message.ObjectValue is object[] && (((object[])message.ObjectValue).Length >= 3))
                {
                    if (((object[])message.ObjectValue)[2] is object[])
                    {
                        var tagValue = (object[])((object[])message.ObjectValue)[2];
                        foreach (CDCDeviceButton button in deviceButtonList)
                        {
                            if (button.Tag != null && button.Tag is List<int>)
                            {
                                var virtualValues = (List<int>)button.Tag;
                                if (tagValue[0] is string && tagValue.Length >= 3 && (tagValue[0].Equals(CheckVersionCommand.GetStatusCompleteMessageID)))
                                {
                                    // The match is on text: a button built from a row whose column
                                    // 0 is 17 matches only when tagValue[2] is the string "17",
                                    // and that button's DeviceVersion then becomes tagValue[1].
                                    if (tagValue[2].Equals(virtualValues[1].ToString()))
                                    {
                                        button.DeviceVersion = (string)tagValue[1];
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion

        #region private
        private IUdFailureLog GetFailureLog()
        {
            return _failureLog;
        }

        /// <summary>
        /// The base call also disposes the buttons and the view held in Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the stored form resources and wires Load and FormClosed; no buttons or view
        /// exist until setStationsMenu runs.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CDCDiagnosticsForm));
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BHSDiverterDiagnosticsView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Load += new System.EventHandler(this.OnLoaded);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// A view built before the form loads is shown here with the stored organisation id.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (_oControlView != null)
            {
                ((IPluginControl)_oControlView).Show(_organizationIdentifier, null);
            }
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread after UpdateViewSetting has set the context and
        /// _organizationIdentifier.
        /// </summary>
        private void setStationsMenu()
        {
            string sqlCommand = SqlCommandBuilder.BuildSelectSQLCommand("PARSTATION.ID", "PARSTATION.NAME", string.Format("PARSTATION.PAR_ORGANISATION = {0}", _organizationIdentifier), "PARSTATION.NAME");
            using (var connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(_pContextProvider()).CreateConnection()) // IDbConnection
            using (var cmd = connection.CreateCommand()) // IDbCommand
            {
                // The connection and command are disposed right after the read, so devices keeps
                // only the returned rows.
                devices = DBMgr.GetArray(cmd, sqlCommand);
            }

            if (devices != null && devices.Count > 0)
            {
                foreach (var device in devices)
                {
                    if (device[1] != null && device[0] != null && device[2] != null)
                    {
                        // The Tag order is column 2 then column 0. Index 0 becomes DeviceId and
                        // the view's first id, and index 1 is the id used for matching and
                        // highlighting.
                        List<int> virtualValues = new List<int>() { (int)device[2], (int)device[0] };
                        // Buttons stack down the left edge at the row index times 43 plus 1, so
                        // index 2 sits at y 87 and each 40-pixel button leaves a 3-pixel gap.
                        // FindIndex compares row arrays by reference, so it finds this row itself.
                        var deviceButton = new CDCDeviceButton()
                        {
                            Location = new System.Drawing.Point(1, (devices.FindIndex(z => z.Equals(device)) * 43 + 1)),
                            Size = new System.Drawing.Size(95, 40),
                            DeviceName = device[1].ToString(),
                            DeviceId = (int)device[2],
                            Name = device[1].ToString() + "Btn",
                            Tag = virtualValues
                        };
                        deviceButton.Click += DeviceButton_Click;
                        Controls.Add(deviceButton);

                        // Only the first row with a given DeviceId creates a view. Each such row
                        // disposes the previous view, so after the loop the view on display
                        // belongs to the last new DeviceId. A repeat call with the same rows adds
                        // buttons but creates no view.
                        if (deviceButtonList.All(x => x.DeviceId != (int)device[2]))
                        {
                            deviceButtonList.Add(deviceButton);
                            if (_oControlView != null)
                            {
                                _oControlView.Dispose();
                            }
                            _oControlView = new CDCCommandControlView(GetFailureLog(), _pPermissionAccessCallback, _pContextProvider, virtualValues[0], virtualValues[1])
                            {
                                Name = "cDCCommandControlView",
                                Tag = virtualValues[1],
                                Location = new System.Drawing.Point(100, 1),
                                AutoSize = true,
                                DeviceEvents = _pDiagnosticsActionData
                            };
                            _oControlView.SetColumnSettings(this);
                            if (_oControlView != null)
                            {
                                ((IPluginControl)_oControlView).Show(_organizationIdentifier, null);
                            }
                            this.Controls.Add(_oControlView);
                            // The view starts at x 100, just right of the 95-pixel buttons, and is
                            // 120 narrower and 52 shorter than the form. An 800 by 600 form gives
                            // 680 by 548, and anchoring then keeps it in step when the form is
                            // resized.
                            _oControlView.Size = new System.Drawing.Size(this._oControlView.Parent.Size.Width - 120, this._oControlView.Parent.Size.Height - 52);
                            _oControlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                            _oControlView.RequestServiceToGetVersion();
                        }
                    }
                }

                // The view is still null here only when no row passed the null checks. The
                // fallback below builds a view from the first row but does not call Show on it.
                object[] firstDevice = devices[0];
                if (_oControlView == null)
                {
                    _oControlView = new CDCCommandControlView(GetFailureLog(), _pPermissionAccessCallback, _pContextProvider, (int)firstDevice[2], (int)firstDevice[0])
                    {
                        Name = firstDevice[1].ToString(),
                        Tag = firstDevice[0],
                        Location = new System.Drawing.Point(100, 1),
                        AutoSize = true,
                        DeviceEvents = _pDiagnosticsActionData
                    };
                    _oControlView.SetColumnSettings(this);
                    this.Controls.Add(_oControlView);
                    _oControlView.Size = new System.Drawing.Size(this._oControlView.Parent.Size.Width - 120, this._oControlView.Parent.Size.Height - 52);
                    _oControlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    foreach (var control in this.Controls)
                    {
                        if (control is Button)
                        {
                            // Highlights the button whose second Tag entry equals column 0 of the
                            // first row.
                            if (((System.Collections.Generic.List<int>)((Button)control).Tag)[1] == (int)firstDevice[0])
                            {
                                ((Button)control).BackColor = SystemColors.ControlDark;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the view from the ids in the clicked button's Tag and takes the view's Name
        /// from the button text.
        /// </summary>
        private void DeviceButton_Click(object sender, EventArgs e)
        {
            // Disposing the old view also takes it out of the form's controls before the new one
            // is added.
            _oControlView.Dispose();
            _oControlView = new CDCCommandControlView(GetFailureLog(), _pPermissionAccessCallback, _pContextProvider, ((List<int>)((Button)sender).Tag)[0], ((List<int>)((Button)sender).Tag)[1])
            {
                Name = ((Button)sender).Text,
                Tag = ((List<int>)((Button)sender).Tag)[1],
                Location = new System.Drawing.Point(100, 1),
                AutoSize = true,
                DeviceEvents = _pDiagnosticsActionData
            };
            _oControlView.SetColumnSettings(this);
            if (_oControlView != null)
            {
                ((IPluginControl)_oControlView).Show(_organizationIdentifier, null);
            }
            this.Controls.Add(_oControlView);
            _oControlView.Size = new System.Drawing.Size(this._oControlView.Parent.Size.Width - 120, this._oControlView.Parent.Size.Height - 52);
            _oControlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Every button in the parent returns to the normal color, so only the clicked button
            // stays highlighted.
            foreach (var control in ((Button)sender).Parent.Controls)
            {
                if (control is Button)
                {
                    ((Button)control).BackColor = SystemColors.Control;
                }
            }
            ((Button)sender).BackColor = SystemColors.ControlDark;
        }
        private void SetReadOnly()
        {
        }
        #endregion
    }
}
