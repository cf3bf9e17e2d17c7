/*
 * Shows a property dialog for a point's logic reaction and builds the text labels used for logic
 * reaction values. GetEnumLabel fills a caller-owned dictionary from one query on first use and
 * afterwards only reads from it. The key -1 marks that this fill has already run. SaveChanges
 * stores the selected key through the base form and then closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraleNix.Config;
using UdPluginApi;
using UdPluginApi.Utilities;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using ZalvaRel.Configuration;

/// <summary>Logic reaction selection dialog and its label builder</summary>
internal sealed class ScheduleDialog : BasePropertyForm
{
    private System.ComponentModel.IContainer components = null;

    #region Construction

    internal ScheduleDialog(IUdFailureLog pLog, int pCulture, int pIdPoint, int pIdPanelPoint, IDbCommand pComm, TypeEditorClass editValue)
        : base(pLog, pCulture, pIdPoint, pIdPanelPoint, pComm, CDC4Devices.PointLReaction, editValue)
    {
        Text = BraleNix.Config.CultureResources.GetString(Strings.LOGIC_REACTION_TITLE);
    }

    #endregion Construction

    #region Methods

    /// <summary>
    /// Returns the label for pPropval, or an empty string when no row has that id. Example: a row
    /// ("Door", 2, 7) gives key 7 the text "Door, " followed by the WHENCOND text and the name of
    /// value 2 in the LREACTIONS type.
    /// </summary>
    internal static string GetEnumLabel(IDbCommand pComm, int pIdPoint, int pPropval, TypeMaker pTm, Dictionary<int, string> currenLogicReaction)
    {
        if (currenLogicReaction.ContainsKey(-1) == false)
        {
            string sqlStatement = Strings.SELECT_LREACTIONS_QUERY;
            pComm.CommandText = sqlStatement;
            pComm.Parameters.Clear();
            pComm.Parameters.Add(CreateParameter(pComm,
                BraleNix.Config.mcons.FIELD_IDPOINT, DbType.Int32, pIdPoint));

            #region Writing point type into a string

            Type typetomake = pTm.GetDefType(ExternalNames.LREACTIONS);
            // Any exception while reading, such as a duplicate key passed to Add, ends the loop
            // and keeps the labels added so far.
            try
            {
                foreach (object[] obj in DBMgr.GetArray(pComm, sqlStatement))
                {
                    var sb = new System.Text.StringBuilder();
                    sb.Append(obj[0]);
                    sb.Append(string.Format(", {0} {1}",
                        CultureResources.GetString(LogicReaction.WHENCOND),
                        Enum.GetName(typetomake, obj[1])));
                    // A null id column maps to key 0.
                    var lkj = obj[2] != null ? int.Parse(obj[2].ToString()) : 0;
                    currenLogicReaction.Add(lkj, sb.ToString());
                }
            }
            catch (Exception) { };
            #endregion Writing point type into a string

            // This key is added even after a failed read, so the query runs at most once per
            // dictionary, and a lookup of -1 yields an empty label.
            currenLogicReaction.Add(-1, string.Empty);
        }
        return (currenLogicReaction.ContainsKey(pPropval) == false) ? string.Empty : currenLogicReaction[pPropval];
    }

    protected override void SaveChanges()
    {
        // The record is ensured before DialogResult is set, because setting it closes a modal
        // form.
        EnsureRecord(SelectedKey);
        DialogResult = DialogResult.OK;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    #endregion Methods

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.MainTabs.SuspendLayout();
        this.DetailsTab.SuspendLayout();
        this.SuspendLayout();
        // 
        // ConfirmButton
        // 
        this.ConfirmButton.DialogResult = DialogResult.OK;
        // 
        // LogicReactionsEditorForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Name = "LogicReactionsEditorForm";
        this.Text = "LogicReactionsEditorForm";
        this.MainTabs.ResumeLayout(false);
        this.DetailsTab.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion Component Designer generated code
}
