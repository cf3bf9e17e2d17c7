/*
 * Parses a panel description XML document taken from the resource for one panel model and stores
 * it for one site in the local database. ImportFromXml loads the document, registers the "ns"
 * prefix, and then calls writePanelInfo before writeGaaInfo. writePanelInfo builds a single INSERT
 * OR IGNORE row from the Panel elements. writeGaaInfo runs each INSERT statement embedded in the
 * document with the site id bound. ExistsInDatabase lets a caller check for the site row before
 * importing. The connection belongs to the caller; each statement gets its own command, which is
 * disposed after it runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Extensions;

// Loads the panel model information into the local database.

internal sealed class ConfigDatabaseLoader
{
    readonly IDbConnection _connection;
    readonly int _siteId;

    internal ConfigDatabaseLoader(IDbConnection connection, int siteId)
    {
        _connection = connection;
        _siteId = siteId;
    }

    // Check whether the site already exists in the local database.

    internal bool ExistsInDatabase()
    {
        using (IDbCommand command = _connection.CreateCommand())
        {
            command.CommandText = @"SELECT SiteId FROM Site WHERE SiteId = @siteId";
            command.AddParameter(@"siteId", DbType.Int32).Value = _siteId;
            // ExecuteScalar returns null when no row matches, and Convert.ToInt32(null) gives 0,
            // so a missing site yields false; a stored SiteId of 0 or below also yields false.
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }
    }

    internal void ImportFromXml()
    {
        // Load the PanelInfo.xml within the specified family resource.

        XPathNavigator panelInfo = loadPanelXmlInfo().CreateNavigator();

        // The prefix must be registered before any XPath below uses "ns:", because the document's
        // elements live in that namespace.
        var xmlNs = new XmlNamespaceManager(panelInfo.NameTable);
        xmlNs.AddNamespace(@"ns", @"http://www.vendor.example/edk/xml/panel-info");

        // Write the PanelInfo and GAA to the local database.

        XPathNavigator panel = panelInfo.SelectSingleNode(@"/ns:PanelInfo", xmlNs);
        // Panel values are written before the embedded automation statements run.
        writePanelInfo(panel, xmlNs);
        writeGaaInfo(panel, xmlNs);
    }


    void writePanelInfo(XPathNavigator panel, IXmlNamespaceResolver xmlNs)
    {
        XPathNodeIterator iterator = panel.Select(@"ns:Panel", xmlNs);
        var sqlParams = new List<Tuple<string, string, DbType, object>>();
        // The Site column is always first and bound to _siteId; each later Panel element can add
        // one more column.
        sqlParams.Add(new Tuple<string, string, DbType, object>(@"Site", @"siteId", DbType.Int32, _siteId));
        foreach (XPathNavigator xpn in iterator)
        {
            string ci = xpn.SelectSingleNode(@"ns:CommandClass", xmlNs)?.InnerXml;
            string instType = xpn.SelectSingleNode(@"ns:InstanceType", xmlNs)?.InnerXml;
            string value = xpn.SelectSingleNode(@"ns:Value", xmlNs)?.InnerXml;
            // The CommandClass text is joined into the SQL as a column name, so elements whose
            // CommandClass is missing or not a plain identifier (a letter or underscore, then
            // letters, digits or underscores) are skipped.
            if (ci == null || !Regex.IsMatch(ci, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                continue;
            }
            if (StringComparer.OrdinalIgnoreCase.Equals(instType, @"string"))
            {
                // Parameter names use the list count before the add, so the first panel value is
                // @panel1 (Site holds index 0), the next @panel2, and so on.
                sqlParams.Add(new Tuple<string, string, DbType, object>(ci, String.Format(@"panel{0}", sqlParams.Count), DbType.String, value));
            }
            else
            {
                int intValue;
                // Values for any type other than "string" are kept only if they parse as Int32;
                // otherwise the element adds no column.
                if (Int32.TryParse(value, out intValue))
                {
                    sqlParams.Add(new Tuple<string, string, DbType, object>(ci, String.Format(@"panel{0}", sqlParams.Count), DbType.Int32, intValue));
                }
            }
        }
        var command = _connection.CreateCommand();
        try
        {
            var columnList = String.Join(@",", sqlParams.Select(p => p.Item1));
            var paramList = String.Join(@",", sqlParams.Select(p => @"@" + p.Item2));
            // With OR IGNORE, a row that conflicts with an existing one is skipped without error,
            // so importing again leaves the first values in place.
            command.CommandText = @"INSERT OR IGNORE INTO PanelInfo (" + columnList +
                                  ") VALUES (" + paramList + @")";
            foreach (var location in sqlParams)
            {
                var param = command.CreateParameter();
                param.ParameterName = location.Item2;
                param.DbType = location.Item3;
                if (location.Item3 == DbType.String)
                {
                    // Size is the value's text length, at least 1, so an empty string still gets
                    // size 1.
                    param.Size = Math.Max(1, location.Item4.ToString().Length);
                }
                param.Value = location.Item4;
                command.Parameters.Add(param);
            }
            command.ExecuteNonQuery();
        }
        finally
        {
            if (command != null)
            {
                command.Dispose();
            }
        }
    }

    void writeGaaInfo(XPathNavigator panel, IXmlNamespaceResolver xmlNs)
    {
        foreach (XPathNavigator xpn in panel.Select(@"ns:AutomationRoutine", xmlNs))
        {

            var situationRoutines = xpn.InnerXml?.Trim();
            // Only element text beginning with INSERT, in any case, is executed; other routines
            // are skipped.
            if (situationRoutines.StartsWith(@"INSERT", StringComparison.OrdinalIgnoreCase))
            {
                // Keeps the "@siteId" placeholder so it binds to the parameter added below.
                var updatedSituationRoutines = situationRoutines;
                using (var command = _connection.CreateCommand())
                {
                    command.CommandText = updatedSituationRoutines;
                    command.AddParameter(@"siteId", DbType.Int32).Value = _siteId;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
    private XPathDocument loadPanelXmlInfo()
    {
        // The resource is always taken from this one model and from the first entry of its
        // firmware list.
        PanelModelData familyData = PanelModelData.ValueOf(PanelModel.Spectral);

        using (var panelInfoFile = new LoaderStream(familyData.GetEntitiesDefinition(familyData.FirmwareList[0])))
        {
            // XPathDocument reads the whole stream while it is being built, so the stream can be
            // disposed as soon as the constructor returns.
            return new XPathDocument(panelInfoFile);
        }
    }
}
