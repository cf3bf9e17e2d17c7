using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using GUIClient.Properties;
using UdPluginApi.Utilities;

namespace GUIClient.Connections.Client
{
    public class SafetelClientConnectionEditor : UserControl, IClientConnectionEditor
    {
        readonly IUdFailureLog failureLog;
        string remoteEquipmentPresetType;
        private System.ComponentModel.IContainer components;

        public SafetelClientConnectionEditor(IUdFailureLog failureLog)
        {
            this.failureLog = failureLog;
            InitializeComponent();
        }

        #region IClientConnectionEditor Members

        public event EventHandler OnChange
        {
            add { Events.AddHandler(OnChangeEventKey, value); }
            remove { Events.RemoveHandler(OnChangeEventKey, value); }
        }

        public bool IsValid
        {
            get
            {
                try
                {
                    new SafetelClientConnectionData(
                        textBoxSafetelPhoneNumber.Text,
                        remoteEquipmentPresetType);
                    return true;
                }
                catch (Exception e)
                {
                    if (failureLog.LogOn)
                        failureLog.Write(string.Format("GUIClient.Connections.Client.SafetelClientConnectionEditor.IsValid FAILED. Exception: {0}", e));
                    return false;
                }
            }
        }

        Uri IClientConnectionEditor.ConnectionString
        {
            get
            {
                return new SafetelClientConnectionData(
                    textBoxSafetelPhoneNumber.Text,
                    remoteEquipmentPresetType).Uri;
            }
            set
            {
                var data = new SafetelClientConnectionData(value);

                textBoxSafetelPhoneNumber.Text = data.PhoneNumber;
            }
        }

        bool IClientConnectionEditor.OHCallback
        {
            get { return false; }
            set { value = false; }
        }

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
        {
            remoteEquipmentPresetType = defaultParameters.SafetelRemoteEquipmentPresetType;
        }

        public bool Accept(Uri connectionString)
        {
            return SafetelClientConnectionData.IsSupported(connectionString);
        }
        #endregion

        private static readonly object OnChangeEventKey = new object();

        void Changed(object sender, EventArgs args)
        {
            var eventHandler = Events[OnChangeEventKey] as EventHandler;
            if (eventHandler != null) eventHandler(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SafetelClientConnectionEditor));
            this.labelPhoneNumber = new System.Windows.Forms.Label();
            this.textBoxSafetelPhoneNumber = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelPhoneNumber
            // 
            resources.ApplyResources(this.labelPhoneNumber, "labelPhoneNumber");
            this.labelPhoneNumber.Name = "labelPhoneNumber";
            // 
            // textBoxSafetelPhoneNumber
            // 
            resources.ApplyResources(this.textBoxSafetelPhoneNumber, "textBoxSafetelPhoneNumber");
            this.textBoxSafetelPhoneNumber.Name = "textBoxSafetelPhoneNumber";
            this.textBoxSafetelPhoneNumber.TextChanged += new System.EventHandler(this.Changed);
            // 
            // SafetelClientConnectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxSafetelPhoneNumber);
            this.Controls.Add(this.labelPhoneNumber);
            this.Name = "SafetelClientConnectionEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label labelPhoneNumber;
        private TextBox textBoxSafetelPhoneNumber;
    }
}
