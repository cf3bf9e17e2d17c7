using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using SYTELOR.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Descriptive, site and schema data for one panel, read as key pairs, fields and definitions.
/// </summary>
internal interface IPanelInfo
{
    string GetPanelName();
    string GetPanelDescription();
    IEnumerable<KeyValuePair<string, string>> GetLabelPairs();
    /// <summary>
    /// Pairs map one range value to another.
    /// </summary>
    IEnumerable<KeyValuePair<int, int>> GetRangeMap();
    IEnumerable<KeyValuePair<int, int>> GetCodeMap();
    string GetFirmwareVersion();
    string GetHardwareRevision();
    string GetCurrentSlotColumn();
    string GetSerialPrefix();
    IEnumerable<KeyValuePair<string, string>> GetOptionPairs();
    string GetRegion();
    string GetLocation();
    string GetTimeZone();
    string GetLanguage();
    string GetBoardColumn();
    string GetSlotColumn();
    string GetContactPhone();
    string GetInstallerId();
    string GetSiteCode();
    string GetAccessCode();
    string GetLicenseKey();
    bool IsEnabled();
    /// <summary>
    /// A panel may report several addresses.
    /// </summary>
    IEnumerable<int> GetAddresses();
    string GetCategory();
    /// <summary>
    /// Field descriptors give name, database type, size, kind and default value.
    /// </summary>
    IEnumerable<IFieldDescriptor> GetFields();
    IEnumerable<KeyValuePair<string, ColumnType>> GetColumnTypes();
    IEnumerable<IPanelDefinition> GetDefinitions();
}
/// <summary>
/// Describes one stored field of a panel.
/// </summary>
internal interface IFieldDescriptor
{
    string GetFieldName();
    DbType GetDbType();
    int GetSize();
    FieldKind GetFieldKind();
    object GetDefaultValue();
    /// <summary>
    /// What the field is to a period grid (PeriodGrid): the panel's column, the board's, the record number's,
    /// one of these three, and whether its value is read from and written to the panel's message.
    /// </summary>
    bool IsUsername { get; }
    bool IsSystemId { get; }
    bool IsEnquiry { get; }
    bool IsSystem { get; }
    bool IsReadable { get; }
    bool IsWriteable { get; }
}
/// <summary>
/// A named panel definition with its value ranges and fields.
/// </summary>
internal interface IPanelDefinition
{
    string GetName();
    string GetDescription();
    IEnumerable<KeyValuePair<int, int>> GetValueRanges();
    IEnumerable<IFieldDescriptor> GetFieldList();
}
