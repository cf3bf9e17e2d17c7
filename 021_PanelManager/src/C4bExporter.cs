using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using ZalvaRel;
using ZalvaRel.Export;

/// <summary>
/// Writes a panel as a C4B document: the panel's central unit, named and placed from the
/// application's data on the device (the panel document is not read: its devices are not written). The identifiers are name-based within a namespace derived
/// from the account, so repeated exports of the same panel give the same identifiers.
/// </summary>
internal sealed class C4bExporter
{
   #region Fields
   private readonly IUdAppDeviceDataReader _deviceData;
   private readonly XmlWriter _writer;
   private readonly Guid _idNamespace;
   #endregion

   #region Constructors
   internal C4bExporter(IUdAppDeviceDataHelper dataHelper, Stream deviceStream, XPathDocument document, XmlWriter writer)
   {
      _deviceData = dataHelper.Read(deviceStream);
      _writer = writer;
      _idNamespace = string.IsNullOrEmpty(_deviceData.Account)
         ? Guid.NewGuid()
         : UdHash.CreateGuidFromName(C4BWriter.AlarmCentralUnit, _deviceData.Account);
   }
   #endregion

   #region Methods
   internal void ExecuteExport()
   {
      var busControllerId = UdHash.CreateGuidFromName(_idNamespace, "BusController");
      C4BWriter.WriteDocumentHeader(_writer);
      C4BWriter.WriteStartDevice(_writer, busControllerId, C4BWriter.DeviceManagerID,
         C4BWriter.BusController, C4BWriter.BusController, null, null, _deviceData.Name);
      C4BWriter.WriteEndDevice(_writer);
      C4BWriter.WriteStartDevice(_writer, UdHash.CreateGuidFromName(_idNamespace, "CentralUnit"), busControllerId,
         C4BWriter.AlarmCentralUnit, C4BWriter.AlarmCentralUnit, null, null, _deviceData.Name);
      if (!string.IsNullOrEmpty(_deviceData.Location))
         C4BWriter.WriteProperty(_writer, "Location", _deviceData.Location);
      C4BWriter.WriteEndDevice(_writer);
      C4BWriter.WriteDocumentFooter(_writer);
   }
   #endregion
}
