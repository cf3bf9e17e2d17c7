using System;
using System.Windows.Forms;

using IXRIREL.Utilities;
using ZalvaRel.Configuration;
using IXRIREL.Config;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

internal sealed partial class FunctionItemsForm : Form
{
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Panel mainPanel;

    private System.Windows.Forms.CheckedListBox itemsListBox;

    private System.Windows.Forms.ComboBox parameterCombo;

    private System.Windows.Forms.ComboBox functionCombo;

    private System.Windows.Forms.Label parameterLabel;

    private System.Windows.Forms.Label itemsLabel;

    private System.Windows.Forms.Label functionLabel;

    private System.Windows.Forms.Panel buttonPanel;

    private System.Windows.Forms.Button okButton;

    private System.Windows.Forms.Button cancelButton;

    private System.Windows.Forms.ContextMenuStrip itemsContextMenu;

    private System.Windows.Forms.ToolStripMenuItem checkAllMenuItem;

    private System.Windows.Forms.ToolStripMenuItem uncheckAllMenuItem;

    protected override void Dispose(bool e)
    {
        if (e && components != null)
        {
            components.Dispose();
        }
        base.Dispose(e);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager e = new System.ComponentModel.ComponentResourceManager(typeof(FunctionItemsForm));
        this.mainPanel = new System.Windows.Forms.Panel();
        this.itemsListBox = new System.Windows.Forms.CheckedListBox();
        this.parameterCombo = new System.Windows.Forms.ComboBox();
        this.functionCombo = new System.Windows.Forms.ComboBox();
        this.parameterLabel = new System.Windows.Forms.Label();
        this.itemsLabel = new System.Windows.Forms.Label();
        this.functionLabel = new System.Windows.Forms.Label();
        this.buttonPanel = new System.Windows.Forms.Panel();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.itemsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.checkAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.uncheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.mainPanel.SuspendLayout();
        this.buttonPanel.SuspendLayout();
        this.itemsContextMenu.SuspendLayout();
        this.SuspendLayout();
        this.mainPanel.Controls.Add(this.itemsListBox);
        this.mainPanel.Controls.Add(this.parameterCombo);
        this.mainPanel.Controls.Add(this.functionCombo);
        this.mainPanel.Controls.Add(this.parameterLabel);
        this.mainPanel.Controls.Add(this.itemsLabel);
        this.mainPanel.Controls.Add(this.functionLabel);
        e.ApplyResources(this.mainPanel, StringTable.qj(-877430450));
        this.mainPanel.Name = StringTable.qj(-877430450);
        this.itemsListBox.CheckOnClick = true;
        this.itemsListBox.FormattingEnabled = true;
        e.ApplyResources(this.itemsListBox, StringTable.qj(-877429774));
        this.itemsListBox.Name = StringTable.qj(-877429774);
        this.parameterCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.parameterCombo.FormattingEnabled = true;
        e.ApplyResources(this.parameterCombo, StringTable.qj(-877429858));
        this.parameterCombo.Name = StringTable.qj(-877429858);
        this.parameterCombo.DropDown += new System.EventHandler(this.ParameterCombo_DropDown);
        this.functionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.functionCombo.FormattingEnabled = true;
        e.ApplyResources(this.functionCombo, StringTable.qj(-877429842));
        this.functionCombo.Name = StringTable.qj(-877429842);
        this.functionCombo.DropDown += new System.EventHandler(this.FunctionCombo_DropDown);
        this.functionCombo.SelectedIndexChanged += new System.EventHandler(this.FunctionCombo_SelectedIndexChanged);
        e.ApplyResources(this.parameterLabel, StringTable.qj(-877429830));
        this.parameterLabel.Name = StringTable.qj(-877429830);
        e.ApplyResources(this.itemsLabel, StringTable.qj(-877429943));
        this.itemsLabel.Name = StringTable.qj(-877429943);
        e.ApplyResources(this.functionLabel, StringTable.qj(-877429927));
        this.functionLabel.Name = StringTable.qj(-877429927);
        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.Controls.Add(this.cancelButton);
        e.ApplyResources(this.buttonPanel, StringTable.qj(-877430424));
        this.buttonPanel.Name = StringTable.qj(-877430424);
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        e.ApplyResources(this.okButton, StringTable.qj(-877429910));
        this.okButton.Name = StringTable.qj(-877429910);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.OkButton_Click);
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        e.ApplyResources(this.cancelButton, StringTable.qj(-877429890));
        this.cancelButton.Name = StringTable.qj(-877429890);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.itemsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
        {
            this.checkAllMenuItem,
            this.uncheckAllMenuItem
        });
        this.itemsContextMenu.Name = StringTable.qj(-877430002);
        e.ApplyResources(this.itemsContextMenu, StringTable.qj(-877430002));
        this.checkAllMenuItem.Name = StringTable.qj(-877429994);
        e.ApplyResources(this.checkAllMenuItem, StringTable.qj(-877429994));
        this.checkAllMenuItem.Click += new System.EventHandler(this.CheckAllMenuItem_Click);
        this.uncheckAllMenuItem.Name = StringTable.qj(-877429961);
        e.ApplyResources(this.uncheckAllMenuItem, StringTable.qj(-877429961));
        this.uncheckAllMenuItem.Click += new System.EventHandler(this.UncheckAllMenuItem_Click);
        e.ApplyResources(this, StringTable.qj(-877430519));
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.Controls.Add(this.mainPanel);
        base.Controls.Add(this.buttonPanel);
        base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        base.Name = StringTable.qj(-877430059);
        this.mainPanel.ResumeLayout(false);
        this.mainPanel.PerformLayout();
        this.buttonPanel.ResumeLayout(false);
        this.itemsContextMenu.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
