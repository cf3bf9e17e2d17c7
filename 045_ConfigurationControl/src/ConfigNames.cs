// Names and constants 045 reads that are declared nowhere in the tree: the configuration database's
// field, table and parameter names, resource keys, the sensor type-definition names and the display
// formats. Written in their plainest form from the names the code uses (each value is its own name
// where the code only needs a name); a real database or resource file may differ.
using System;

/// <summary>Field names of the configuration tables.</summary>
internal static class RefFields
{
    internal const string CardCodeRef = "CardCode";
    // Run with the panel, button and output as parameters; its text is not in the tree.
    internal const string ClearProtectButton = "ClearProtectButton";
    internal const string CodeIdRef = "CodeId";
    internal const string CodeLenRef = "CodeLen";
    internal const string NumericCodeRef = "NumericCode";
    internal const string OPIndexRef = "OPIndex";
    internal const string PanelIdRef = "panelId_FK";
    internal const string PreAlarmLevelType = "PreAlarmLevelType";
    internal const string ProtecButtoRef = "ProtectButton";
    internal const string ProtecOutputRef = "ProtectOutput";
    internal const string PyshicalDeviceIndexRef = "PhysicalDeviceIndex";
    internal const string SecretCodeRef = "SecretCode";
    internal const string SubOPRef = "SubOP";
    internal const string TypeRef = "Type";
}

/// <summary>Resource keys of the editor's messages.</summary>
internal static class ResStrID
{
    internal const string FobAddress = "FobAddress";
    internal const string ZoneAddress = "ZoneAddress";
    internal const string strErrCaption = "strErrCaption";
    internal const string strErrOnCardCodeIsNotUnique = "strErrOnCardCodeIsNotUnique";
    internal const string strErrOnCardModifyMultiUser = "strErrOnCardModifyMultiUser";
    internal const string strErrOnCardWrongUserCodeLength = "strErrOnCardWrongUserCodeLength";
    internal const string strVerifyConfigPostfix = "strVerifyConfigPostfix";
}

/// <summary>Table names of the configuration database.</summary>
internal static class DBTableNames
{
    internal const string KeyPadTagCode = "KeyPadTagCode";
    internal const string Output = "Output";
    // The queries alias this table as OP1222.
    internal const string OutputSubordinate = "OutputSubordinate OP1222";
}

/// <summary>Names of the DGP sensor type definitions in the type maker.</summary>
internal static class DumpStrings
{
    internal const string HCGlobalSensorType_Enum = "HCGlobalSensorType_Enum";
    internal const string LCGlobalSensorType_Enum = "LCGlobalSensorType_Enum";
    internal const string SCGlobalSensorType_Enum = "SCGlobalSensorType_Enum";
    internal const string SensorTypeValues_Enum = "SensorTypeValues_Enum";
    internal const string SensorType_Enum = "SensorType_Enum";
    internal const string nodeTypeName = "nodeTypeName";
    // The card code formats (ConfigServiceExtra read it as IXRIREL.Utilities.Type.CardCodeFormat, a
    // class that would hide System.Type in the family's files).
    internal const string CardCodeFormat = "CardCodeFormat";
}

/// <summary>The DGP sensor classes (high, low and standard current).</summary>
internal static class DefTypeMaker
{
    internal const int HC = 0;
    internal const int LC = 1;
    internal const int SC = 2;
}

/// <summary>Time formats and patterns of the editor's converters.</summary>
internal static class StringConstants
{
    internal const string dateDummy = "1899-12-30";
    internal const string strTimeHHMMRegEx = @"^([01]?\d|2[0-3]):[0-5]\d$";
    internal const string strTimeRegEx = @"^-?\d{1,2}:[0-5]\d$";
    internal const string timeFormat = "{0:00}:{1:00}";
    internal const string timeFormatSigned = "-{0:00}:{1:00}";
    internal const string timeFormatTimeSpan = "00:{0}";
}

/// <summary>What a schedule grid cell holds.</summary>
internal enum CellStatus
{
    Empty,
    OneTime,
    Repeating,
    Mixed
}

/// <summary>Settings nodes and the queries of the custom reports.</summary>
internal static class PathCache
{
    internal const string RootNode = "IXRIREL";
    internal const string ReportNode = "CustomReports";
    internal const string DeviceParam = "@deviceId";
    // The panel row 049's PanelModelData.GetPanelData reads (ud_panel).
    internal const string ModelNumber = "SELECT model FROM ud_panel WHERE panel_id = @deviceId";
    internal const string Version = "SELECT fw_version FROM ud_panel WHERE panel_id = @deviceId";
}

internal static class EditorMessages
{
    internal const string VerifyConfigurationMessagePattern = "{0} {1}";
}

