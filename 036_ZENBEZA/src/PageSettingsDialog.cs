/*
 * A CP device dialog with three property grids, plus a static helper that reads a model variant's
 * description. The constructor builds the designer layout, then sets the title and disables Apply.
 * BindGrids attaches each grid and relies on the grids the constructor created. LoadDescription
 * runs three scalar queries on one shared command but returns only the route description, or an
 * empty string.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Text;
using UdPluginApi.Utilities;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.Utilities.common;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class PageSettingsDialog : DevicePropertyDialog
{
    internal PageSettingsDialog(IUdFailureLog appServices, int model_number, int variant_number, int mc_number, IDbCommand command, TypeEditorClass te)
        : base(appServices, model_number, variant_number, mc_number, command, ZENBEZA.Utilities.common.CDC4Devices.CP, te)
    {
        // This must run first, because it creates PropertyGridCP and PropertyGridDataSet, which
        // BindGrids binds later. The lines after it override values that the designer code also
        // sets.
        InitializeComponent(); //Required for Windows Form Designer support
        this.Text = CultureResources.GetString(SelectProcessStepExDef.Cols.DialogSelectCP);
        ApplyButton.Enabled = false;
    }

    internal static string LoadDescription(IDbCommand command,
        int model_number, int variant_number)
    {
        string outCommentLinkDescription;
        string outCommentLinkPlace;
        string outCommentLinkDetail;

        // The inner join yields a description only when the model variant has a matching route
        // model row.
        const string CMD_COMMENT_DESC =
        @" SELECT rm.""DESCRIPTION""
            FROM   ""SBVWCfgModelMC"" mc
            INNER JOIN ""PTRouteModel"" rm
                    ON mc.""ModelNumber"" = rm.""ModelNumber""
                    AND mc.""VariantNumber"" = rm.""VariantNumber""
            WHERE  mc.""ModelNumber"" = @M_ModelNumber
            AND    mc.""VariantNumber"" = @M_VariantNumber
        ;";

        // The outer joins keep the model row even without a route or location, in which case the
        // scalar is a database null.
        const string CMD_COMMENT_LINK_PLACE =
        @" SELECT lo.""LOCATION_SHORT_DESC""
        FROM    ""SBVWCfgModelMC"" mc
        LEFT OUTER JOIN ""PTRouteModel"" rm
            ON mc.""ModelNumber"" = rm.""ModelNumber""
            AND mc.""VariantNumber"" = rm.""VariantNumber""
        LEFT OUTER JOIN ""SPLocation_View"" lo
            ON rm.""LOCATION_CODE"" = lo.""LOCATION_CODE""
        WHERE mc.""ModelNumber"" = @M_ModelNumber
          AND mc.""VariantNumber"" = @M_VariantNumber
        ;";
        // When MC_DESCRIPTION is null, COALESCE falls back to an expression built from MC_NUMBER.
        const string CMD_COMMENT_LINK_DETAIL =
        @"SELECT COALESCE( mc.""MC_DESCRIPTION"",'&          '&mc.""MC_NUMBER"")
                FROM  ""SBVWCfgModelMC"" mc
                   WHERE mc.""ModelNumber"" = @M_ModelNumber
                     AND mc.""VariantNumber"" = @M_VariantNumber;";

        StringBuilder sb = new StringBuilder();
        try
        {
            command.CommandText = CMD_COMMENT_DESC;
            // Both parameters are cleared and added again before each query because the same
            // command object is reused.
            command.Parameters.Clear();

            command.AddParameter("M_ModelNumber", DbType.Int32).Value = model_number;
            command.AddParameter("M_VariantNumber", DbType.Int32).Value = variant_number;
            
            // The cast with as turns a database null or a non-string result into null, and
            // ExecuteScalar gives null when no row matches.
            outCommentLinkDescription = command.ExecuteScalar() as string;

            command.CommandText = CMD_COMMENT_LINK_PLACE;
            command.Parameters.Clear();

            command.AddParameter("M_ModelNumber", DbType.Int32).Value = model_number;
            command.AddParameter("M_VariantNumber", DbType.Int32).Value = variant_number;

            outCommentLinkPlace = command.ExecuteScalar() as string;

            command.CommandText = CMD_COMMENT_LINK_DETAIL;
            command.Parameters.Clear();

            command.AddParameter("M_ModelNumber", DbType.Int32).Value = model_number;
            command.AddParameter("M_VariantNumber", DbType.Int32).Value = variant_number;

            outCommentLinkDetail = command.ExecuteScalar() as string;

            // An empty string comes back only when all three values are blank, and a place equal
            // to Constants.ResultSetNull also counts as blank. Otherwise only the description is
            // returned, so a blank description with a non-blank place or detail still gives empty
            // text, since appending null adds nothing.
            if ((string.IsNullOrWhiteSpace(outCommentLinkDescription))
                && (string.IsNullOrWhiteSpace(outCommentLinkPlace) || outCommentLinkPlace.Equals(Constants.ResultSetNull))
                && (string.IsNullOrWhiteSpace(outCommentLinkDetail)))
            {
                return string.Empty;
            }
            else
            {
                sb.Append(outCommentLinkDescription);
                return sb.ToString();
            }
        }
        catch (Exception)
        {
            // Any database error gives an empty description instead of propagating.
            return string.Empty;
        }
    }

    /// <summary>
    /// Nothing is persisted when this dialog saves.
    /// </summary>
    protected override void SaveChanges()
    {
    }

    internal void BindGrids()
    {
        // Each grid is bound with a pair of string-table entries: the inherited PropertyEditor
        // first, then the CP grid, then the data set grid.
        this.BindPropertyGrid(StringTable.GetString2(908896506), StringTable.GetString2(908910916), PropertyEditor);
        this.BindPropertyGrid(StringTable.GetString2(908896400), StringTable.GetString2(908910973), PropertyGridCP);
        this.BindPropertyGrid(StringTable.GetString2(908896426), StringTable.GetString2(908910936), PropertyGridDataSet);
    }
}
