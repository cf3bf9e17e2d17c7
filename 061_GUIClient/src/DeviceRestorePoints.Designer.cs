namespace GUIClient
{
    partial class DeviceRestorePoints
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceRestorePoints));
            this.label1DeviceType = new System.Windows.Forms.Label();
            this.textBoxDeviceType = new System.Windows.Forms.TextBox();
            this.labelDeviceDescription = new System.Windows.Forms.Label();
            this.textBoxDeviceDescription = new System.Windows.Forms.TextBox();
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeaderTimestamp = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonCompare = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.buttonExport = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1DeviceType
            // 
            resources.ApplyResources(this.label1DeviceType, "label1DeviceType");
            this.label1DeviceType.Name = "label1DeviceType";
            // 
            // textBoxDeviceType
            // 
            resources.ApplyResources(this.textBoxDeviceType, "textBoxDeviceType");
            this.textBoxDeviceType.Name = "textBoxDeviceType";
            this.textBoxDeviceType.ReadOnly = true;
            // 
            // labelDeviceDescription
            // 
            resources.ApplyResources(this.labelDeviceDescription, "labelDeviceDescription");
            this.labelDeviceDescription.Name = "labelDeviceDescription";
            // 
            // textBoxDeviceDescription
            // 
            resources.ApplyResources(this.textBoxDeviceDescription, "textBoxDeviceDescription");
            this.textBoxDeviceDescription.Name = "textBoxDeviceDescription";
            this.textBoxDeviceDescription.ReadOnly = true;
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTimestamp,
            this.columnHeaderDescription});
            this.listView.FullRowSelect = true;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.SortItems);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.UpdateControls);
            // 
            // columnHeaderTimestamp
            // 
            resources.ApplyResources(this.columnHeaderTimestamp, "columnHeaderTimestamp");
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.RemoveSelectedItems);
            // 
            // buttonCreate
            // 
            resources.ApplyResources(this.buttonCreate, "buttonCreate");
            this.buttonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.UseVisualStyleBackColor = true;
            // 
            // buttonRestore
            // 
            resources.ApplyResources(this.buttonRestore, "buttonRestore");
            this.buttonRestore.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // buttonCompare
            // 
            resources.ApplyResources(this.buttonCompare, "buttonCompare");
            this.buttonCompare.Name = "buttonCompare";
            this.buttonCompare.UseVisualStyleBackColor = true;
            this.buttonCompare.Click += new System.EventHandler(this.CompareSelectedItem);
            // 
            // buttonExport
            // 
            resources.ApplyResources(this.buttonExport, "buttonExport");
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.ExportSelectedBackup);
            // 
            // DeviceRestorePoints
            // 
            this.AcceptButton = this.buttonCreate;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonCompare);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonRestore);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.textBoxDeviceDescription);
            this.Controls.Add(this.labelDeviceDescription);
            this.Controls.Add(this.textBoxDeviceType);
            this.Controls.Add(this.label1DeviceType);
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "DeviceRestorePoints";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DeviceRestorePoints_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1DeviceType;
        private System.Windows.Forms.TextBox textBoxDeviceType;
        private System.Windows.Forms.Label labelDeviceDescription;
        private System.Windows.Forms.TextBox textBoxDeviceDescription;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.Button buttonRestore;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.ColumnHeader columnHeaderTimestamp;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.Button buttonCompare;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Button buttonExport;
    }
}
