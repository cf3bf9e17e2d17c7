/*
 * Resizable dialog hosting a PropertyGrid that shows a PropertyBuilder's property bag. Each value
 * change is relayed to subscribed handlers, with a caller-supplied tag as the sender. Window sizes
 * are remembered per key in a static dictionary shared by all instances, so a form reopened with
 * the same key restores its last size.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using SYTELOR.Config;
using ZalvaRel.Configuration;

internal sealed class PropertyEditorForm : Form
{
    #region Instance Data Members...

    private readonly string formKey;
    private PropertyValueChangedEventHandler m_PropertyValueChanged;

    #endregion

    #region Static Constructors...
    /// <summary>
    /// Lives for the whole process. Lazy keeps creation single, but the Dictionary itself is
    /// accessed without locking.
    /// </summary>
    private static readonly System.Lazy<IDictionary<string, Size>> s_FormSizes
        = new System.Lazy<IDictionary<string, Size>>(() => new Dictionary<string, Size>());
    #endregion

    #region Constructors...
    internal PropertyEditorForm(string key)
    {
        formKey = key;
        InitializeComponent();
        Text = CultureResources.GetString(key);
        // The IsValueCreated check avoids creating the dictionary only to look something up. Until
        // a form with this key has been resized, the designer size stays.
        if (s_FormSizes.IsValueCreated && s_FormSizes.Value.TryGetValue(key, out Size formSize))
        {
            Size = formSize;
        }
    }
    #endregion

    #region Non Public Methods (Event Handlers)...
    private void PropertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
        // The tag set in ShowProperties replaces the grid as sender, so handlers can tell which
        // item was edited.
        m_PropertyValueChanged?.Invoke(propertyGrid1.Tag, e);
    }

    private void CustomConfigurationForm_SizeChanged(object s, System.EventArgs e)
    {
        // Records only this form's own size events, under the key it was created with.
        if (ReferenceEquals(this, s))
        {
            s_FormSizes.Value[formKey] = Size;
        }
    }
    #endregion

    #region Internal Methods...
    internal void AddPropertyValueChanged(PropertyValueChangedEventHandler e)
    {
        m_PropertyValueChanged += e;
    }

    internal void RemovePropertyValueChanged(PropertyValueChangedEventHandler e)
    {
        m_PropertyValueChanged -= e;
    }

    internal void ShowProperties(PropertyBuilder config, object tag)
    {
        // Each call replaces the edited object, and the new tag becomes the sender of later change
        // events.
        this.propertyGrid1.SelectedObject = config.GetPropertyBag();
        this.propertyGrid1.Invalidate();
        this.propertyGrid1.Refresh();
        this.propertyGrid1.Tag = tag;
    }
    #endregion

    #region Component Designer Generated Code
    /// <summary> 
    /// Clean up any resources being used.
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
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyEditorForm));
        propertyGrid1 = new System.Windows.Forms.PropertyGrid();
        cancelButton = new System.Windows.Forms.Button();
        SuspendLayout();
        // 
        // propertyGrid1
        // 
        resources.ApplyResources(propertyGrid1, "propertyGrid1");
        propertyGrid1.Name = "propertyGrid1";
        propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(PropertyGrid1_PropertyValueChanged);
        // 
        // cancelButton
        // 
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // CustomConfigurationForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(cancelButton);
        Controls.Add(propertyGrid1);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CustomConfigurationForm";
        ShowIcon = false;
        SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        SizeChanged += new System.EventHandler(CustomConfigurationForm_SizeChanged);
        ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.PropertyGrid propertyGrid1;
    private System.Windows.Forms.Button cancelButton;
    #endregion
}
