// Written from its callers (DeviceConfigService's DGP assignment grids, DeviceConfigurator's DGP pages): makes the
// DgpPropertyGridController of one DGP page with the entry count of its feature and fills its grid, as EvteTix 012's
// DGPUtils.GetDGPDetailsPropBuilder does for its DGPItemList (zones and macro logic 32 entries, the rest 16, as 012's
// GetDGPItemsNum and Classic 025's GetDGPDetailsPropBuilder count them). The callers name the DGP's kind (Standard,
// Wireless, Repeater... or ByLocation); the controller switches on the page that holds the feature (GetPage).
using System;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal static class DgpPropertyGridFactory
{
    internal static DgpPropertyGridController Create(IUdFailureLog failureLog, DgpPageKind kind, DgpFeature feature, int dgpId, IDbCommand command
        , XmlPropertyParser propertyParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditor)
    {
        return Initialize(new DgpPropertyGridController(failureLog, GetPage(feature), feature, dgpId, GetItemsCount(feature), command
            , propertyParser, typeMaker, panelId, typeEditor));
    }

    /// <summary>
    /// The grid's edits go to <paramref name="notifyChanges"/> (assigned outputs, region configuration).
    /// </summary>
    internal static DgpPropertyGridController Create(IUdFailureLog failureLog, DgpPageKind kind, DgpFeature feature, int dgpId, IDbCommand command
        , XmlPropertyParser propertyParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditor, Func<string, string> notifyChanges)
    {
        return Initialize(new DgpPropertyGridController(failureLog, GetPage(feature), feature, dgpId, GetItemsCount(feature), command
            , propertyParser, typeMaker, panelId, typeEditor, notifyChanges));
    }

    /// <summary>
    /// The entries of one module (<paramref name="moduleNumber"/>, the door number of a lift's floor pages).
    /// </summary>
    internal static DgpPropertyGridController Create(IUdFailureLog failureLog, DgpPageKind kind, DgpFeature feature, int dgpId, IDbCommand command
        , XmlPropertyParser propertyParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditor, int moduleNumber)
    {
        return Initialize(new DgpPropertyGridController(failureLog, GetPage(feature), feature, dgpId, GetItemsCount(feature), command
            , propertyParser, typeMaker, panelId, typeEditor, moduleNumber));
    }

    /// <summary>
    /// The callers take the property builder straight away, so the grid's rows and values are made here.
    /// </summary>
    private static DgpPropertyGridController Initialize(DgpPropertyGridController controller)
    {
        controller.InitializeProperties();
        return controller;
    }

    /// <summary>
    /// The controller's page of a feature, as its GetMemberList switch holds them: a DGP's zones (sensors) and fobs on
    /// the sensor page, its macro logic on the macro-logic page, the assignment, path, door and lift features on the
    /// network page, whatever the DGP's kind.
    /// </summary>
    private static DgpPageKind GetPage(DgpFeature feature)
    {
        switch (feature)
        {
            case DgpFeature.DGPZone:
            case DgpFeature.DGPFob:
                return DgpPageKind.DGPSensors;
            case DgpFeature.DGPMacroLogic:
                return DgpPageKind.DGPMacroLogic;
            default:
                return DgpPageKind.DGPNetwork;
        }
    }

    private static int GetItemsCount(DgpFeature feature)
    {
        switch (feature)
        {
            case DgpFeature.DGPZone:
            case DgpFeature.DGPMacroLogic:
                return 32;
            default:
                return 16;
        }
    }
}
