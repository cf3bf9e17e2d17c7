using System.Collections;
using ZalvaRel.Configuration;
using System.Data;
using Classic.Config;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Initializes the zone range from the selected key.
/// </summary>
internal class SimpleZoneInitializer : AlarmKeyEditor
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SimpleZoneInitializer"/> class.
    /// </summary>
    public SimpleZoneInitializer()
    {
    }

    /// <summary>
    /// Gets the panel from the database and initializes the zone range.
    /// </summary>
    /// <param name="bag">Additional data of changed sensor table row.</param>
    /// <param name="dbComm">Provides access to a database.</param>
    protected override void InitializeFromKey(TTableData bag, IDbCommand dbComm)
    {
        // Without key values the zone range keeps whatever it held before, and only the labels
        // below are reset.
        if (bag.keyValuesList != null)
        {
            // By default the first key value is taken as the panel id.
            var panelId = (int)bag.keyValuesList[0];
            string queryStr;
            ArrayList idComboValList;
            switch (bag.keyFieldName)
            {
                case "PanelDeviceID":
                    queryStr = string.Format(
                        StringTable.ni(-593027130),
                        (int)bag.keyValuesList[0]);
                    idComboValList = DBMgr.GetSingleValuesArray(dbComm, queryStr);
                    // If the lookup finds nothing, the key value itself stays in use as the panel
                    // id.
                    if (idComboValList.Count == 0)
                    {
                        break;
                    }

                    panelId = (int)idComboValList[0];
                    break;

                case "PanelLine":
                    queryStr = string.Format(
                        StringTable.ni(-593027316),
                        (int)bag.keyValuesList[0]);
                    idComboValList = DBMgr.GetSingleValuesArray(dbComm, queryStr);
                    if (idComboValList.Count > 0)
                    {
                        panelId = (int)idComboValList[0];
                    }

                    break;

                default:
                    break;
            }

            // Each panel owns a block of 16 zones numbered from 1, so panel 2 gives 33 to 48.
            firstItem = panelId * 16 + 1;
            lastItem = (panelId + 1) * 16;
        }

        // These are reset on every call, whether or not a key list was given.
        maxCheckedItems = 0;
        selectCaption = CultureResources.GetString(StringTable.ni(-593031926)) + StringTable.ni(-593027087);
        willBeSelectedCaption = CultureResources.GetString(StringTable.ni(-593031871));
        listEditable = false;
    }
}