/// <summary>Output modes: 2 is latching.</summary>
internal enum ValueOption
{
    Normal = 0,
    Pulse = 1,
    Latching = 2
}

internal static class GlobalData
{
    internal const string HolydayConfigName = "HolidayConfig";
}

internal static class QuasiClass
{
    internal static class SQLStrings
    {
        internal const string LastItemFormat = "{0}";
        internal const string ItemFormat = "{0},";
    }
}

internal static partial class DbCommandExtensions
{
    private const string ParamName = "@value";
}

internal sealed partial class ScheduleGridControl
{
    private const string CONTENT_PARTERN = "{0}";
    private const string MAX_CONTENT_PARTERN = "{0}\n{1}";
    private const string DETAIL_CONTENT_PARTERN = "{0}\n{1}";
}

/// <summary>
/// The obfuscated half of FunctionSettings: its seven values in declaration order, as
/// ConfigQueries.SaveBlockSettings writes them.
/// </summary>
partial class FunctionSettings
{
    internal int op() { return Width; }
    internal int oq() { return Height; }
    internal int os() { return Depth; }
    internal int ot() { return Stride; }
    internal int ou() { return Offset; }
    internal int ov() { return Margin; }
    internal int ow() { return Spacing; }
}

/// <summary>The schedule builder's property names in the DL500 device definitions.</summary>
internal sealed partial class DeviceScheduleBuilder
{
    private const string replaceFieldName = "Replace";
    private const string commItemsFieldName = "CommItems";
    private const string editableFieldName = "Editable";
    private const string modeIDFieldName = "ModeID";
    private const string logicPointFieldName = "LogicPoint";
    private const string sequenceFieldName = "Sequence";
    private const string modesFieldName = "Modes";
    private const string seqOrPullFieldName = "SeqOrPull";
    private const string modeSourceFieldName = "ModeSource";
    private const string listOfPredefFieldName = "ListOfPredef";
    private const string predefSeqOrPullFieldName = "PredefSeqOrPull";
    private const string updateModeSourceFieldName = "UpdateModeSource";
}

/// <summary>The setters and bit conversions of the obfuscated half of FunctionSettings.</summary>
partial class FunctionSettings
{
    internal void op(int value) { Width = value; }
    internal void op(System.Collections.BitArray value) { LoadBits(value); }
    internal void oq(int value) { Height = value; }
    internal void os(int value) { Depth = value; }
    internal void ot(int value) { Stride = value; }
    internal void ou(int value) { Offset = value; }
    internal void ov(int value) { Margin = value; }
    internal void ow(int value) { Spacing = value; }
    internal System.Collections.BitArray zi() { return ToBitArray(); }
}

internal sealed partial class FunctionItemsForm
{
    /// <summary>The item whose index the selection holds (the two lists' Find predicates).</summary>
    private sealed partial class SelectionContext
    {
        internal bool MatchesMirroringItem(ZalvaRel.Configuration.ItemData item) { return item.index == Index; }
        internal bool MatchesSensorItem(ZalvaRel.Configuration.ItemData item) { return item.index == Index; }
    }
}

/// <summary>
/// A number of seconds, shown and edited as plain digits. (Declared nowhere in the tree; named in
/// ConfigServiceExtra's editor map.)
/// </summary>
internal sealed class SecondsConverter : ZalvaRel.Configuration.StringConverterValidate
{
    public override bool Validate(ZalvaRel.Configuration.PropBag bag, string val)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(val, @"^\d+$");
    }

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (value is DBNull || value == null) return string.Empty;
        return Convert.ToInt32(value).ToString(culture);
    }

    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (value is string)
            return Convert.ToInt32(value, culture);
        return base.ConvertFrom(context, culture, value);
    }
}

/// <summary>
/// The range editor named in ConfigServiceExtra's editor map: the grid's own value box. (Declared
/// nowhere in the tree.)
/// </summary>
internal sealed class ValueRangeEditor : ZalvaRel.Configuration.UITypeEditorDisplay
{
}

/// <summary>
/// The item list named in ConfigServiceExtra's editor map: a checked list of the panel's devices,
/// as its sibling DefaultItemProvider. (Declared nowhere in the tree.)
/// </summary>
internal sealed class ItemListProvider : DeviceCheckedListEditor
{
    public ItemListProvider()
      : base("ItemListProvider")
    {
    }
}

namespace IXRIREL.ConfigurationControl.Resources
{
    /// <summary>
    /// Embedded resource names of the custom reports; the report files themselves are not in the
    /// tree.
    /// </summary>
    internal static class Reports
    {
        internal const string programs = "IXRIREL.ConfigurationControl.Resources.Reports.programs.xml";
    }
}
