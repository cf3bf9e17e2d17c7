using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class PageSettingsDialog
{
    //Required designer variable.
    private IContainer components = null;

    private TabPage TabPageCP;
    private TabPage TabPageDataSet;
    private PropertyGrid PropertyGridCP;
    private PropertyGrid PropertyGridDataSet;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.TabPageCP = new TabPage();
        this.PropertyGridCP = new PropertyGrid();
        this.TabPageDataSet = new TabPage();
        this.PropertyGridDataSet = new PropertyGrid();
        this.MainTabs.SuspendLayout();
        this.PropertiesTab.SuspendLayout();
        this.TabPageCP.SuspendLayout();
        this.TabPageDataSet.SuspendLayout();
        this.SuspendLayout();
        //
        // MainTabs
        //
        this.MainTabs.Controls.Add(this.TabPageCP);
        this.MainTabs.Controls.Add(this.TabPageDataSet);
        this.MainTabs.Size = new System.Drawing.Size(560, 548);
        this.MainTabs.Controls.SetChildIndex(this.TabPageDataSet, 0);
        this.MainTabs.Controls.SetChildIndex(this.TabPageCP, 0);
        this.MainTabs.Controls.SetChildIndex(this.PropertiesTab, 0);
        //
        // PropertiesTab
        //
        this.PropertiesTab.Size = new System.Drawing.Size(552, 522);
        this.PropertiesTab.Text = ZENBEZA.Config.CultureResources.GetString(ZENBEZA.Utilities.common.CContextMenu.ViewTab);
        this.ApplyButton.Enabled = false;
        this.ApplyButton.Location = new System.Drawing.Point(493, 573);
        this.OkButton.Location = new System.Drawing.Point(412, 573);
        this.PropertyEditor.Size = new System.Drawing.Size(546, 516);
        //
        // TabPageCP
        //
        this.TabPageCP.Controls.Add(this.PropertyGridCP);
        this.TabPageCP.Location = new System.Drawing.Point(4, 22);
        this.TabPageCP.Name = ((string)(ZENBEZA.ConfigurationControl.SelectCPExDef.Cols.TabPageCP));
        this.TabPageCP.Padding = new Padding(3);
        this.TabPageCP.Size = new System.Drawing.Size(552, 522);
        this.TabPageCP.TabIndex = 1;
        this.TabPageCP.Text = ZENBEZA.Config.CultureResources.GetString(ZENBEZA.Utilities.common.SystemLabels.JustCP);
        this.TabPageCP.UseVisualStyleBackColor = true;
        //
        // PropertyGridCP
        //
        this.PropertyGridCP.Dock = DockStyle.Fill;
        this.PropertyGridCP.LineColor = System.Drawing.SystemColors.ControlDark;
        this.PropertyGridCP.Location = new System.Drawing.Point(3, 3);
        this.PropertyGridCP.Name = ((string)(ZENBEZA.ConfigurationControl.SelectCPExDef.Cols.PropertyGridCP));
        this.PropertyGridCP.Size = new System.Drawing.Size(546, 516);
        this.PropertyGridCP.TabIndex = 0;
        //
        // TabPageDataSet
        //
        this.TabPageDataSet.Controls.Add(this.PropertyGridDataSet);
        this.TabPageDataSet.Location = new System.Drawing.Point(4, 22);
        this.TabPageDataSet.Name = ((string)(ZENBEZA.ConfigurationControl.SelectCPExDef.Cols.TabPageDataSet));
        this.TabPageDataSet.Padding = new Padding(3);
        this.TabPageDataSet.Size = new System.Drawing.Size(552, 522);
        this.TabPageDataSet.TabIndex = 2;
        this.TabPageDataSet.Text = ZENBEZA.Config.CultureResources.GetString(ZENBEZA.Utilities.common.SystemLabels.DataSet);
        this.TabPageDataSet.UseVisualStyleBackColor = true;
        //
        // PropertyGridDataSet
        //
        this.PropertyGridDataSet.Dock = DockStyle.Fill;
        this.PropertyGridDataSet.LineColor = System.Drawing.SystemColors.ControlDark;
        this.PropertyGridDataSet.Location = new System.Drawing.Point(3, 3);
        this.PropertyGridDataSet.Name = ((string)(ZENBEZA.ConfigurationControl.SelectCPExDef.Cols.PropertyGridDataSet));
        this.PropertyGridDataSet.Size = new System.Drawing.Size(546, 516);
        this.PropertyGridDataSet.TabIndex = 0;
        //
        // PageSettingsDialog
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 608);
        this.Name = ((string)(ZENBEZA.ConfigurationControl.SelectCPExDef.Cols.DialogSelectCP));
        this.Text = ((string)(ZENBEZA.ConfigurationControl.SelectCPExDef.Cols.DialogSelectCP));
        this.MainTabs.ResumeLayout(false);
        this.PropertiesTab.ResumeLayout(false);
        this.TabPageCP.ResumeLayout(false);
        this.TabPageDataSet.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion
}
