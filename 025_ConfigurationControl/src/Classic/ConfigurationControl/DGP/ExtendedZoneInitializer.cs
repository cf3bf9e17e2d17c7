/*
 * Turns a sensor table row's key into a panel id, then sets the alarm key editor's item range,
 * captions and list flags from it. InitializeFromKey starts from the first key value. For the
 * three named key fields it runs a lookup query and uses the first returned value as the panel id;
 * if the query returns nothing, the key value itself is kept. The caption and list fields are set
 * whether or not key values exist.
 */
using System.Collections;
using ZalvaRel.Configuration;
using System.Data;
using Classic.Config;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Initializes the zone range from the selected key, including sensor keys.
/// </summary>
internal class ExtendedZoneInitializer : AlarmKeyEditor
{
    public ExtendedZoneInitializer()
    {
    }

    /// <summary>
    /// Gets the panel from the database and initializes the zone range.
    /// </summary>
    /// <param name="bag">Additional data of changed sensor table row.</param>
    /// <param name="dbComm">Provides access to a database.</param>
    protected override void InitializeFromKey(TTableData bag, IDbCommand dbComm)
    {
        // Without key values, firstItem and lastItem keep whatever values they already had.
        if (bag.keyValuesList != null)
        {
            int panelId = (int)bag.keyValuesList[0];
            string queryStr;
            ArrayList idComboValList;
            switch (bag.keyFieldName)
            {
                case "PanelDeviceID":
                    queryStr = string.Format(
                        StringTable.ni(-593027130),
                        (int)bag.keyValuesList[0]);
                    // An empty result leaves panelId as the raw key value.
                    idComboValList = DBMgr.GetSingleValuesArray(dbComm, queryStr);
                    if (idComboValList.Count == 0)
                    {
                        break;
                    }

                    // The cast assumes the query returns an int column; another type would throw
                    // InvalidCastException.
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

                case "PanelLineInput":
                    queryStr = string.Format(
                        StringTable.ni(-593027814),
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

            // Each panel owns a block of 16 items: panel id 2 gives items 33 to 48, and id 0 gives
            // 1 to 16.
            firstItem = panelId * 16 + 1;
            lastItem = (panelId + 1) * 16;
        }

        maxCheckedItems = 0;
        selectCaption = CultureResources.GetString(StringTable.ni(-593031929)) + StringTable.ni(-593027087);
        willBeSelectedCaption = CultureResources.GetString(StringTable.ni(-593031871));
        listEditable = false;
    }
}
