/*
 * Declares what custom report programs can ask of their host and what they must supply. The
 * provider gives logging, the programs as an XPathDocument, the configuration, text and value
 * formatting, a database connection, per-report query preparation and device details. A report
 * program only builds its menu under a given root item.
 */
using System;
using System.Xml.XPath;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using System.Data;

namespace ZalvaRel.CustomReports
{
  /// <summary>
  /// None is 0 and the values count up by one in declaration order, so inserting a member shifts
  /// the numbers of every member that follows.
  /// </summary>
  public enum UdCustomReportDeviceInfo
  {
    None,
    Description,
    Model,
    Version,
    DisplayModel,
    DisplayVersion,
    // Further details the families' providers can give.
    Alias,
    CustomKind,
    CustomName,
    Database,
    DatabaseVersion,
    DBcsNicServiceVersion,
    DBcsRasVersion,
    DeviceDesc,
    Event,
    FirmwareName,
    FirmwareVersion,
    MacAddress,
    Manufacturer,
    ModelName,
    ModelNumber,
    Name,
    NumberOfDoors,
    PanelVer,
    PanelVersion,
    Protocol,
    ReaderInterface,
    SerialNumber,
    TblVer8
  }

  public interface IUdCustomReportsProvider
  {
    void Log(Exception exception);

    XPathDocument LoadPrograms();

    IUdConfiguration GetConfiguration();

    string FormatDescription(string textIdentifier);

    string FormatValue(string typeIdentifier, string value);

    IDbConnection CreateDatabaseConnection();

    void PrepareReportQuery(IDbCommand command, string reportType);

    string GetDeviceInfo(UdCustomReportDeviceInfo info);
  }

  public interface IUdCustomReportProgram
  {
    
    void SetupMenu(int deviceIdentifier, IDbCommand databaseCommand, ToolStripDropDownItem rootMenu);
  }

}
