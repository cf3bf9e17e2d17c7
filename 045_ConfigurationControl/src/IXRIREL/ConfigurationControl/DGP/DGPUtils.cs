using System;
using System.Data;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;



// ======================================================== NameSpace ========================================================
namespace IXRIREL.ConfigurationControl.DGP
{
// ======================================================== Class ========================================================
public static class DGPUtils
{
/// <summary>
/// Description: This function is used to construct a DGPItemList object and initialize its grid.
/// </summary>
public static DGPItemList GetDGPDetailsPropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId, IDbCommand dbComm, XmlPropertyParser propParser,
TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam)
    {
    // The slot count comes from the sub-type (32 zones or 16 fobs). InitDataGrid must run before
    // the list is used.
    DGPItemList itemlist = new DGPItemList(failureLog, dgpType, DGPSubType, dgpId, GetDGPSensorNumberByType(DGPSubType), dbComm, propParser, typeMaker, panelId, typeEditorsParam);
    itemlist.InitDataGrid();
    return itemlist;
    }

/// <summary>
/// Description: This function is used to make the string match the string type in the elevator database.
/// </summary>
public static string ModifyStringValueToDB(string resValue)
{
if (resValue == null || resValue.Length == 0)
    {
    // Null and empty both become an empty SQL literal, never NULL.
    resValue = "''";
    }
else
    {
    // Embedded quotes are doubled. O'Neil becomes 'O''Neil'.
    resValue = string.Format("'{0}'", resValue.Replace("'", "''"));
    }
return resValue;
}

private static int GetDGPSensorNumberByType(DGPDeviceType type)
{
switch (type)
    {
    case DGPDeviceType.DGPZone:
        return 32;
    case DGPDeviceType.DGPFob:
        return 16;
    default:
        // Sub-types other than zone and fob are rejected here, before any list is built.
        throw new NotSupportedException();
    }
}
}
}
