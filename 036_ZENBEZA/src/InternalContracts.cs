/*
 * Declares internal contracts used across the plugin: value sources and holders, refresh,
 * device-name resolution, editor creation, layout binding, bitmap output, and a configuration
 * processor that bundles most panel-specific hooks. Several members overload one name on parameter
 * types alone, so the argument types a caller passes decide which behavior runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using ZENBEZA.Utilities;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;

internal interface IResultSource
{
    IValueHolder GetSource();
}

internal interface IValueHolder
{
    bool IsReady();

    object GetValue();

    void Reset();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface IDeviceResolver
{
    /// <summary>
    /// Each overload returns a bool saying whether resolution succeeded. Three of them hand back a
    /// name or an int predicate through the out parameter; the string overload returns only that
    /// bool.
    /// </summary>
    bool TryResolve(ELocation location, out string name);

    bool TryResolve(ZENBEZADevices device, out string name);

    bool TryResolve(ZENBEZADevices device, out Func<int, bool> predicate);

    bool TryResolve(string name);
}

internal interface IEditorFactory
{
    TypeEditorClass CreateEditor(IServiceProvider provider);
}

/// <summary>
/// This is a mutable struct whose fields are all references. default(TypeSignature) therefore has
/// every field null, and copying it shares the same arrays and lists rather than duplicating them.
/// </summary>
internal struct TypeSignature
{
    public Type PrimaryType;
    public Type[] ParameterTypes;
    public Type ReturnType;
    public IList<IList<ItemData>> ItemGroups;
}

internal interface IConfigurationProcessor
{
    /// <summary>
    /// Every member except the last three is an overload of Process, told apart only by parameter
    /// types. A new overload with an identical parameter list would not compile, and a call passing
    /// null can become ambiguous between overloads.
    /// </summary>
    TypeEditorClass Process(IDbCommand command, TypeMaker typeMaker, int id, XmlPropertyParser propertyParser, XmlLocationParser locationParser);

    bool Process(PropertySpecDescriptor descriptor, object component, ref object value, IList<long> ids, string name, ConfigPropertyState state);

    void Process(string name, AddPropertyEditorDelegate addEditor, int id);

    DeviceTreeNode Process(ICollection<int> ids, TTreeDeviceData deviceData, ATS1000DeviceTreeDef treeDef);

    Dictionary<string, DeviceLocation> Process(TTreeDeviceData deviceData, int id, bool flag, ATS1000DeviceTreeDef treeDef, out GetNewItemNameDelegate getNewItemName);

    bool Process(string name, IEnumerable<DeviceItemData> items);

    void Process(PropertySpec spec, object value, IList<long> ids);

    IUdCustomReportsProvider Process(IUdContext context);

    void Process(TTreeDeviceData deviceData, List<int> ids, int first, int second);

    DeviceTreeNode Process(int id);

    void Process(Func<string, string> transform);

    void Process(Action<int, Action> callback);

    /// <summary>
    /// Checks the panel's devices against their validation rules; the message of the first failure, or null.
    /// </summary>
    string VerifyConfiguration();

    List<ExtraReportDelegate> GetExtraReportDelegates();

    /// <summary>
    /// Called last in the service's initialisation, after the type editor and context menus exist.
    /// </summary>
    void CompleteInitialization();
}

internal interface ILayoutBinder
{
    void BindControls(IDbCommand command, TableLayoutPanel panel, TypeMaker typeMaker, TextBox[] textBoxes, int id);
}

internal delegate Dictionary<int, List<ScheduleItem>> ScheduleSlotsDelegate(DateTime date, int accountId, ScheduleContext context);

/// <summary>
/// Values run from 0 to 18 without gaps, and DGPSensors shares 0 with DGPZone. ToString or
/// Enum.GetName on 0 may return either name, and a switch cannot have separate cases for both.
/// </summary>
internal enum DgpFeature
{
    DGPZone = 0,
    DGPFob = 1,
    DGPMacroLogic = 2,
    DGPDoors = 3,
    DGPAssignedInputs = 4,
    DGPAssignedOutputs = 5,
    DGPAssignedDGP = 6,
    DGPAssignedRAS = 7,
    DGPDoorReades = 8,
    DGPAlarmControlLevel = 9,
    DGPOnboardEthernet = 10,
    DGPCommPaths = 11,
    DGPDoorControllerMacroLogic = 12,
    DGPScheduledAction = 13,
    DGPRegionConfiguration = 14,
    DGPLifts = 15,
    DGPLiftsControlLevel = 16,
    DGPFloorOutputs = 17,
    DGPFloorInputs = 18,
    // DgpPropertyGridController's name for a DGP's zones (its sensor points) on its sensor pages.
    DGPSensors = DGPZone
}

internal interface IBitmapSource
{
    RenderTargetBitmap GetBitmapToWrite();
}
