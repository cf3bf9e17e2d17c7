// Joined from EvteTix 012 (DGP/DGPUtils.cs, GetDGPDetailsPropBuilder and GetDGPItemsNum) into the BraleNix family as the
// factory AtsDeviceConfigurator calls for a DGP's item pages: it makes 004's SensorPropertyEditor with the item count of
// its kind; BuildProperties and AttachGrid are the two steps EvteTix's caller takes on its DGPItemList (InitDataGrid and
// PropBuilder, CreateContextMenuForDGP1235).
using System;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal static class SensorEditorFactory
{
    public static SensorPropertyEditor Create(IUdFailureLog failureLog, DgpClassCode classCode, DgpItemKind itemKind, int dgpId, IDbCommand dbComm
        , XmlPropertyParser propParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam)
    {
        return new SensorPropertyEditor(failureLog, classCode, itemKind, dgpId, GetItemsNum(itemKind), dbComm
            , propParser, typeMaker, panelId, typeEditorsParam);
    }

    /// <summary>
    /// The editor's grid edits go to <paramref name="changeCallback"/> (output and region pages).
    /// </summary>
    public static SensorPropertyEditor Create(IUdFailureLog failureLog, DgpClassCode classCode, DgpItemKind itemKind, int dgpId, IDbCommand dbComm
        , XmlPropertyParser propParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam, Func<string, string> changeCallback)
    {
        return new SensorPropertyEditor(failureLog, classCode, itemKind, dgpId, GetItemsNum(itemKind), dbComm
            , propParser, typeMaker, panelId, typeEditorsParam, changeCallback);
    }

    /// <summary>
    /// The items of one floor (<paramref name="floorId"/>) of a lift controller.
    /// </summary>
    public static SensorPropertyEditor Create(IUdFailureLog failureLog, DgpClassCode classCode, DgpItemKind itemKind, int dgpId, IDbCommand dbComm
        , XmlPropertyParser propParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam, int floorId)
    {
        return new SensorPropertyEditor(failureLog, classCode, itemKind, dgpId, GetItemsNum(itemKind), dbComm
            , propParser, typeMaker, panelId, typeEditorsParam, floorId);
    }

    /// <summary>
    /// Fills the editor's grid and gives its property builder.
    /// </summary>
    public static PropertyBuilder BuildProperties(this SensorPropertyEditor editor)
    {
        editor.Initialize();
        return editor.GetPropertyBuilder();
    }

    /// <summary>
    /// Gives the grid the editor's copy/trigger context menu.
    /// </summary>
    public static MenuItem[] AttachGrid(this SensorPropertyEditor editor, PropertyGrid propertyGrid)
    {
        return editor.CreateContextMenu(propertyGrid);
    }

    private static int GetItemsNum(DgpItemKind itemKind)
    {
        switch (itemKind)
        {
            case DgpItemKind.DGPZone:
                return 32;
            case DgpItemKind.DGPFob:
                return 16;
            case DgpItemKind.DGPMacroLogic:
                return 32;
            default:
                throw new NotSupportedException();
        }
    }
}
