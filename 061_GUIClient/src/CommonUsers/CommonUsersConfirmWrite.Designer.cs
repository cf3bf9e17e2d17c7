using System.ComponentModel;
using System.Windows.Forms;


namespace GUIClient.CommonUsers
{
	internal partial class CommonUsersConfirmWrite
	{
		private IContainer components;
		private Label label;
		private Button buttonOK;
		private Button buttonCancel;
		private ListView listView;
		private ColumnHeader columnHeaderPanelName;
		private ColumnHeader columnHeaderPanelID;
		private ColumnHeader columnHeaderSite;
		private ColumnHeader columnHeaderOwner;
		private Timer timer;
		private Label labelInfo;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CommonUsersConfirmWrite));
			label = new Label();
			buttonOK = new Button();
			buttonCancel = new Button();
			listView = new ListView();
			columnHeaderPanelName = new ColumnHeader();
			columnHeaderPanelID = new ColumnHeader();
			columnHeaderSite = new ColumnHeader();
			columnHeaderOwner = new ColumnHeader();
			timer = new Timer(components);
			labelInfo = new Label();
			SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(label, "label");
			label.Name = "label";
			// 
			// buttonOK
			// 
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			// 
			// listView
			// 
			resources.ApplyResources(listView, "listView");
			listView.Columns.AddRange(new ColumnHeader[] {
				this.columnHeaderPanelName,
				this.columnHeaderPanelID,
				this.columnHeaderSite,
				this.columnHeaderOwner
			});
			listView.FullRowSelect = true;
			listView.Name = "listView";
			listView.UseCompatibleStateImageBehavior = false;
			listView.View = View.Details;
			// 
			// columnHeaderPanelName
			// 
			resources.ApplyResources(columnHeaderPanelName, "columnHeaderPanelName");
			// 
			// columnHeaderPanelID
			// 
			resources.ApplyResources(columnHeaderPanelID, "columnHeaderPanelID");
			// 
			// columnHeaderSite
			// 
			resources.ApplyResources(columnHeaderSite, "columnHeaderSite");
			// 
			// columnHeaderOwner
			// 
			resources.ApplyResources(columnHeaderOwner, "columnHeaderOwner");
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// labelInfo
			// 
			resources.ApplyResources(labelInfo, "labelInfo");
			labelInfo.Name = "labelInfo";
			// 
			// CommonUsersConfirmWrite
			// 
			AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			CancelButton = this.buttonCancel;
			Controls.Add(labelInfo);
			Controls.Add(listView);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			Controls.Add(label);
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CommonUsersConfirmWrite";
			ShowIcon = false;
			ShowInTaskbar = false;
			ResumeLayout(false);
		}
	}
}
