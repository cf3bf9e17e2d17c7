partial class DeviceSelectionForm2
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.PropertyGrid mPropertyGrid;
    private System.Windows.Forms.Button mButtonOk;

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectionForm2));
        this.mPropertyGrid = new System.Windows.Forms.PropertyGrid();
        this.mButtonOk = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // mPropertyGrid
        // 
        resources.ApplyResources(this.mPropertyGrid, StringTable.GetString2(908884483));
        this.mPropertyGrid.Name = StringTable.GetString2(908884483);
        this.mPropertyGrid.ToolbarVisible = false;
        // 
        // mButtonOk
        // 
        resources.ApplyResources(this.mButtonOk, StringTable.GetString2(908887908));
        this.mButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.mButtonOk.Name = StringTable.GetString2(908887908);
        this.mButtonOk.UseVisualStyleBackColor = true;
        // 
        // DeviceSelectionForm2
        // 
        resources.ApplyResources(this, StringTable.GetString2(908908028));
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.mButtonOk);
        this.Controls.Add(this.mPropertyGrid);
        this.Name = StringTable.GetString2(908884496);
        this.ResumeLayout(false);
    }
}
