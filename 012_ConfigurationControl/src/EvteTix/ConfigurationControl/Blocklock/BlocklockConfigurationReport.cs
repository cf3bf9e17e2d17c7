/*
 * Shows a message in a dialog with one button that copies the text to the clipboard and one that
 * closes the dialog with OK, and sets its window and button captions from culture resources when
 * it loads.
 */
using System;
using System.Windows.Forms;
using EvteTix.Config;

namespace EvteTix.ConfigurationControl.Blocklock
{
    public class BlocklockConfigurationReport : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _CopyToClipboard;
        private System.Windows.Forms.Button _Okay;
        private System.Windows.Forms.Label _Label;

        public BlocklockConfigurationReport(string message)
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the label.
            _Label.Text = message;
        }

        private void CopyClick(object sender, EventArgs e)
        {
            Clipboard.SetText(_Label.Text);
        }

        private void OnLoadReport(object sender, EventArgs ev)
        {
            // Captions come from CultureResources at load time, replacing the text the designer
            // resources applied.
            Text = CultureResources.GetString("BlocklockConfigurationReport");
            _Okay.Text = CultureResources.GetString("ButtonOkay");
            _CopyToClipboard.Text = CultureResources.GetString("ButtonCopyToClipboard");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlocklockConfigurationReport));
            this._CopyToClipboard = new System.Windows.Forms.Button();
            this._Okay = new System.Windows.Forms.Button();
            this._Label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _CopyToClipboard
            // 
            resources.ApplyResources(this._CopyToClipboard, "_CopyToClipboard");
            this._CopyToClipboard.Name = "_CopyToClipboard";
            this._CopyToClipboard.UseVisualStyleBackColor = true;
            this._CopyToClipboard.Click += new System.EventHandler(this.CopyClick);
            // 
            // _Okay
            // 
            resources.ApplyResources(this._Okay, "_Okay");
            this._Okay.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._Okay.Name = "_Okay";
            this._Okay.UseVisualStyleBackColor = true;
            // 
            // _Label
            // 
            resources.ApplyResources(this._Label, "_Label");
            this._Label.Name = "_Label";
            // 
            // BlocklockConfigurationReport
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._Label);
            this.Controls.Add(this._Okay);
            this.Controls.Add(this._CopyToClipboard);
            this.Name = "BlocklockConfigurationReport";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.OnLoadReport);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
