using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class KeyGenerationDialog
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label T003;
    private System.Windows.Forms.Label T001;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.TextBox sguardKey;
    private System.Windows.Forms.Label T002;
    private System.Windows.Forms.Label T00I;
    private System.Windows.Forms.Button buttonRandom;
    private System.Windows.Forms.Label keyStrengthLabel;
    private System.Windows.Forms.Label strengthValueLabel;
    private System.Windows.Forms.TextBox encryptionScheme;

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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(KeyGenerationDialog));
        T003 = new System.Windows.Forms.Label();
        T001 = new System.Windows.Forms.Label();
        buttonCancel = new System.Windows.Forms.Button();
        buttonOk = new System.Windows.Forms.Button();
        sguardKey = new System.Windows.Forms.TextBox();
        T002 = new System.Windows.Forms.Label();
        T00I = new System.Windows.Forms.Label();
        buttonRandom = new System.Windows.Forms.Button();
        keyStrengthLabel = new System.Windows.Forms.Label();
        strengthValueLabel = new System.Windows.Forms.Label();
        encryptionScheme = new System.Windows.Forms.TextBox();

        SuspendLayout();
        // 
        // T003
        // 
        resources.ApplyResources(T003, "T003");
        T003.Name = "T003";
        // 
        // T001
        // 
        resources.ApplyResources(T001, "T001");
        T001.Name = "T001";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        buttonCancel.UseVisualStyleBackColor = true;

        // 
        // buttonOk
        // 
        resources.ApplyResources(buttonOk, "buttonOk");
        buttonOk.DialogResult = DialogResult.OK;
        buttonOk.Name = "buttonOk";
        buttonOk.UseVisualStyleBackColor = true;
        // 
        // sguardKey
        // 
        resources.ApplyResources(sguardKey, "sguardKey");
        sguardKey.Name = "sguardKey";
        sguardKey.TextChanged += new System.EventHandler(_TxtKey_TextChanged);
        // 
        // T002
        // 
        resources.ApplyResources(T002, "T002");
        T002.Name = "T002";
        // 
        // T00I
        // 
        resources.ApplyResources(T00I, "T00I");
        T00I.Name = "T00I";
        // 
        // buttonRandom
        // 
        resources.ApplyResources(buttonRandom, "buttonRandom");
        buttonRandom.Name = "buttonRandom";
        buttonRandom.UseVisualStyleBackColor = true;
        buttonRandom.Click += new System.EventHandler(_ButtonRandom_Click);
        // 
        // keyStrengthLabel
        // 
        resources.ApplyResources(keyStrengthLabel, "keyStrengthLabel");
        keyStrengthLabel.AutoEllipsis = true;
        keyStrengthLabel.Name = "keyStrengthLabel";
        // 
        // strengthValueLabel
        // 
        resources.ApplyResources(strengthValueLabel, "strengthValueLabel");
        strengthValueLabel.Name = "strengthValueLabel";
        // 
        // encryptionScheme
        // 
        resources.ApplyResources(encryptionScheme, "encryptionScheme");
        encryptionScheme.CausesValidation = false;
        encryptionScheme.Name = "encryptionScheme";
        encryptionScheme.ReadOnly = true;

        // 
        // frmEncryption
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(encryptionScheme);
        Controls.Add(strengthValueLabel);
        Controls.Add(keyStrengthLabel);
        Controls.Add(buttonRandom);
        Controls.Add(T00I);
        Controls.Add(T002);
        Controls.Add(sguardKey);
        Controls.Add(buttonOk);
        Controls.Add(buttonCancel);
        Controls.Add(T001);
        Controls.Add(T003);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "frmEncryption";
        FormClosing += new FormClosingEventHandler(_FrmEncryption_FormClosing);
        ResumeLayout(false);
        PerformLayout();
    }
}
