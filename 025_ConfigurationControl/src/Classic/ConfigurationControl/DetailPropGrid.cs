using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl
{
    /// <summary>
    /// Base class for detail managements forms in the tree view. 
    /// It minimizes code in each detailform that inlcludes a PropertyGrid component.
    /// </summary>
    public class DetailPropGrid : Form
    {
        #region Dependencies assigned in the constructor
        /// <summary>
        /// DB Connection.
        /// </summary>
        protected IDbCommand mDbComm = null;
        
        /// <summary>
        /// Xml file.
        /// </summary>
        protected XmlPropertyParser mPropParser = null;
        
        /// <summary>
        /// Util class to access classes via a type interface.
        /// </summary>
        protected TypeMaker mTypeMaker = null;
        #endregion

        /// <summary>
        /// The controller panel id, used in sql querys.
        /// </summary>
        protected int panelId;

        /// <summary>
        /// A global propery builder that creates the cell widget for a hard coded property 
        /// with list items (manual game, expire card time) and dynamic list item e.g programmable IO.
        /// </summary>
        private readonly PropertyBuilder mPropertyBuilder;
        
        /// <summary>
        /// Read only property to get the property builder.
        /// </summary>
        public PropertyBuilder PropBuilder
        {
            // The property builder is created once in the constructor and never replaced.
            get { return mPropertyBuilder; }
        }

        /// <summary>
        /// Initialize class and Property builder.
        /// </summary>
        public DetailPropGrid(IUdFailureLog failureLog, IDbCommand dbComm,
            XmlPropertyParser PropParser, TypeMaker typeMaker,
            int panelId, TypeEditorClass typeEditorsParam, GetTextDelegate getTextDelegate)
        {
            //Dependencies
            mDbComm = dbComm;
            mPropParser = PropParser;
            mTypeMaker = typeMaker;
            this.panelId = panelId;

            // The builder is created before InitializeComponent, so derived classes can use
            // PropBuilder right after the base constructor.
            mPropertyBuilder = new PropertyBuilder(failureLog, mPropParser, mTypeMaker, mDbComm, panelId, getTextDelegate, typeEditorsParam, null);
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the items propertyBag.
        /// </summary>
        public virtual void InitDataGrid()    
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed; the database command belongs to the caller.
            if (disposing && (components != null))
            {
                components.Dispose(); 
            }
            base.Dispose(disposing);
        }
     
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DetailPropGrid));
            this.mPropGridPanel = new System.Windows.Forms.Panel();
            this.mPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.mDialogButtonPanel = new System.Windows.Forms.Panel();
            this.mCloseBt = new System.Windows.Forms.Button();
            this.mPropGridPanel.SuspendLayout();
            this.mDialogButtonPanel.SuspendLayout();
            this.SuspendLayout();
            this.mPropGridPanel.Controls.Add(this.mPropertyGrid);
            resources.ApplyResources(this.mPropGridPanel, "mPropGridPanel");
            this.mPropGridPanel.Name = "mPropGridPanel";
            resources.ApplyResources(this.mPropertyGrid, "mPropertyGrid");
            this.mPropertyGrid.Name = "mPropertyGrid";
            this.mPropertyGrid.ToolbarVisible = false;
            this.mDialogButtonPanel.Controls.Add(this.mCloseBt);
            resources.ApplyResources(this.mDialogButtonPanel, "mDialogButtonPanel");
            this.mDialogButtonPanel.Name = "mDialogButtonPanel";
            resources.ApplyResources(this.mCloseBt, "mCloseBt");
            this.mCloseBt.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mCloseBt.Name = "mCloseBt";
            this.mCloseBt.UseVisualStyleBackColor = true;
            this.AcceptButton = this.mCloseBt;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCloseBt;
            this.Controls.Add(this.mDialogButtonPanel);
            this.Controls.Add(this.mPropGridPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DetailPropGrid";
            this.mPropGridPanel.ResumeLayout(false);
            this.mDialogButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel mPropGridPanel;
        private System.Windows.Forms.PropertyGrid mPropertyGrid;
        private System.Windows.Forms.Panel mDialogButtonPanel;
        private System.Windows.Forms.Button mCloseBt;
    }
}
